/*
 * Gives typed, read-only access to the app's localized strings. A single static ResourceManager
 * serves every lookup; it is bound to this assembly's embedded resources under a fixed base name.
 * Each property passes its own name, via nameof, as the key together with the shared static
 * Culture. Nothing is cached in this class: every read goes to the ResourceManager, so setting
 * Culture changes what the next read returns. Message.Timestamp formats its dates with the same
 * Culture.
 */
using System.Globalization;
using System.Resources;

namespace Com.BribeRa.VideoChat.Resources
{
    /// <summary>
    /// The app's strings from AppResources.resx, in <see cref="Culture"/> (the device's, when null).
    /// </summary>
    public class AppResources
    {
        /// <summary>
        /// The base name must match the embedded resource's full name. If no resource set can be
        /// found for it, GetString throws MissingManifestResourceException rather than returning
        /// null. Satellite assemblies for other cultures are looked up relative to this assembly.
        /// </summary>
        public static ResourceManager ResourceManager { get; } = new ResourceManager("Com.BribeRa.VideoChat.Resources.AppResources", typeof(AppResources).Assembly);

        /// <summary>
        /// When this is null, GetString uses the calling thread's current UI culture. The property
        /// is static and has no locking, so one assignment applies to every reader in the process.
        /// A culture that lacks a key falls back through its parent cultures to the neutral
        /// resources.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        /// <summary>
        /// Every property below follows the same pattern. The key is the property's own name, so
        /// renaming a property changes the key it looks up, and the resource file needs the same
        /// rename or GetString returns null.
        /// </summary>
        public static string Accept => ResourceManager.GetString(nameof(Accept), Culture);
        public static string AddPeople => ResourceManager.GetString(nameof(AddPeople), Culture);
        public static string AddToFavorites => ResourceManager.GetString(nameof(AddToFavorites), Culture);
        public static string Alert => ResourceManager.GetString(nameof(Alert), Culture);
        public static string Archive => ResourceManager.GetString(nameof(Archive), Culture);
        public static string ArchiveChat => ResourceManager.GetString(nameof(ArchiveChat), Culture);
        public static string AudioCall => ResourceManager.GetString(nameof(AudioCall), Culture);
        public static string BlockParticipant => ResourceManager.GetString(nameof(BlockParticipant), Culture);
        public static string BlockVideoParticipant => ResourceManager.GetString(nameof(BlockVideoParticipant), Culture);
        /// <summary>
        /// None of these properties has a setter or a backing field. A value a caller reads once
        /// and keeps will not follow later changes to Culture.
        /// </summary>
        public static string CallAnswer => ResourceManager.GetString(nameof(CallAnswer), Culture);
        public static string CallDecline => ResourceManager.GetString(nameof(CallDecline), Culture);
        public static string CalleeUnavailable => ResourceManager.GetString(nameof(CalleeUnavailable), Culture);
        public static string Cancel => ResourceManager.GetString(nameof(Cancel), Culture);
        public static string Chat => ResourceManager.GetString(nameof(Chat), Culture);
        /// <summary>
        /// There are no default values: if a key is missing from every culture, the property yields
        /// null. A binding then shows nothing, and calling a string method on the result throws
        /// NullReferenceException.
        /// </summary>
        public static string ChatDisconnectMessage => ResourceManager.GetString(nameof(ChatDisconnectMessage), Culture);
        public static string ChoosePeople => ResourceManager.GetString(nameof(ChoosePeople), Culture);
        public static string ChooseProfilePicture => ResourceManager.GetString(nameof(ChooseProfilePicture), Culture);
        public static string ContactsTitle => ResourceManager.GetString(nameof(ContactsTitle), Culture);
        public static string ConversationDeleted => ResourceManager.GetString(nameof(ConversationDeleted), Culture);
        public static string Copyright => ResourceManager.GetString(nameof(Copyright), Culture);
        /// <summary>
        /// Lookup is case-sensitive while ResourceManager.IgnoreCase stays false, which is its
        /// default. The key's casing in the resource file must therefore match the property name
        /// exactly.
        /// </summary>
        public static string CreateConversationsError => ResourceManager.GetString(nameof(CreateConversationsError), Culture);
        public static string CreateGuestRoomError => ResourceManager.GetString(nameof(CreateGuestRoomError), Culture);
        public static string CropImageTitle => ResourceManager.GetString(nameof(CropImageTitle), Culture);
        public static string CurrentPasswordRequired => ResourceManager.GetString(nameof(CurrentPasswordRequired), Culture);
        public static string Decline => ResourceManager.GetString(nameof(Decline), Culture);
        public static string Delete => ResourceManager.GetString(nameof(Delete), Culture);
        /// <summary>
        /// DeleteAll, DeleteAllText and DeleteAllTitle are three separate keys. Each is read
        /// independently, and each read consults Culture again.
        /// </summary>
        public static string DeleteAll => ResourceManager.GetString(nameof(DeleteAll), Culture);
        public static string DeleteAllText => ResourceManager.GetString(nameof(DeleteAllText), Culture);
        public static string DeleteAllTitle => ResourceManager.GetString(nameof(DeleteAllTitle), Culture);
        public static string Done => ResourceManager.GetString(nameof(Done), Culture);
        public static string Edit => ResourceManager.GetString(nameof(Edit), Culture);
        public static string Error => ResourceManager.GetString(nameof(Error), Culture);
        /// <summary>
        /// The underscores are part of the key, because nameof returns the identifier exactly as
        /// written.
        /// </summary>
        public static string Error_Missing_Invalid => ResourceManager.GetString(nameof(Error_Missing_Invalid), Culture);
        public static string Favorites => ResourceManager.GetString(nameof(Favorites), Culture);
        public static string GroupInfo => ResourceManager.GetString(nameof(GroupInfo), Culture);
        /// <summary>
        /// Title and message pairs such as these two are read separately. If Culture changes
        /// between the two reads, they can come from different cultures.
        /// </summary>
        public static string GuestRoomExistsMessage => ResourceManager.GetString(nameof(GuestRoomExistsMessage), Culture);
        public static string GuestRoomExistsTitle => ResourceManager.GetString(nameof(GuestRoomExistsTitle), Culture);
        public static string GuestRoomJoinErrorMessage => ResourceManager.GetString(nameof(GuestRoomJoinErrorMessage), Culture);
        public static string GuestRoomJoinErrorTitle => ResourceManager.GetString(nameof(GuestRoomJoinErrorTitle), Culture);
        public static string IncomingCallMessage => ResourceManager.GetString(nameof(IncomingCallMessage), Culture);
        public static string IncomingCallTitle => ResourceManager.GetString(nameof(IncomingCallTitle), Culture);
        public static string InviteByEmail => ResourceManager.GetString(nameof(InviteByEmail), Culture);
        public static string InviteByLink => ResourceManager.GetString(nameof(InviteByLink), Culture);
        public static string InviteBySms => ResourceManager.GetString(nameof(InviteBySms), Culture);
        public static string InviteMessage => ResourceManager.GetString(nameof(InviteMessage), Culture);
        public static string InviteSubject => ResourceManager.GetString(nameof(InviteSubject), Culture);
        public static string Leave => ResourceManager.GetString(nameof(Leave), Culture);
        /// <summary>
        /// Every read makes a ResourceManager call. ResourceManager keeps each culture's loaded
        /// resource set, so repeated reads do not reload the resources.
        /// </summary>
        public static string LeaveConfirmMessage => ResourceManager.GetString(nameof(LeaveConfirmMessage), Culture);
        public static string LeaveConfirmTitle => ResourceManager.GetString(nameof(LeaveConfirmTitle), Culture);
        public static string LogoutMessage => ResourceManager.GetString(nameof(LogoutMessage), Culture);
        public static string MorePeople => ResourceManager.GetString(nameof(MorePeople), Culture);
        public static string MuteAllParticipants => ResourceManager.GetString(nameof(MuteAllParticipants), Culture);
        public static string MyLastMessage => ResourceManager.GetString(nameof(MyLastMessage), Culture);
        public static string MyVideoQuality => ResourceManager.GetString(nameof(MyVideoQuality), Culture);
        public static string NewVideoChat => ResourceManager.GetString(nameof(NewVideoChat), Culture);
        public static string No => ResourceManager.GetString(nameof(No), Culture);
        public static string Notification => ResourceManager.GetString(nameof(Notification), Culture);
        public static string Ok => ResourceManager.GetString(nameof(Ok), Culture);
        public static string OpenTokSessionError => ResourceManager.GetString(nameof(OpenTokSessionError), Culture);
        public static string OpenTokTokenError => ResourceManager.GetString(nameof(OpenTokTokenError), Culture);
        public static string Participants => ResourceManager.GetString(nameof(Participants), Culture);
        public static string PasswordChanged => ResourceManager.GetString(nameof(PasswordChanged), Culture);
        public static string PasswordSent => ResourceManager.GetString(nameof(PasswordSent), Culture);
        public static string PasswordTooShort => ResourceManager.GetString(nameof(PasswordTooShort), Culture);
        public static string PasswordsMismatch => ResourceManager.GetString(nameof(PasswordsMismatch), Culture);
        public static string PauseAllParticipants => ResourceManager.GetString(nameof(PauseAllParticipants), Culture);
        public static string PendingFriendRequests => ResourceManager.GetString(nameof(PendingFriendRequests), Culture);
        public static string PermissionsError => ResourceManager.GetString(nameof(PermissionsError), Culture);
        /// <summary>
        /// GetString returns only strings. If a key holds a non-string value in the resource file,
        /// the call throws InvalidOperationException instead of converting the value.
        /// </summary>
        public static string PhoneCallMessage => ResourceManager.GetString(nameof(PhoneCallMessage), Culture);
        public static string PhoneCallTitle => ResourceManager.GetString(nameof(PhoneCallTitle), Culture);
        public static string Picture => ResourceManager.GetString(nameof(Picture), Culture);
        public static string PrivacyPolicy => ResourceManager.GetString(nameof(PrivacyPolicy), Culture);
        public static string Remove => ResourceManager.GetString(nameof(Remove), Culture);
        public static string RemoveFriend => ResourceManager.GetString(nameof(RemoveFriend), Culture);
        public static string RemoveFriendMessage => ResourceManager.GetString(nameof(RemoveFriendMessage), Culture);
        public static string RemoveFromFavorites => ResourceManager.GetString(nameof(RemoveFromFavorites), Culture);
        /// <summary>
        /// Any formatting or substitution is left to the caller. Each property returns the stored
        /// text unchanged.
        /// </summary>
        public static string RemoveParticipantMessage => ResourceManager.GetString(nameof(RemoveParticipantMessage), Culture);
        public static string RemoveParticipantTitle => ResourceManager.GetString(nameof(RemoveParticipantTitle), Culture);
        public static string RemoveVideoParticipant => ResourceManager.GetString(nameof(RemoveVideoParticipant), Culture);
        public static string RemovedFromConversation => ResourceManager.GetString(nameof(RemovedFromConversation), Culture);
        public static string RemovedFromVideoChat => ResourceManager.GetString(nameof(RemovedFromVideoChat), Culture);
        /// <summary>
        /// Adding a string needs both a resource entry and a property here with the identical name.
        /// A key without a property can still be read by calling ResourceManager.GetString
        /// directly.
        /// </summary>
        public static string RequesteeFriendRequestAcceptMessage => ResourceManager.GetString(nameof(RequesteeFriendRequestAcceptMessage), Culture);
        public static string RequesteeFriendRequestAcceptTitle => ResourceManager.GetString(nameof(RequesteeFriendRequestAcceptTitle), Culture);
        public static string RequesteeFriendRequestDeclineMessage => ResourceManager.GetString(nameof(RequesteeFriendRequestDeclineMessage), Culture);
        public static string RequesteeFriendRequestDeclineTitle => ResourceManager.GetString(nameof(RequesteeFriendRequestDeclineTitle), Culture);
        public static string RequestorFriendRequestDeleteMessage => ResourceManager.GetString(nameof(RequestorFriendRequestDeleteMessage), Culture);
        public static string RequestorFriendRequestDeleteTitle => ResourceManager.GetString(nameof(RequestorFriendRequestDeleteTitle), Culture);
        public static string Restore => ResourceManager.GetString(nameof(Restore), Culture);
        public static string RoomDeleted => ResourceManager.GetString(nameof(RoomDeleted), Culture);
        /// <summary>
        /// Setting Culture to a culture that has no satellite resources is not an error. The lookup
        /// falls back to the neutral resources.
        /// </summary>
        public static string RoomRequiresPassword => ResourceManager.GetString(nameof(RoomRequiresPassword), Culture);
        public static string Save => ResourceManager.GetString(nameof(Save), Culture);
        public static string SentFriendRequests => ResourceManager.GetString(nameof(SentFriendRequests), Culture);
        public static string ServerConnectedMessage => ResourceManager.GetString(nameof(ServerConnectedMessage), Culture);
        public static string ServerReconnectFailMessage => ResourceManager.GetString(nameof(ServerReconnectFailMessage), Culture);
        /// <summary>
        /// Nothing in this class ever assigns Culture. The value seen by every property is whatever
        /// was last assigned to it anywhere in the process.
        /// </summary>
        public static string SessionTimeout => ResourceManager.GetString(nameof(SessionTimeout), Culture);
        public static string SettingsPolicy => ResourceManager.GetString(nameof(SettingsPolicy), Culture);
        public static string TakeProfilePicture => ResourceManager.GetString(nameof(TakeProfilePicture), Culture);
        public static string TermsConditions => ResourceManager.GetString(nameof(TermsConditions), Culture);
        /// <summary>
        /// The class has no instance members, so an instance of it offers nothing beyond these
        /// static properties.
        /// </summary>
        public static string UrlLaunchRoomNotFound => ResourceManager.GetString(nameof(UrlLaunchRoomNotFound), Culture);
        public static string UserCreationSuccessful => ResourceManager.GetString(nameof(UserCreationSuccessful), Culture);
        public static string VideoCall => ResourceManager.GetString(nameof(VideoCall), Culture);
        public static string VideoQuality => ResourceManager.GetString(nameof(VideoQuality), Culture);
        /// <summary>
        /// The three quality labels are independent keys. Nothing here links them to each other or
        /// puts them in any order.
        /// </summary>
        public static string VideoQualityHigh => ResourceManager.GetString(nameof(VideoQualityHigh), Culture);
        public static string VideoQualityInfo => ResourceManager.GetString(nameof(VideoQualityInfo), Culture);
        public static string VideoQualityLow => ResourceManager.GetString(nameof(VideoQualityLow), Culture);
        public static string VideoQualityMedium => ResourceManager.GetString(nameof(VideoQualityMedium), Culture);
        public static string ViewArchivedChats => ResourceManager.GetString(nameof(ViewArchivedChats), Culture);
        public static string ViewGallery => ResourceManager.GetString(nameof(ViewGallery), Culture);
        /// <summary>
        /// Reading any of these properties gives the same result as calling
        /// ResourceManager.GetString with the property's name and Culture, so callers may use
        /// either form.
        /// </summary>
        public static string Yes => ResourceManager.GetString(nameof(Yes), Culture);
    }
}
