using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The intro (IntroCinemaAnimationEvents, J3): on the first start BatsInit loads the
	/// IntroCinema scene, whose animation ends with the CinemaDone event; the screen fades to
	/// black, then the front end loads, the cinema's scene goes, the menu camera comes on and the
	/// save records that the intro was seen. The crypt's film button plays it again.
	public class IntroTests : MenuAndRunWorld
	{
		/// The first scene with BatsInit awake, as the start has it.
		private void StartGameWithBatsInit()
		{
			GameObject[] roots = apoStartGame();
			AddMainCameraClips();
			roots[2].SetActive(true);
			FrameLoop.Step();
		}

		/// The IntroCinema scene: its root and the object whose animation sends the cinema's
		/// events.
		private static IntroCinemaAnimationEvents LoadIntroCinemaScene()
		{
			GameObject root = SceneRoot("IntroCinema");
			IntroCinemaAnimationEvents cinema = Add<IntroCinemaAnimationEvents>("IntroCinema", root);
			root.SetActive(true);
			FrameLoop.Step();
			return cinema;
		}

		/// The cinema's last animation event; the screen fades to black (1 s), then it exits.
		private static void EndCinema(IntroCinemaAnimationEvents cinema)
		{
			cinema.SendMessage("CinemaDone");
			FrameLoop.Run(30);
			Assert.True(SceneManager.isSceneLoaded("IntroCinema"));
			Assert.True(FrameLoop.RunUntil(() => !SceneManager.isSceneLoaded("IntroCinema"), 60));
			FrameLoop.Step();
			Assert.True(cinema == null);
		}

		[Fact]
		public void IntroShowsOnceThenTheFrontendLoadsWithTheMenuCamera()
		{
			StartGameWithBatsInit();
			Assert.True(SceneManager.isSceneLoading("IntroCinema"));
			IntroCinemaAnimationEvents cinema = LoadIntroCinemaScene();
			DeleteSave();
			// Whichever camera is on while the cinema plays (here the gameplay one).
			CameraManager.Instance().SetActiveCamera("Gameplay Camera");

			EndCinema(cinema);
			Assert.True(SceneManager.isSceneLoading("Frontend"));
			Assert.Equal("Menu Camera", CameraManager.Instance().GetActiveCamera().name);
			Assert.True(BatsInit.m_bIntroCinemaDone);
			Assert.False(BatsInit.m_bInitialVideoStarted);

			// The next start reads that the intro was seen, and BatsInit goes to the front end.
			vRestart();
			StartGameWithBatsInit();
			Assert.True(PersistentData.bHasSeenIntroCinema);
			Assert.False(SceneManager.isSceneLoading("IntroCinema"));
			Assert.True(BatsInit.m_bIntroCinemaDone);
		}

		[Fact]
		public void ReplayFromTheCryptGoesBackToTheCryptAndSavesNothing()
		{
			StartGame();
			MainMenuScreen menu = LoadFrontendScene();
			FrameLoop.Step();
			// The crypt's film button, once its fade is black.
			SceneManager.LoadScene("IntroCinema");
			SceneManager.DisableScene("Frontend");
			IntroCinemaAnimationEvents cinema = LoadIntroCinemaScene();
			DeleteSave();

			EndCinema(cinema);
			Assert.True(menu.gameObject.activeInHierarchy);
			Assert.True(SceneManager.isSceneLoading("LeCryptMenuScreen"));
			Assert.Equal("Menu Camera", CameraManager.Instance().GetActiveCamera().name);
			Assert.False(File.Exists(SaveFile));
		}
	}
}
