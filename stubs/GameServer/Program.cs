// Stand-in for the game's server: runs it from the command line (--port N, default 8080; --data DIR; --json) until killed.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			string data = Path.Combine(AppContext.BaseDirectory, "data");
			bool json = false;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "--port" && i + 1 < args.Length)
				{
					port = int.Parse(args[++i]);
				}
				else if (args[i] == "--data" && i + 1 < args.Length)
				{
					data = args[++i];
				}
				else if (args[i] == "--json")
				{
					json = true;
				}
			}
			Server server = new Server(data) { MessagePack = !json };
			server.Start(port);
			Console.WriteLine(server.Address);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
