/*
 * Describes a menu entry that pairs a title and an icon with the Type the entry leads to.
 */
using System;

namespace Com.BribeRa.VideoChat.Models.Core
{
    public class NavigationItem
    {
        public string Title { get; set; }
        public string Icon { get; set; }
        public Type TargetType { get; set; }
    }
}
