using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// The popup dialog (PopupDialog): Open hands its arguments to the dialog of the PopupDialog
	/// scene, which shows them, sends the pressed button's answer to the receiver that opened it,
	/// and unloads its scene.
	public class PopupDialogTests : World
	{
		/// The screen that asks, as MainMenuScreen does with its exit prompt.
		private class ExitPrompter : MonoBehaviour
		{
			public string m_Answer;
			public GameObject m_Dialog;

			private void vSelectNo(GameObject dialog)
			{
				m_Answer += "No";
				m_Dialog = dialog;
			}

			private void vSelectYes(GameObject dialog)
			{
				m_Answer += "Yes";
				m_Dialog = dialog;
			}
		}

		private static PopupDialogInitializationArgs ExitPromptArgs(GameObject receiver)
		{
			PopupDialogInitializationArgs args = new PopupDialogInitializationArgs();
			args.message = "ExitPrompt";
			args.buttonTexts[0] = "No";
			args.buttonTexts[1] = "Yes";
			args.buttonTexts[2] = null;
			args.buttonEventReceivers[0] = args.buttonEventReceivers[1] = receiver;
			args.buttonCallbacks[0] = "vSelectNo";
			args.buttonCallbacks[1] = "vSelectYes";
			return args;
		}

		private static UILabel AddLocalizedLabel(string name, GameObject parent)
		{
			UILabel label = Add<UILabel>(name, parent);
			label.gameObject.AddComponent<UILocalize>();
			return label;
		}

		/// The PopupDialog scene, as the load that Open asks for would bring it: its root, and the
		/// dialog with its message, three buttons whose UIButtonMessage sends Close to the dialog,
		/// its intro and outro animations, the tweens it plays instead while the game is paused, and
		/// its background. It wakes as a scene load wakes it.
		private static PopupDialog LoadPopupDialogScene()
		{
			GameObject root = SceneRoot("PopupDialog");
			GameObject dialogObject = Child("PopupDialog", root);
			PopupDialog dialog = dialogObject.AddComponent<PopupDialog>();

			dialog.m_message = AddLocalizedLabel("Message", dialogObject).GetComponent<UILocalize>();
			for (int i = 0; i < dialog.m_buttons.Length; ++i)
			{
				GameObject button = Button("Button" + i, dialogObject, dialogObject, "Close");
				AddLocalizedLabel("Label", button);
				dialog.m_buttons[i] = button;
			}

			dialog.m_ghostAnim = AddClips(Child("Ghost", dialogObject), 0.5f, "GhostIntro", "GhostOutro");
			dialog.m_confirmationAnim = AddClips(Child("Confirmation", dialogObject), 0.5f, "MainIntro", "MainOutro");
			dialog.m_ghostTween = dialog.m_ghostAnim.gameObject.AddComponent<TweenPosition>();
			dialog.m_confirmationTween = dialog.m_confirmationAnim.gameObject.AddComponent<TweenPosition>();
			foreach (TweenPosition tween in new[] { dialog.m_ghostTween, dialog.m_confirmationTween })
			{
				tween.duration = 0.3f;
				tween.enabled = false;
			}

			GameObject background = Child("Background", dialogObject);
			background.AddComponent<UISprite>();
			dialog.m_backgroundAlphaTween = background.AddComponent<TweenAlpha>();
			dialog.m_backgroundAlphaTween.enabled = false;

			root.SetActive(true);
			return dialog;
		}

		private static string ButtonText(PopupDialog dialog, int index)
		{
			return dialog.m_buttons[index].GetComponentInChildren<UILabel>().text;
		}

		[Fact]
		public void DialogShowsItsTextAndSendsTheAnswerToItsReceiver()
		{
			ExitPrompter prompter = new GameObject("MainMenuScreen").AddComponent<ExitPrompter>();
			PopupDialog.Open(ExitPromptArgs(prompter.gameObject));
			PopupDialog dialog = LoadPopupDialogScene();
			FrameLoop.Step();

			// There is no language data here: a key shows as itself.
			Assert.Same(dialog, PopupDialog.poGetInstance());
			Assert.Equal("ExitPrompt", dialog.m_message.GetComponent<UILabel>().text);
			Assert.Equal("No", ButtonText(dialog, 0));
			Assert.Equal("Yes", ButtonText(dialog, 1));
			Assert.True(dialog.m_buttons[1].activeSelf);
			Assert.False(dialog.m_buttons[2].activeSelf);

			Click(dialog.m_buttons[1]);
			Assert.Equal("Yes", prompter.m_Answer);
			Assert.Same(dialog.gameObject, prompter.m_Dialog);

			// The outro plays, then the dialog's scene is unloaded.
			Assert.True(FrameLoop.RunUntil(() => dialog == null, 60));
			Assert.False(SceneManager.isSceneLoaded("PopupDialog"));
			Assert.Null(PopupDialog.poGetInstance());
			Assert.Equal("Yes", prompter.m_Answer);
		}

		[Fact]
		public void DialogAnsweredWhileTheGameIsPausedStillCloses()
		{
			Time.timeScale = 0f;
			ExitPrompter prompter = new GameObject("MainMenuScreen").AddComponent<ExitPrompter>();
			PopupDialog.Open(ExitPromptArgs(prompter.gameObject));
			PopupDialog dialog = LoadPopupDialogScene();
			FrameLoop.Step();

			Click(dialog.m_buttons[0]);
			Assert.Equal("No", prompter.m_Answer);

			// The animations don't run while paused: the tweens play out in real time instead.
			Assert.True(FrameLoop.RunUntil(() => dialog == null, 60));
			Assert.False(SceneManager.isSceneLoaded("PopupDialog"));
		}
	}
}
