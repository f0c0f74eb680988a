// The start: runs the game as the Unity player would, reading one command a line from standard input.
using System;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string server = "http://127.0.0.1:5080", data = "data";
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--server")
					server = args[++i];
				else if (args[i] == "--data")
					data = args[++i];
			}
			var host = new Host(server, data) { Standalone = Array.IndexOf(args, "--battle") >= 0 };
			host.Start();
			string line;
			while (!host.Quit && (line = Console.ReadLine()) != null)
			{
				string output = host.Execute(line);
				if (!string.IsNullOrEmpty(output))
					Console.WriteLine(output);
			}
			return 0;
		}
	}
}
