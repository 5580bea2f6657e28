using System;
using System.IO;
using System.Reflection;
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
			vNewProcess();
			vResetPlugins();
			m_DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(m_DataPath);
			System.Environment.SetEnvironmentVariable("GAME_DATA_PATH", m_DataPath);
		}

		public virtual void Dispose()
		{
			FrameLoop.Reset();
			vNewProcess();
			vResetPlugins();
			try { Directory.Delete(m_DataPath, true); } catch (IOException) { }
		}

		/// The first scene as the start builds it (host/Program.cs), without DeviceManager's genuine
		/// check and without BatsInit: Root_Startup and PersistentObjects wake together, and frames
		/// run until the save is loaded. The push manager posts to the server given, else to a port
		/// of this machine where nothing listens.
		protected static GameObject[] apoStartGame(PushServer poServer = null)
		{
			GameObject[] apoRoots = Program.apoBuildStartup(
				poServer != null ? poServer.RegisterURL : "http://127.0.0.1:9/register",
				poServer != null ? poServer.SendURL : "http://127.0.0.1:9/send");
			Program.vWake(new[] { apoRoots[0], apoRoots[1] });
			Assert.True(FrameLoop.RunUntil(() => PersistentData.isLoaded, 60));
			return apoRoots;
		}

		/// Statics of the game that only a new process clears: the scene registry, and DeviceManager's
		/// genuine check (it never resets its own), so no test depends on the order tests run in.
		private static void vNewProcess()
		{
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(DeviceManager).GetField("m_bGenuineTestDone", flags).SetValue(null, false);
			typeof(DeviceManager).GetField("m_bGenuine", flags).SetValue(null, false);
			typeof(SceneManager).GetMethod("Reset", flags).Invoke(null, null);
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
