// The start: boots the game at scene 0, then reads one command a line from standard input and prints
// what the screen shows that changed after each; at `quit` or the end of input the game is told it quits.
using System;
using UnityEngine;

namespace Example
{
	public static class Program
	{
		public static void Main()
		{
			foreach (string s in Launcher.Boot()) Console.WriteLine(s);
			string strLine;
			while ((strLine = Console.ReadLine()) != null)
			{
				if (strLine.Trim() == "quit") break;
				foreach (string s in Launcher.Run(strLine)) Console.WriteLine(s);
			}
			Engine.Broadcast("OnApplicationQuit");
		}
	}
}
