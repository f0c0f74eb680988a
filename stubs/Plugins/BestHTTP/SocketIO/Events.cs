// Stand-in for BestHTTP's Socket.IO callback types (BestHTTP.SocketIO.Events).
namespace BestHTTP.SocketIO.Events
{
	public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
	public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);
}
