// Runs the score-board server replacement (ScoreBoardServer) on 127.0.0.1, port from the first
// argument (default 8181), until it is stopped.
using System;
using System.Threading;

namespace ScoreBoard
{
	public static class Program
	{
		public static void Main(string[] rArgs)
		{
			int iPort = rArgs.Length > 0 ? int.Parse(rArgs[0]) : 8181;
			new ScoreBoardServer().Start(iPort);
			Console.WriteLine("score board on 127.0.0.1:" + iPort + " (point the game at it with http_proxy=http://127.0.0.1:" + iPort + ")");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
