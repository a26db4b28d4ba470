using System;
using System.Net.Http;
using Com.BribeRa.VideoChat.ViewModels;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Com.BribeRa.VideoChat.Shared.Views
{
	public delegate void LeaveRoomEventHandler(Object sender, LeaveRoomEventArgs args);
}
