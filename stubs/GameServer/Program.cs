// Stand-in for the game server: `dotnet run --project stubs/GameServer -- --port 5080` serves until killed.
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 5080;
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "--port")
					port = int.Parse(args[++i]);
			var server = new Server();
			server.Start(port);
			Console.WriteLine("Game server on " + server.Address);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
