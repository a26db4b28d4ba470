using System;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Theme
{
	/// <summary>
	/// This the description for all theming variables that are defined per theme.
	/// </summary>
	public interface ITheme
	{
		/// <summary>
		/// Here you can set all instance values based on a theme dictionary.
		/// </summary>
		ResourceDictionary InitializeTheme();

		/// <summary>
		/// The primary color for the application
		/// </summary>
		Color PrimaryColor { get; }

		/// <summary>
		/// The dark variant of the primary color
		/// </summary>
		Color PrimaryColorDark { get; }

		/// <summary>
		/// The accent color
		/// </summary>
		Color AccentColor { get; }

		/// <summary>
		/// The color for all page backgrounds
		/// </summary>
		Color PageBackgroundColor { get; }

		/// <summary>
		/// The text color for header texts
		/// </summary>
		Color HeaderTextColor { get; }

		/// <summary>
		/// The text color for all page texts
		/// </summary>
		Color PageTextColor { get; }

		/// <summary>
		/// The text color for all buttons
		/// </summary>
		Color ButtonTextColor { get; }

		/// <summary>
		/// The color used as text color for list group headers
		/// </summary>
		Color ListGroupHeaderTextColor { get; }

		/// <summary>
		/// The color used as background color for list group headers
		/// </summary>
		Color ListGroupHeaderBackgroundColor { get; }

		/// <summary>
		/// The default padding size for the paddings within a page
		/// </summary>
		Int32 InnerPadding { get; }

		/// <summary>
		/// The default padding size between all page components
		/// </summary>
		Int32 OuterPadding { get; }

		/// <summary>
		/// The start color of the background gradient for the login background
		/// </summary>
		Color LoginGradientStart { get; }

		/// <summary>
		/// The end color of the background gradient for the login background
		/// </summary>
		Color LoginGradientEnd { get; }

		/// <summary>
		/// The font size for labels of entries
		/// </summary>
		Int32 EntryLabelFontSize { get; }

		/// <summary>
		/// The font size of entries
		/// </summary>
		Int32 EntryFontSize { get; }

		/// <summary>
		/// The default font size
		/// </summary>
		Int32 FontSize { get; }
	}
}
