/*
 * Renders one chat room as a list row: a profile image or participant count, the room's display
 * name, a preview of the latest message, the display date and, for picture messages, a thumbnail.
 * The constructor used decides the swipe actions: the one-handler constructor offers only restore,
 * and the other offers archive plus, for rooms the viewer owns, edit and delete. The layout is
 * built once in the constructor. OnBindingContextChanged rebuilds the actions and bolding each
 * time a room is bound, and OnAppearing fills the image and preview from the room's participants
 * and messages. Both methods cast BindingContext to ChatRoom, so any other type throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.BribeRa.VideoChat.Models;
using Com.BribeRa.VideoChat.Views;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Shared.Cells
{
  public class ChatRoomViewCell : ViewCell
  {
    /// <summary>
    /// Id of the viewing user. It is compared with participant ids to find the other person in a
    /// direct message, and with the room's OwnerId to decide whether edit and delete are offered.
    /// </summary>
    private int ViewerId;

    private ProfileImage Image;
    private Label Name;
    private Label LastMessage;
    private Label Date;
    private FFImageLoading.Forms.CachedImage LastPictureImage;

    /// <summary>
    /// Each handler is attached to a menu item's Clicked event. The item's CommandParameter is
    /// bound to the row's ChatRoom, so the handler can tell which room was acted on.
    /// </summary>
    private EventHandler DeleteHandler;
    private EventHandler EditHandler;
    private EventHandler ArchiveHandler;
    private EventHandler UnArchiveHandler;

    /// <summary>
    /// Leaves DeleteHandler, EditHandler and ArchiveHandler null and sets UnArchiveHandler, so
    /// OnBindingContextChanged offers the restore action alone.
    /// </summary>
    public ChatRoomViewCell(int viewerId, EventHandler unarchiveHandler)
    {
      ViewerId = viewerId;
      UnArchiveHandler = unarchiveHandler;
      buildCell();
    }

    /// <summary>
    /// Leaves UnArchiveHandler null, which makes OnBindingContextChanged offer archive and, for
    /// owned rooms, edit and delete.
    /// </summary>
    public ChatRoomViewCell(int viewerId, EventHandler deleteHandler, EventHandler editHandler, EventHandler archiveHandler)
    {
      ViewerId = viewerId;
      DeleteHandler = deleteHandler;
      EditHandler = editHandler;
      ArchiveHandler = archiveHandler;
      buildCell();
    }

    /// <summary>
    /// Builds a horizontal stack holding the profile image, a vertical column of name, preview and
    /// date, and the thumbnail, which EndAndExpand pushes to the right edge. Only Name and Date use
    /// bindings (DisplayName, DisplayDate); the preview and image are set by hand in OnAppearing.
    /// </summary>
    private void buildCell()
    {
      var main_wrapper = new StackLayout() {
        Spacing = 5,
        Padding = new Thickness(16, 8, 16, 8),
        Orientation = StackOrientation.Horizontal,
      };

      // image
      Image = new ProfileImage() { VerticalOptions = LayoutOptions.Start, WidthRequest = 45, HeightRequest = 45, Radius = 45, InitialsFontSize = 16 };

      var left_wrapper = new StackLayout() { Padding = new Thickness(10, 0, 0, 0), Spacing = 5, Orientation = StackOrientation.Vertical };

      // name
      Name = new Label();
      Name.SetBinding(Label.TextProperty, "DisplayName");
      Name.FontSize = 16;
      Name.TextColor = Color.Black;
      Name.HorizontalTextAlignment = TextAlignment.Start;

      LastMessage = new Label();
      LastMessage.FontSize = 14;
      LastMessage.TextColor = Color.Black;
      LastMessage.HorizontalOptions = LayoutOptions.Start;
      LastMessage.HorizontalTextAlignment = TextAlignment.Start;
      LastMessage.LineBreakMode = LineBreakMode.TailTruncation;
      LastMessage.Text = " ";

      // picture
      LastPictureImage = new FFImageLoading.Forms.CachedImage();
      LastPictureImage.HorizontalOptions = LayoutOptions.EndAndExpand;
      LastPictureImage.VerticalOptions = LayoutOptions.CenterAndExpand;
      LastPictureImage.Aspect = Aspect.AspectFill;
      LastPictureImage.WidthRequest = 45;
      LastPictureImage.HeightRequest = 45;
      LastPictureImage.Transformations = new List<FFImageLoading.Work.ITransformation>() { new RoundedTransformation() };

      // updated_at
      Date = new Label();
      Date.SetBinding(Label.TextProperty, "DisplayDate");
      Date.FontSize = 14;

      Date.HorizontalTextAlignment = TextAlignment.Start;

      left_wrapper.Children.Add(Name);
      left_wrapper.Children.Add(LastMessage);
      left_wrapper.Children.Add(Date);

      main_wrapper.Children.Add(Image);
      main_wrapper.Children.Add(left_wrapper);
      main_wrapper.Children.Add(LastPictureImage);

      View = main_wrapper;
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      // A null context skips every update, so the row keeps whatever it showed before.
      var item = (ChatRoom)BindingContext;
      if (item != null)
      {
        if (item.DirectMessage == true)
        {
          Image.BackgroundColor = Color.Transparent;
          // The other user is the first participant whose Id differs from ViewerId. If no
          // participant qualifies, otherUser is null: OnlineStatus keeps its last value while the
          // picture and initials become null.
          var otherUser = item.Participants.Where(x => object.Equals(x.Id, ViewerId) == false).FirstOrDefault();
          if (otherUser != null)
          {
            Image.OnlineStatus = otherUser.Online;
          }
          Image.ProfilePicture = otherUser?.ProfileImageUrl;
          Image.InitialsText = otherUser?.Initials;
        }
        else
        {
          Image.ProfilePicture = "";
          // A group room shows a count of the other participants; with 4 participants the initials
          // read "+3".
          Image.InitialsText = "+" + (item.Participants.Count - 1).ToString();
        }

        // LastOrDefault always returns an item here because Count is above zero, so only the
        // newest message is previewed. Messages must not be null.
        if (item.Messages.Count > 0)
        {
          Message message = item.Messages.LastOrDefault();
          // The viewer's own messages are wrapped in the MyLastMessage format string. Any message
          // that is not text is treated as a picture: the preview shows the Picture text and the
          // thumbnail loads FileUrl. Text messages hide the thumbnail and clear its source, so an
          // image from an earlier appearance is not left behind.
          if (message.IsMe)
          {
            if (message.IsText)
            {
              LastMessage.Text = string.Format(Resources.AppResources.MyLastMessage, message.Text);
              LastPictureImage.IsVisible = false;
              LastPictureImage.Source = null;
            }
            else
            {
              LastMessage.Text = string.Format(Resources.AppResources.MyLastMessage, Resources.AppResources.Picture);
              LastPictureImage.IsVisible = true;
              LastPictureImage.Source = message.FileUrl;
            }
          }
          else
          {
            if (message.IsText)
            {
              LastMessage.Text = message.Text;
              LastPictureImage.IsVisible = false;
              LastPictureImage.Source = null;
            }
            else
            {
              LastMessage.Text = Resources.AppResources.Picture;
              LastPictureImage.IsVisible = true;
              LastPictureImage.Source = message.FileUrl;
            }
          }

          LastMessage.IsVisible = true;
        }
        else
        {
          // A room with no messages hides both the preview and the thumbnail.
          LastMessage.IsVisible = false;
          LastPictureImage.IsVisible = false;
          LastPictureImage.Source = null;
        }
      }
    }

    /// <summary>
    /// Runs on every bind. Clearing ContextActions first stops actions from piling up when the cell
    /// is bound again. With a null context the old actions and font weights are left as they are.
    /// </summary>
    protected override void OnBindingContextChanged()
    {
      base.OnBindingContextChanged();
      var item = (ChatRoom)BindingContext;
      if (item != null)
      {
        ContextActions.Clear();
      }

      if (item != null)
      {
        // The set of actions depends on which constructor built the cell, not on the room's own
        // state.
        if (UnArchiveHandler != null)
        {
          var restore = new MenuItem { Text = Resources.AppResources.Restore, Icon = "ic_archive_white_24dp", IsDestructive = false };
          restore.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
          restore.Clicked += UnArchiveHandler;
          ContextActions.Add(restore);
        }
        else
        {
          var archive = new MenuItem { Text = Resources.AppResources.Archive, Icon = "ic_archive_white_24dp", IsDestructive = false };
          archive.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
          archive.Clicked += ArchiveHandler;
          ContextActions.Add(archive);

          // Edit and delete are offered only when the room's OwnerId equals the viewer's id.
          if (object.Equals(ViewerId, item.OwnerId))
          {
            var edit = new MenuItem { Text = Resources.AppResources.Edit, Icon = "ic_edit_white_24dp" };
            edit.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            edit.Clicked += EditHandler;
            ContextActions.Add(edit);

            var delete = new MenuItem { Text = Resources.AppResources.Delete, Icon = "ic_delete_white_24dp", IsDestructive = true };
            delete.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
            delete.Clicked += DeleteHandler;
            ContextActions.Add(delete);
          }
        }

        // Rooms with NewMessage true show the name, preview and date in bold. The else branch
        // resets them, so bold from an earlier binding does not persist.
        if (item.NewMessage == true)
        {
          Name.FontAttributes = FontAttributes.Bold;
          LastMessage.FontAttributes = FontAttributes.Bold;
          Date.FontAttributes = FontAttributes.Bold;
        }
        else
        {
          Name.FontAttributes = FontAttributes.None;
          LastMessage.FontAttributes = FontAttributes.None;
          Date.FontAttributes = FontAttributes.None;
        }
      }
    }
  }
}
