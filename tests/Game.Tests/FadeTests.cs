using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The full-screen fade (FullscreenFade): a sprite over the screen whose TweenColor fades it,
	/// then calls back whoever asked.
	public class FadeTests : World
	{
		/// A screen that fades out before leaving, as PauseMenu does with "ReturnToMainMenu".
		private class FadeReceiver : MonoBehaviour
		{
			public int m_nCalls;

			private void ReturnToMainMenu()
			{
				++m_nCalls;
			}
		}

		[Fact]
		public void FadeToBlackReachesBlackThenCallsItsReceiverBack()
		{
			apoStartGame();
			UISprite sprite = FullscreenFade.poGetInstance().GetComponent<UISprite>();
			FadeReceiver receiver = new GameObject("PauseMenu").AddComponent<FadeReceiver>();

			float start = Time.realtimeSinceStartup;
			FullscreenFade.FadeToBlack("ReturnToMainMenu", receiver.gameObject, 0.5f);

			// Half way, the screen is darkening and nobody has been called yet.
			FrameLoop.RunUntil(() => Time.realtimeSinceStartup - start >= 0.25f);
			Assert.InRange(sprite.color.a, 0.3f, 0.7f);
			Assert.Equal(0, receiver.m_nCalls);

			Assert.True(FrameLoop.RunUntil(() => receiver.m_nCalls > 0, 60));
			Assert.InRange(Time.realtimeSinceStartup - start, 0.5f, 0.55f);
			Assert.Equal(Color.black, sprite.color);

			// Once only: the screen stays black.
			FrameLoop.Run(60);
			Assert.Equal(1, receiver.m_nCalls);
			Assert.Equal(Color.black, sprite.color);
		}

		[Fact]
		public void FadeToBlackWithoutReceiverFadesBackIn()
		{
			apoStartGame();
			UISprite sprite = FullscreenFade.poGetInstance().GetComponent<UISprite>();

			FullscreenFade.FadeToBlack();

			// The default fade out (1 s), then the default fade in (0.5 s).
			Assert.True(FrameLoop.RunUntil(() => sprite.color == Color.black, 90));
			Assert.True(FrameLoop.RunUntil(() => sprite.color == Color.clear, 60));
		}
	}
}
