// Stand-in for Unity's Application and RuntimePlatform: an Android player in English. The data
// folder comes from the environment variable GAME_DATA_PATH (read each time), else a folder under
// the system temp folder. The genuine check is available and fails. There are no scene files:
// LoadLevelAdditiveAsync loads nothing. OpenURL and Quit only log what they were asked.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		private const string c_szDataPathVariable = "GAME_DATA_PATH";

		/// The folder the game keeps its files in, made if missing; no trailing separator.
		public static string persistentDataPath
		{
			get
			{
				string szPath = System.Environment.GetEnvironmentVariable(c_szDataPathVariable);
				if (string.IsNullOrEmpty(szPath))
					szPath = Path.Combine(Path.GetTempPath(), "levamp-data");
				szPath = Path.GetFullPath(szPath);
				string szTrimmed = szPath.TrimEnd('/', '\\');
				if (szTrimmed.Length > 0)
					szPath = szTrimmed;
				Directory.CreateDirectory(szPath);
				return szPath;
			}
		}

		/// The player's own data folder (read-only in Unity): the "Data" folder beside this program.
		public static string dataPath
		{
			get { return System.AppContext.BaseDirectory.Replace('\\', '/').TrimEnd('/') + "/Data"; }
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;

		/// The check can be made, and this copy is not genuine: the game's check stays in force.
		public static bool genuineCheckAvailable { get { return true; } }
		public static bool genuine { get { return false; } }

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit() { Debug.Log("Application.Quit"); }

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			Debug.Log("Application.LoadLevelAdditiveAsync: " + levelName + " (no scene files here: nothing loaded)");
			return new AsyncOperation(true);
		}
	}
}
