using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Drives the game through the start, as a user would, on a save file of its own.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string m_strPrefs = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".txt");

		/// <summary>Score posts go to a closed port on this machine unless a test runs the score board.</summary>
		protected GameTest()
		{
			Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
		}

		protected List<string> Boot()
		{
			Environment.SetEnvironmentVariable("GAME_PREFS", m_strPrefs);
			List<string> r = Launcher.Boot();
			Assert.Equal(1, Application.loadedLevel);
			return r;
		}

		/// <summary>Boots on a save that owns the given robots (paints 0 and 2 for robot 1).</summary>
		protected void BootOwning(int iGold, int iSilver, params int[] rRobots)
		{
			Boot();
			foreach (int i in rRobots) Singleton<GameData>.Ref.GetRVar.Add(i, new RVar());
			if (rRobots.Contains(1)) Singleton<GameData>.Ref.GetRVar[1].PaintList.Add(2);
			Var("ROBOT").Val = rRobots.Length > 0 ? rRobots[0].ToString() : "-1";
			Var("PAINT").Val = rRobots.Length > 0 ? "0" : "-1";
			Var("GOLD").Val = iGold.ToString();
			Var("SILVER").Val = iSilver.ToString();
			Singleton<GameData>.Ref.Save();
			Boot();
		}

		/// <summary>Runs each command and returns all that the screen printed.</summary>
		protected static List<string> Run(params string[] rCommands)
		{
			return rCommands.SelectMany(Launcher.Run).ToList();
		}

		protected static GVar Var(string strKey) { return Singleton<GameData>.Ref.GetGVar(strKey); }

		protected static GObject Player { get { return Singleton<PlayerData>.Ref.Player; } }
		protected static float Hp(GObject o) { return o.GetComponent<CompHealth>(CompType.CT_HEALTH).Health; }
		protected static void Send(string strMessage, GObject rTo, object rArg) { Singleton<MessageSystem>.Ref.SendMessage(strMessage, rTo.Id, rTo.Id, rArg); }

		public void Dispose()
		{
			Assert.True(Debug.Errors.Count == 0, string.Join("\n", Debug.Errors));
			File.Delete(m_strPrefs);
		}
	}
}
