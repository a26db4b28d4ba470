/*
 * Signature for handlers of login events, carrying a LoginEventArgs with the event's data.
 */
namespace Com.BribeRa.VideoChat.Pages
{
	public delegate void LoginHandler(object sender, LoginEventArgs args);
}
