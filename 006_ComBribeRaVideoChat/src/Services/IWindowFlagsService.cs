/*
 * Interface with two window calls: one for full screen, one to restore navigation.
 */
namespace Com.BribeRa.VideoChat.Services
{
	public interface IWindowFlagsService
	{
		void FullScreen();

		void RestoreNavigation();
	}
}
