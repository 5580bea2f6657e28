using System;
using System.IO;
using UnityEngine;
using Xunit;

// The game keeps its singletons in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// Each test starts from an empty world, with its own data folder.
	public abstract class World : IDisposable
	{
		protected readonly string m_DataPath;

		protected World()
		{
			FrameLoop.Reset();
			vResetPlugins();
			m_DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_DataPath);
			System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_DataPath);
		}

		public virtual void Dispose()
		{
			FrameLoop.Reset();
			vResetPlugins();
			try { Directory.Delete(m_DataPath, true); } catch (IOException) { }
		}

		/// The plug-in stand-ins keep their state in statics: nothing bought, signed in, logged in
		/// or registered, and nothing logged.
		private static void vResetPlugins()
		{
			GoogleIAB.vTestReset();
			PlayGameServices.vTestReset();
			FB.vTestReset();
			GCM.vTestReset();
			FlurryAgent.vTestReset();
			AdMob.vTestReset();
			Chartboost.vTestReset();
		}
	}
}
