using System;
using System.Threading.Tasks;

namespace Com.BribeRa.Mobile.Toasts
{
    /// <summary>
    /// The kinds of toast: the four Custom ones are the app's local message, disconnected,
    /// reconnected and reconnect failed.
    /// </summary>
    public enum ToastNotificationType
    {
        Info,
        Warning,
        Error,
        Success,
        Custom,
        Custom2,
        Custom3,
        Custom4
    }

    /// <summary>
    /// Platform service that shows a toast for the given time.
    /// </summary>
    public interface IToastNotificator
    {
        /// <summary>
        /// Shows the toast; the result is true when the user tapped it.
        /// </summary>
        Task<bool> Notify(ToastNotificationType type, string title, string description, TimeSpan duration);
    }
}
