using System;
using Com.BribeRa.VideoChat.Helpers;

namespace Com.BribeRa.VideoChat.Views
{
    /// <summary>
    /// Enum for positioning the dialogbox.
    /// </summary>
	public enum DialogPosition
	{
		Top,
		Center
	}
}
