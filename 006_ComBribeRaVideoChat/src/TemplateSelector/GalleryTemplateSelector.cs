/*
 * Gives image attachments the ImageAttachment template and returns null for any other attachment;
 * items are cast directly to MessageAttachment.
 */
using Com.BribeRa.VideoChat.Models;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.TemplateSelector
{
    public class GalleryTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ImageAttachment { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            MessageAttachment message = (MessageAttachment)item;
            if (message.IsImage)
            {
                return ImageAttachment;
            }
            return null;
        }
    }
}
