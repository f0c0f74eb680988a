// Stand-in for BestHTTP's Socket.IO errors and event kinds (BestHTTP.SocketIO): an Error reaches the "error" handlers as
// args[0]; User when a handler threw, Internal when the connection failed.
namespace BestHTTP.SocketIO
{
	public enum SocketIOErrors { Internal, User }

	public enum SocketIOEventTypes { Connect, Disconnect, Error }

	public class Error
	{
		public SocketIOErrors Code { get; private set; }

		public Error(SocketIOErrors code) { Code = code; }
	}
}
