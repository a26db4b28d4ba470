/*
 * Picks a chat bubble template for each Message, first by whether the message is the user's own,
 * then by text or image. The text template is the fallback on each side.
 */
using Com.BribeRa.VideoChat.Models;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.TemplateSelector
{
    public class ChatDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MessageNotMeWithTextTemplate { get; set; }
        public DataTemplate MessageNotMeWithImageTemplate { get; set; }
        public DataTemplate MessageNotMeWithVideoTemplate { get; set; }

        public DataTemplate MessageIsMeWithTextTemplate { get; set; }
        public DataTemplate MessageIsMeWithImageTemplate { get; set; }
        public DataTemplate MessageIsMeWithVideoTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // This is a direct cast, so an item that is not a Message throws InvalidCastException.
            Message message = (Message)item;

            if (message.IsMe)
            {
                if (message.IsText)
                {
                    return MessageIsMeWithTextTemplate;
                }
                if (message.IsImage)
                {
                    return MessageIsMeWithImageTemplate;
                }
                // For example, an own message with IsText and IsImage both false ends here and
                // gets MessageIsMeWithTextTemplate.
                return MessageIsMeWithTextTemplate;
            }

            // Text is checked before image, so a message flagged as both gets the text template.
            if (message.IsText)
            {
                return MessageNotMeWithTextTemplate;
            }

            if (message.IsImage)
            {
                return MessageNotMeWithImageTemplate;
            }
            return MessageNotMeWithTextTemplate;
        }
    }
}
