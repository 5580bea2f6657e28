using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The scene registry: each scene's root (RootManager) registers with SceneManager under its
	/// scene name, and SceneManager loads, enables and unloads scenes by that name.
	public class SceneTests : World
	{
		/// A scene's objects as its scene file holds them, woken together as a scene load does.
		private static GameObject LoadSceneObjects(string sceneName)
		{
			GameObject root = SceneRoot(sceneName);
			Child("Screen", root);
			root.SetActive(true);
			return root;
		}

		[Fact]
		public void RootRegistersUnderItsSceneName()
		{
			apoStartGame();
			SceneManager.LoadScene("Frontend");
			Assert.True(SceneManager.isSceneLoading("Frontend"));
			Assert.False(SceneManager.isSceneLoaded("Frontend"));

			LoadSceneObjects("Frontend");

			Assert.True(SceneManager.isSceneLoaded("Frontend"));
			Assert.False(SceneManager.isSceneLoading("Frontend"));
			Assert.False(SceneManager.isSceneLoaded("Root_Frontend"));
		}

		[Fact]
		public void LoadSceneOfARegisteredSceneEnablesItAgain()
		{
			apoStartGame();
			GameObject root = LoadSceneObjects("Frontend");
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
			apoStartGame();
			GameObject root = LoadSceneObjects("Frontend");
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
			apoStartGame();
			GameObject root = LoadSceneObjects("Frontend");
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
