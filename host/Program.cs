// Starts the game as Unity would and plays it from commands on standard input, one per line (see GameHost.Run).
using System;

namespace FluteMaster.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			GameHost host = new GameHost();
			Console.Out.Write(host.Start());
			string line;
			while (!host.HasQuit && (line = Console.In.ReadLine()) != null)
			{
				Console.Out.Write(host.Run(line));
			}
			return 0;
		}
	}
}
