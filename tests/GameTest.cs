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

		protected List<string> Boot()
		{
			Environment.SetEnvironmentVariable("GAME_PREFS", m_strPrefs);
			List<string> r = Launcher.Boot();
			Assert.Equal(1, Application.loadedLevel);
			return r;
		}

		/// <summary>Runs each command and returns all that the screen printed.</summary>
		protected static List<string> Run(params string[] rCommands)
		{
			return rCommands.SelectMany(Launcher.Run).ToList();
		}

		protected static GVar Var(string strKey) { return Singleton<GameData>.Ref.GetGVar(strKey); }

		public void Dispose()
		{
			Assert.True(Debug.Errors.Count == 0, string.Join("\n", Debug.Errors));
			File.Delete(m_strPrefs);
		}
	}
}
