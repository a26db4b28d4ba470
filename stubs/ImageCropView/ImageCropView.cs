// Stand-in for DLToolkit's ImageCropView (not served): a Forms view showing the image under its frame; no gestures here, so the crop is the centre of the rotated image at the asked size, encoded as JPEG with SkiaSharp.
using System;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>
    /// Puts the image under any frame view in one grid cell. ZoomSpeed and PanSpeed are only
    /// stored, unlike the library control, which uses them for pinch and pan. The crop never
    /// depends on where the user moved the image, and it works only when the source is a
    /// FileImageSource.
    /// </summary>
    public class ImageCropView : ContentView
    {
        readonly Image image = new Image { Aspect = Aspect.AspectFill };
        readonly Grid layout = new Grid();
        View frameView;

        public ImageCropView()
        {
            layout.Children.Add(image);
            Content = layout;
        }

        public View FrameView
        {
            get => frameView;
            set
            {
                if (frameView != null)
                    layout.Children.Remove(frameView);
                frameView = value;
                if (value != null)
                    layout.Children.Add(value);
            }
        }

        public double ZoomSpeed { get; set; }

        public double PanSpeed { get; set; }

        public ImageSource Source
        {
            get => image.Source;
            set => image.Source = value;
        }

        /// <summary>
        /// Rotation of the image in degrees, clockwise.
        /// </summary>
        public int ImageRotation
        {
            get => (int)image.Rotation;
            set => image.Rotation = value;
        }

        /// <summary>
        /// Crops the centre of the rotated image to the aspect of width:height, scales it down to that size and encodes it as JPEG.
        /// </summary>
        public Task<Stream> GetImageAsJpegAsync(int quality, int width, int height)
        {
            return Task.Run<Stream>(() =>
            {
                var file = (Source as FileImageSource)?.File ?? throw new InvalidOperationException("The image to crop is not a file");
                using var original = SKBitmap.Decode(file) ?? throw new InvalidDataException("Not an image: " + file);
                using var rotated = rotate(original, ImageRotation);

                double aspect = (double)width / height;
                int cropWidth = Math.Min(rotated.Width, (int)Math.Round(rotated.Height * aspect));
                int cropHeight = Math.Min(rotated.Height, (int)Math.Round(rotated.Width / aspect));
                var crop = SKRectI.Create((rotated.Width - cropWidth) / 2, (rotated.Height - cropHeight) / 2, cropWidth, cropHeight);
                int outWidth = Math.Min(width, cropWidth);
                int outHeight = Math.Min(height, cropHeight);

                using var result = new SKBitmap(outWidth, outHeight);
                using (var canvas = new SKCanvas(result))
                using (var whole = SKImage.FromBitmap(rotated))
                using (var cropped = whole.Subset(crop))
                    canvas.DrawImage(cropped, SKRect.Create(outWidth, outHeight), new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear), null);

                var stream = new MemoryStream();
                using (var encoded = SKImage.FromBitmap(result))
                using (var data = encoded.Encode(SKEncodedImageFormat.Jpeg, quality))
                    data.SaveTo(stream);
                stream.Position = 0;
                return stream;
            });
        }

        static SKBitmap rotate(SKBitmap source, int degrees)
        {
            degrees = ((degrees % 360) + 360) % 360;
            bool sideways = degrees == 90 || degrees == 270;
            var rotated = new SKBitmap(sideways ? source.Height : source.Width, sideways ? source.Width : source.Height);
            using var canvas = new SKCanvas(rotated);
            canvas.Translate(rotated.Width / 2f, rotated.Height / 2f);
            canvas.RotateDegrees(degrees);
            canvas.Translate(-source.Width / 2f, -source.Height / 2f);
            canvas.DrawBitmap(source, 0, 0);
            return rotated;
        }
    }
}
