using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The camera switch (CameraManager.SetActiveCamera): the screens turn on one of the manager's
	/// cameras by name, the others go off, and the main camera is left as it is.
	public class CameraTests : World
	{
		/// Counts the times its camera is turned on.
		private class EnableCounter : MonoBehaviour
		{
			public int m_nEnables;

			private void OnEnable()
			{
				++m_nEnables;
			}
		}

		[Fact]
		public void NamedCameraIsTheOnlyOneOnBesideTheMainCamera()
		{
			apoStartGame();
			CameraManager manager = CameraManager.Instance();
			GameObject main = manager.transform.Find("Main Camera").gameObject;
			GameObject menu = manager.transform.Find("Menu Camera").gameObject;
			GameObject gameplay = manager.transform.Find("Gameplay Camera").gameObject;
			EnableCounter gameplayEnables = gameplay.AddComponent<EnableCounter>();

			// The default camera, the menu's, is on from the start.
			Assert.Same(menu, manager.GetActiveCamera());
			Assert.True(menu.activeSelf);
			Assert.False(gameplay.activeSelf);

			manager.SetActiveCamera("Gameplay Camera");
			Assert.Same(gameplay, manager.GetActiveCamera());
			Assert.True(gameplay.activeSelf);
			Assert.False(menu.activeSelf);
			Assert.True(main.activeSelf);
			Assert.Equal(1, gameplayEnables.m_nEnables);

			// Asked again, the camera is turned off and on, so it starts over.
			manager.SetActiveCamera("Gameplay Camera");
			Assert.Equal(2, gameplayEnables.m_nEnables);
			Assert.True(gameplay.activeSelf);

			// A name no camera has changes nothing.
			manager.SetActiveCamera("Intro Camera");
			Assert.Same(gameplay, manager.GetActiveCamera());
			Assert.True(gameplay.activeSelf);
			Assert.False(menu.activeSelf);
			Assert.True(main.activeSelf);
		}

		/// The gameplay camera (BatsGameplayCamera) with its target already set in the scene.
		[Fact]
		public void GameplayCameraTurnedOnWithItsTargetStartsBesideIt()
		{
			apoStartGame();
			GameObject gameplay = CameraManager.Instance().transform.Find("Gameplay Camera").gameObject;
			gameplay.AddComponent<Animation>();
			BatsGameplayCamera follow = gameplay.AddComponent<BatsGameplayCamera>();
			follow.xOffset = 3f;
			follow.yOffset = 2f;
			follow.target = new GameObject("Anchor").transform;
			follow.target.position = new Vector3(12f, 5f, 0f);

			CameraManager.Instance().SetActiveCamera("Gameplay Camera");
			Assert.Equal(new Vector3(15f, 2f, 0f), gameplay.transform.position);
		}
	}
}
