using System;

namespace Com.BribeRa.VideoChat.SocketServer.Core
{
	/// <summary>
	/// Interface for the event based socket server
	/// </summary>
	public interface IServer
	{
		/// <summary>
		/// The event that is fired when an event is received from the server.
		/// </summary>
		event EventReceivedHandler EventReceived;

		/// <summary>
		/// The event that is fired on a successful connection.
		/// </summary>
		event ServerHandler Connected;

		/// <summary>
		/// The event that is fired on a disconnected socket.
		/// </summary>
		event ServerHandler Disconnected;

		/// <summary>
		/// The event that is fired on a reconnecting socket.
		/// </summary>
		event ServerReconnectingHandler Reconnecting;

		/// <summary>
		/// The event that is fired on a successful reconnect.
		/// </summary>
		event ServerReconnectedHandler Reconnected;

		/// <summary>
		/// The event that is fired on a reconnect attempt.
		/// </summary>
		event ServerHandler ReconnectAttempt;

		/// <summary>
		/// The event that is fired when an error occurs while connecting or running the server.
		/// </summary>
		event ServerErrorHandler ConnectionError;

		/// <summary>
		/// The event that is fired when an error occurs while reconnecting to the server.
		/// </summary>
		event ServerErrorHandler ReconnectionError;

		/// <summary>
		/// The generic event that is fired when an error occurs while receiving or sending an event to the server.
		/// </summary>
		event ServerErrorHandler EventError;


		/// <summary>
		/// The generic event that is fired when for some reason the connection times out while trying to connect.
		/// </summary>
		event ServerHandler ConnectionTimeout;

		/// <summary>
		/// The generic event that is fired if a reconnect is failed after trying several times using the reconnection attempt 
		/// parameter from the connect or constructor call.
		/// </summary>
		event ServerHandler ReconnectionFailed;

		/// <summary>
		/// Is used to check if the current instance is connected to the server instance.
		/// </summary>
		/// <returns>True if currently connected, false otherwise.</returns>
		bool IsConnected();

		/// <summary>
		/// Connect to the given url and port and reconnect for the given amount if applicable
		/// </summary>
		/// <param name="url">The url for the server.</param>
		/// <param name="port">The port for the server.</param>
		/// <param name="reconnectAttempts">The amount of retries on a failed event.</param>
		void Connect(String url, Int32 port, Int32 reconnectAttempts = 5);

		/// <summary>
		/// Disconnect from the current connection
		/// </summary>
		void Disconnect();

		/// <summary>
		/// Emit an event to the server with a certain object as parameter.
		/// </summary>
		void Emit(String eventType, Object parms);
	}
}
