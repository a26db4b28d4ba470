using System;
using Xamarin.Forms;

namespace Com.BribeRa.VideoChat.Theme
{
	/// <summary>
	/// Defines labels for resource dictionary entries for inheritance into xfml views, style definitions and css theming
	/// </summary>
	public static class ThemeConstants
	{
		// Xamarin/window chrome
		/// <summary>
		/// Primary color for theme, typically a brightly colored value against a light background
		/// </summary>
		public const String PrimaryColorKey = "PrimaryColor";

		/// <summary>
		/// Dark variant for color of window, this color is rendered over ‘Primary’ status bar background
		/// </summary>
		public const String PrimaryDarkColorKey = "PrimaryDarkColor";

		/// <summary>
		/// Accent color for theme, use to indicate user interaction
		/// </summary>
		public const String AccentColorKey = "AccentColor";

		/// <summary>
		/// Page/form background color
		/// </summary>
		public const String BackgroundColorKey = "PageBackground";

		/// <summary>
		/// Header text color
		/// </summary>
		public const String HeaderTextColorKey = "HeaderText";

		/// <summary>
		/// Color, typically black or other dark color, used for standard content text
		/// </summary>
		public const String PageTextColorKey = "PageText";

		/// <summary>
		/// Color used for button face text
		/// </summary>
		public const String ButtonTextColorKey = "ButtonText";

		/// <summary>
		/// Color used for modal loading state cover panels, requires opacity
		/// </summary>
		public const String OverlaySolidColorKey = "OverlaySolid";

		/// <summary>
		/// Color used for modal loading state cover panels, must set opacity to improve readablity over content
		/// </summary>
		public const String OverlayOpaqueColorKey = "OverlayOpaque";

		/// <summary>
		/// Separator color for list views
		/// </summary>
		public const String ListViewSeparatorColorKey = "ListViewSeparatorColor";


		// Xamarin/xaml specific colors and padding values
		/// <summary>
		/// Default device independant instance padding within views and container
		/// </summary>
		public const String InnerPaddingKey = "InnerPadding";

		/// <summary>
		/// Default device independant padding between views and container
		/// </summary>
		public const String OuterPaddingKey = "OuterPadding";

		/// <summary>
		/// Default color for frame outline
		/// </summary>
		public const String FrameOutlineColorKey = "FrameOutlineColor";

		/// <summary>
		/// Switch to toggle default drop shadow behind frame
		/// </summary>
		public const String FrameHasShadowKey = "FrameHasShadow";

		/// <summary>
		/// Handling for padding of modal pages
		/// </summary>
		public const String ModalTopPaddingKey = "ModelTopPadding";


		// sylistic designs for controls
		/// <summary>
		/// Design for modal pages
		/// </summary>
		public const String ModalPageKey = "ModalPage";

		/// <summary>
		/// Design for navigation pages
		/// </summary>
		public const String NavigationPageKey = "NavigationPage";

		/// <summary>
		/// Design for scrollable page containers
		/// </summary>
		public const String PageScrollContainerKey = "PageScrollContainer";

		/// <summary>
		/// Design for page stacklayout containers
		/// </summary>
		public const String PageStackContainerKey = "PageStackContainer";

		/// <summary>
		/// Design for frame content
		/// </summary>
		public const String PageFrameContentKey = "PageFrameContent";

		/// <summary>
		/// Design for page stacklayout content
		/// </summary>
		public const String PageStackContentKey = "PageStackContent";

		/// <summary>
		/// Design for section heading texts
		/// </summary>
		public const String SectionTextKey = "SectionText";

		/// <summary>
		/// Design for page heading texts
		/// </summary>
		public const String PageHeaderTextKey = "PageHeaderText";

		/// <summary>
		/// Design for texts with primary color
		/// </summary>
		public const String PrimaryColorTextKey = "PrimaryColorText";

		/// <summary>
		/// Design for texts inside navigation bars
		/// </summary>
		public const String NavHeaderTextKey = "NavHeaderText";

		/// <summary>
		/// Design for text used for references to the us
		/// </summary>
		public const String CopyrightTextKey = "CopyrightText";

		/// <summary>
		/// Design for error texts
		/// </summary>
		public const String ErrorTextKey = "ErrorText";

		/// <summary>
		/// Design for text within a listview headers, included for iOS compat
		/// </summary>
		public const String ListGroupHeaderTextKey = "ListGroupHeaderText";

		/// <summary>
		/// Design for list views
		/// </summary>
		public const String ListGroupHeaderKey = "ListGroupHeader";

		/// <summary>
		/// Design for widget containers with primary colour, included for iOS compat
		/// </summary>
		public const String PrimaryColorBackgroundKey = "PrimaryColorBackground";

		/// <summary>
		/// Design for labels on entries
		/// </summary>
		public const String EntryLabelKey = "EntryLabel";

		/// <summary>
		/// Design for secondary button
		/// </summary>
		public const String SecondaryButtonKey = "SecondaryButton";

		/// <summary>
		/// Design for secondary destructive button
		/// </summary>
		public const String SecondaryButtonDestructiveKey = "SecondaryButtonDestructive";
	}
}
