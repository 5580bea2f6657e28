using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The scene registry: each scene's root (RootManager) registers with SceneManager under its
	/// scene name, and SceneManager loads, enables and unloads scenes by that name.
	public class SceneTests : World
	{
		public SceneTests()
		{
			NewProcess();
		}

		public override void Dispose()
		{
			base.Dispose();
			NewProcess();
		}

		/// The registry and DeviceManager's genuine check live in statics that only a new process
		/// clears (DeviceManager never resets its own, and a test elsewhere may have woken one):
		/// they are set back as a new process has them, so no test here depends on the order tests
		/// run in, and the refusal test leaves nothing behind.
		private static void NewProcess()
		{
			BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
			typeof(DeviceManager).GetField("m_bGenuineTestDone", flags).SetValue(null, false);
			typeof(DeviceManager).GetField("m_bGenuine", flags).SetValue(null, false);
			typeof(SceneManager).GetMethod("Reset", flags).Invoke(null, null);
		}

		/// The first scene's root, which holds the SceneManager.
		private static void StartGame()
		{
			GameObject root = new GameObject("Root_Startup");
			root.SetActive(false);
			root.AddComponent<RootManager>();
			root.AddComponent<SceneManager>();
			root.SetActive(true);
		}

		/// A scene's objects as its scene file holds them, woken together as a scene load does.
		private static GameObject LoadSceneObjects(string rootName)
		{
			GameObject root = new GameObject(rootName);
			root.SetActive(false);
			root.AddComponent<RootManager>();
			new GameObject("Screen").transform.parent = root.transform;
			root.SetActive(true);
			return root;
		}

		[Fact]
		public void RootRegistersUnderItsSceneName()
		{
			StartGame();
			SceneManager.LoadScene("Frontend");
			Assert.True(SceneManager.isSceneLoading("Frontend"));
			Assert.False(SceneManager.isSceneLoaded("Frontend"));

			LoadSceneObjects("Root_Frontend");

			Assert.True(SceneManager.isSceneLoaded("Frontend"));
			Assert.False(SceneManager.isSceneLoading("Frontend"));
			Assert.False(SceneManager.isSceneLoaded("Root_Frontend"));
		}

		[Fact]
		public void LoadSceneOfARegisteredSceneEnablesItAgain()
		{
			StartGame();
			GameObject root = LoadSceneObjects("Root_Frontend");
			SceneManager.DisableScene("Frontend");
			Assert.False(root.activeSelf);

			SceneManager.LoadScene("Frontend");

			Assert.True(root.activeSelf);
			Assert.True(root.transform.Find("Screen").gameObject.activeInHierarchy);
			Assert.False(SceneManager.isSceneLoading("Frontend"));
		}

		[Fact]
		public void UnloadSceneDestroysItAtTheEndOfTheFrame()
		{
			StartGame();
			GameObject root = LoadSceneObjects("Root_Frontend");
			GameObject screen = root.transform.Find("Screen").gameObject;

			SceneManager.UnloadScene("Frontend");
			Assert.False(SceneManager.isSceneLoaded("Frontend"));
			Assert.True(root != null);

			FrameLoop.Step();
			Assert.True(root == null);
			Assert.True(screen == null);

			// Forgotten: loading it again starts a new load.
			SceneManager.LoadScene("Frontend");
			Assert.True(SceneManager.isSceneLoading("Frontend"));
		}

		[Fact]
		public void FailedGenuineCheckStopsLoadScene()
		{
			StartGame();
			GameObject root = LoadSceneObjects("Root_Frontend");
			SceneManager.DisableScene("Frontend");

			// The Startup scene's DeviceManager runs the check on Awake; the stand-in is not genuine.
			new GameObject("DeviceManager").AddComponent<DeviceManager>();
			Assert.True(DeviceManager.genuineTestDone);
			Assert.False(DeviceManager.isGenuine);

			SceneManager.LoadScene("Frontend");
			SceneManager.LoadScene("AAR");

			Assert.False(root.activeSelf);
			Assert.False(SceneManager.isSceneLoading("AAR"));
		}
	}
}
