/*
 * Keeps the game's saved progress in static fields of one scene component and moves it to and from
 * an encrypted file through TelreDor.MarshallFile. On Awake the first instance starts a coroutine
 * that waits for the manager singletons, resets every manager's data to defaults and then loads. A
 * failed load re-calls vLoad with new SaveLoadProcess flags, moving through the new file, its
 * backup, the old-format file and its backup. Old-format data is merged once, guarded by the
 * "hasMerged" PlayerPrefs flag, and is then re-saved in the new format. The component also pauses
 * audio and the game when the app is paused or resumed.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections;
using System.IO;


public class PersistentData : CBaseComponent
{
	/// <summary>
	/// Copied from the inspector value m_RateMePromptAfter when the singleton wakes.
	/// </summary>
	private static int s_GamesBeforeRateMePrompt;
	public int m_RateMePromptAfter = 2;

	/// <summary>
	/// The first PersistentData to wake; any later instance destroys its own component in Awake.
	/// </summary>
	private static PersistentData s_poSingleton = null;

	private static int m_Coins                 = 0;
	private static bool m_bHasSeenIntroCinema  = false;
	private static bool m_bIsLoaded            = false;
	/// <summary>
	/// Starts true; CheckOriginalAppVersion may set it depending on the app version it is given.
	/// </summary>
	private static bool m_bHasRemovedAds       = true;

	public static double[]	m_AchievementProgress = null;
	public static string[]	m_WhippingBoyMobMember = new string[8];
	public static int[]	m_CharmCurseCount = new int[7];

	public static bool[]	m_MissionActive		= null;
	public static bool[]	m_MissionAvailable	= null;
	public static float[]	m_MissionProgress	= null;
	public static bool[]	m_ChallengeActive	= null;
	public static float[]	m_ChallengeProgress	= null;

	public static bool[]	m_HatsUnlocked		= new bool[10];
	public static bool[]	m_SkinsUnlocked		= new bool[20];
	public static bool[]	m_ClothesUnlocked	= new bool[20];

	public static int		m_RankManagerRank	= 0;
	public static int		m_RankManagerPoints	= 0;
	public static int[]		m_RankManagerRankValueIndex = null;

	public static int[]		m_UpgradeLevelsAcquired = null;
	
	public static bool[]	m_TutorialComplete	= new bool[17];

	private static bool m_bTutorialsEnabled		= true;

	public static float[]	m_StatsBest			= new float[61];
	public static float[]	m_StatsTotal		= new float[61];

	private static string m_szPDFilename = "levamp.pd";
	private static string m_szPDPath = "/";

	public static int nCoins
	{
		get { return PersistentData.m_Coins; }
	}

	/// <summary>
	/// A negative amount is also recorded as spending. For example, -30 adds 30 to FrancsSpent, and
	/// with 20 coins the balance clamps to 0 rather than -10.
	/// </summary>
	public static void vAdjustCoins(int nValue)
	{
		if (nValue < 0)
		{
			Stat poStat = null;
			StatManager.vAdjustStat(ref poStat,EStat.FrancsSpent,-nValue);
		}
		m_Coins = Mathf.Max(0, m_Coins + nValue );
	}

	public static bool bHasSeenIntroCinema
	{
		set { PersistentData.m_bHasSeenIntroCinema = value; }
		get { return PersistentData.m_bHasSeenIntroCinema; }
	}

	public static bool isLoaded
	{
		get{ return PersistentData.m_bIsLoaded; }
    }

	public static bool bHasRemovedAds
	{
		get { return PersistentData.m_bHasRemovedAds; }
		set { PersistentData.m_bHasRemovedAds = value; }
    }

	public static bool bTutorialsAreEnabled
	{
		get { return PersistentData.m_bTutorialsEnabled; }
		set { PersistentData.m_bTutorialsEnabled = value; }
	}

	private static int s_GamesPlayed = 0;
	public static int nGamesPlayed
	{
		get { return PersistentData.s_GamesPlayed; }
		set { PersistentData.s_GamesPlayed = value; }
	}
	
	private static bool m_RateMePromptEnabled = true;
	public static bool bRateMePromptEnabled
	{
		get { return PersistentData.m_RateMePromptEnabled; }
		set { PersistentData.m_RateMePromptEnabled = value; }
	}

	/// <summary>
	/// With the prompt enabled, it shows on every even, non-zero game count: games 2, 4 and 6 show
	/// it, while 0 and odd counts do not.
	/// </summary>
	public static bool bShouldShowRateMePrompt
	{
		get 
		{
			return 
				PersistentData.m_RateMePromptEnabled && 
				PersistentData.s_GamesPlayed % 2 == 0 && 
				PersistentData.s_GamesPlayed != 0;
		}
	}

	/// <summary>
	/// Only the component is destroyed on a duplicate, not its GameObject. The survivor clears
	/// isLoaded before starting the load coroutine, so isLoaded stays false until the whole load
	/// finishes.
	/// </summary>
	void Awake()
	{
		if (s_poSingleton)
		{
			UnityEngine.Object.Destroy(this);
		}
		else
		{
			s_poSingleton = this;
			PersistentData.m_bIsLoaded = false;

			PersistentData.s_GamesBeforeRateMePrompt = m_RateMePromptAfter;
			
			StartCoroutine(vLoadThread());
		}
	}

	/// <summary>
	/// Removes the base save name and every extension variant, both new and old, plus their
	/// backups. It then restores defaults and has each manager delete its own data.
	/// </summary>
	public static void vDelete()
	{
		String szFilename = String.Empty;
		szFilename  = Application.persistentDataPath + SaveLoadProcess.Path;
		szFilename += SaveLoadProcess.Filename;

		foreach (String szExt in new String[] { String.Empty, SaveLoadProcess.NewExt, SaveLoadProcess.NewBackupExt, SaveLoadProcess.Ext, SaveLoadProcess.BackupExt })
		{
			if (File.Exists(szFilename + szExt))
			{
				File.Delete(szFilename + szExt);
			}
		}

		vReset();
		MissionManager.poGetInstance().vDelete();
		ChallengeManager.poGetInstance().vDelete();
		CharmCurseManager.vDelete();
	}

	//---------------------
	//Reset to Defaults
	//---------------------
	private static void vReset()
	{
		PersistentData.m_Coins                 = 0;
		PersistentData.m_bHasSeenIntroCinema   = false;

		ChaseManager.vInitPersistentData();
		CharmCurseManager.vInitPersistentData();
		MissionManager.vInitPersistentData();
		ChallengeManager.vInitPersistentData();
		RankManager.vInitPersistentData();
		UpgradeManager.vInitPersistentData();
		TutorialManager.vInitPersistentData();
		StatManager.vInitPersistentData();
		ClothingManager.vInitPersistentData();
	}

	///
	/// Retrieve the secret key used for encoding and decoding save data.
	/// The key is derived from a device identifier.
	///
	/// @return the key used for the current instance.
	private static byte[] GetKey(bool p_fNewKey = false)
	{
		if (p_fNewKey)
		{
			string szKeyString = SystemInfo.graphicsDeviceVendorID.ToString();
			int nHexLength = szKeyString.Length;
			var rgKey = new byte[16];
			// Slots are capped at 32, so the 16 bytes are never overrun; the loop stops once the
			// slot drops below zero.
			int shifter = (nHexLength > 32) ? 32 : nHexLength;
			shifter--;
			int increment = -1;
			char c;
			byte[] inputList = Encoding.UTF8.GetBytes(szKeyString);
			for(int i = 0; i < inputList.Length; i++)
			{
				c = (char)inputList[i];
				byte nibbler = (byte)c;
				// Characters below 'A' are treated as decimal digits, those below 'a' as uppercase
				// hex, and all others as lowercase hex.
				nibbler = (nibbler < 0x41) ? (byte)(nibbler - '0') :
					(nibbler < 0x61) ? (byte)(10 + (nibbler - 'A')) :
					(byte)(10 + (nibbler - 'a'));
				rgKey[shifter / 2] += (shifter%2 == 0) ? (byte)(nibbler << 4) : nibbler;
				shifter += increment;
				if (shifter < 0 || shifter >= 32)
				{
					break; //=== truncates if too long
				}
			}
			return rgKey;
		}
		else
		{
			string szKeyOut = SystemInfo.deviceUniqueIdentifier.ToString();
			int nHexLength = szKeyOut.Length;
			var rgKey = new byte[16];
			int shifter = (nHexLength > 32) ? 32 : nHexLength;
			shifter--;
			int increment = -1;
			char c;
			byte[] inputList = Encoding.UTF8.GetBytes(szKeyOut);
			for(int i = 0; i < inputList.Length; i++)
			{
				c = (char)inputList[i];
				byte nibbler = (byte)c;
				nibbler = (nibbler < 0x41) ? (byte)(nibbler - '0') :
					(nibbler < 0x61) ? (byte)(10 + (nibbler - 'A')) :
					(byte)(10 + (nibbler - 'a'));
				rgKey[shifter / 2] += (shifter%2 == 0) ? (byte)(nibbler << 4) : nibbler;
				shifter += increment;
				if (shifter < 0 || shifter >= 32)
				{
					break; //=== truncates if too long
				}
			}
			return rgKey;
		}
	}

	//---------------------
	//Save
	//---------------------
	public static void vSave()
	{
		// Marks the new format as current in SaveLoadProcess before writing, since vSave writes
		// only the new-format file.
		SaveLoadProcess.UseNew = true;
		Debug.Log ("[PersistentData][vSave()] Saving file with settings: New[" + SaveLoadProcess.UseNew + "]");

		TelreDor.MarshallFile poFile = null;
		try
		{
			string szDataDirectory = String.Empty;
			szDataDirectory = Application.persistentDataPath + SaveLoadProcess.Path;
			string szFilename  = szDataDirectory + SaveLoadProcess.Filename + SaveLoadProcess.NewExt;
			string szBackupLoc = szDataDirectory + SaveLoadProcess.Filename + SaveLoadProcess.NewBackupExt;

			poFile = new TelreDor.MarshallFile(szFilename, TelreDor.MarshallFile.StreamType.STREAM_OUT, GetKey(true), false);
			
			if( poFile == null || !poFile.Valid)
			{
				Debug.LogError ("Could not open file: " + szFilename);
				return;
			}
			
			// The name and type tables are parallel. Entry i finds a GameObject by name and its
			// component of type i, and sets bit i of SavedObjects when found. With one entry, the
			// mask is 1 when an object named "PersistentData" carries this component, and 0
			// otherwise.
			String[] szList = 
				new String[]
			{
				"PersistentData"
			};
			
			Type[] szClasses = 
				new Type[]
			{
				typeof(PersistentData)
			};
			
			PersistentData.SaveObjectData poObjectData = new PersistentData.SaveObjectData();
			int nIndex = 0;
			var poActualObjects = new System.Collections.Generic.List<object>();
			foreach(String szString in szList)
			{
				GameObject poObj = GameObject.Find(szString);
				Type poType = szClasses[nIndex];
				if (poObj != null && poObj.GetComponent(poType) != null)
				{
					poActualObjects.Add( poObj.GetComponent(poType) );
					poObjectData.SavedObjects |= 1u << (nIndex & 0xFF);
				}
				++nIndex;
			}
			
			// The header mask is written before the objects; vLoad reads it first and compares it
			// with its own mask.
			if (poFile.Marshall(poObjectData, true, null))
			{
				int nErrorsSaving = 0;
				foreach(var obj in poActualObjects)
				{
					if ( !poFile.Marshall(obj, true, null) )
					{
						Debug.LogError ("ERROR SAVING!");
						++nErrorsSaving;
					}
				}
				poFile.Finish();
				// The backup is refreshed only after Finish and with zero marshalling errors, so a
				// failed save leaves the previous backup in place.
				if(nErrorsSaving == 0)
				{
					File.Copy(szFilename, szBackupLoc, true);
					Debug.Log ("Save Success");

				}
			}
		}
		finally
		{
			// Destroy runs on every exit, including the early return when the file could not be
			// opened.
			if( poFile != null )
			{
				poFile.Destroy();
			}
		}
	}

	/// <summary>
	/// Yields one frame at a time until every listed manager singleton exists, because vReset,
	/// vLoad and the later manager loads all call into them.
	/// </summary>
	IEnumerator vLoadThread()
	{
		while (!SocialManager.poGetInstance()
			|| !CharmCurseManager.poGetInstance()
			|| !MissionManager.poGetInstance() 
			|| !ChallengeManager.poGetInstance()
			|| !ClothingManager.poGetInstance()
			|| !RankManager.poGetInstance()
            || !UpgradeManager.poGetInstance()
			|| !StatManager.poGetInstance())
		{
			yield return true;
		}
		
		// Defaults are set first, so any field the load leaves untouched holds its default value.
		vReset();
		SocialManager.vInitPersistentData();
		SaveLoadProcess.Init(false, true, true);

		vLoad ();

		// When loading fails, defaults are restored and every PlayerPrefs key is wiped. That also
		// clears "hasMerged", so the old-data merge below is attempted.
		if (!SaveLoadProcess.Success) 
		{
			Debug.LogError ("Load Failed!");
			vReset ();
			PlayerPrefs.DeleteAll();
			SocialManager.vInitPersistentData();
		}

		if (!Convert.ToBoolean(PlayerPrefs.GetInt("hasMerged", 0)))
		{
			LoadOldPlayerData();
		}
		else
		{
			Debug.Log ("Save file is valid.");
		}

		// isLoaded is set before the managers read their share of the loaded data.
		m_bIsLoaded = true;

		MissionManager.poGetInstance().vLoad();
		ChallengeManager.poGetInstance().vLoad();
		CharmCurseManager.vLoad();
		ClothingManager.vLoad();
		enabled = false;
	}

	///
	/// This method only gets called ONCE if they got their save data before hasMerged was ever used.
	/// 
	///
	public static void LoadOldPlayerData()
	{
		TelreDor.MarshallFile poFile = null;
		try
		{
			Debug.Log ("Attempting to load old save data.");

			string szUnityVersion = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf('/'));
			
			string szFilename = String.Empty;
			szFilename = Application.persistentDataPath + SaveLoadProcess.Path;
			szFilename += SaveLoadProcess.Filename + SaveLoadProcess.Ext;

			poFile = new TelreDor.MarshallFile(szFilename, TelreDor.MarshallFile.StreamType.STREAM_IN, GetKey(false), true);

			if( poFile == null || !poFile.Valid)
			{
				Debug.Log ("Old Save Invalid file: " + szFilename);
				if( poFile != null )
				{
					poFile.Destroy();
				}

				PlayerPrefs.SetInt("hasMerged", 1);
				return;
			}
			
			Debug.Log("Old Save Opened: " + szFilename);
			
			String[] szList = 
				new String[]
			{
				"PersistentData"
			};
			
			Type[] szClasses = 
				new Type[]
			{
				typeof(PersistentData)
			};
			
			PersistentData.SaveObjectData poObjectData = new PersistentData.SaveObjectData();
			int nIndex = 0;
			var poActualObjects = new System.Collections.Generic.List<object>();

			foreach(String szString in szList)
			{				
				GameObject poObj = GameObject.Find(szString);
				Type poType = szClasses[nIndex];
				if (poObj != null && poObj.GetComponent(poType) != null)
				{
					Debug.Log ("Processing Class for Recovery: " + szString);
					poActualObjects.Add( poObj.GetComponent(poType) );
					poObjectData.SavedObjects |= 1u << (nIndex & 0xFF);
				}
				else
				{
					Debug.Log ("Not Processing Class for Recovery: " + szString);
				}
				++nIndex;
			}
			
			PersistentData.SaveObjectData poObjectData2 = new PersistentData.SaveObjectData();
			// Reads the header record before the object data, in the same order vSave writes them.
			poFile.Unmarshall(poObjectData2, true, new string[]{"m_HatsUnlocked", "m_SkinsUnlocked", "m_ClothesUnlocked", "m_bHasRemovedAds", "m_ChallengeActive", "m_ChallengeProgress"}, true);
			
			foreach(var obj in poActualObjects)
			{
				if ( !poFile.Unmarshall(obj, true, new string[]{"m_HatsUnlocked", "m_SkinsUnlocked", "m_ClothesUnlocked", "m_bHasRemovedAds", "m_ChallengeActive", "m_ChallengeProgress"}, true) )
				{
					Debug.LogError ("Recovery Loading Error");
					if( poFile != null )
					{
						poFile.Destroy();
					}

					PlayerPrefs.SetInt("hasMerged", 1);
					return;
				}
			}
			
			// ClothingManager.vLoad runs while the old format is marked current; vSave then sets
			// it back to new.
			SaveLoadProcess.UseNew = false;
			ClothingManager.vLoad();

			poFile.Finish();

			PlayerPrefs.SetInt("hasMerged", 1);
			vSave(); //=== save off new clothing stuff
		}
		finally
		{
			if( poFile != null )
			{
				poFile.Destroy();
			}
		}
	}
	
	//---------------------
	//Load
	//---------------------
	private static void vLoad()
	{
		TelreDor.MarshallFile poFile = null;
		// The flags are captured on entry because each recursive attempt re-initialises
		// SaveLoadProcess, and this attempt's branches must test the state it started with.
		Boolean loadBack	= SaveLoadProcess.LoadBackup;
		Boolean tryback		= SaveLoadProcess.TryBackup;
		Boolean useNew		= SaveLoadProcess.UseNew;

		try
		{
			String szFilename = String.Empty;

			String suffix = String.Empty;
			if(useNew)
			{
				suffix = loadBack ? SaveLoadProcess.NewBackupExt : SaveLoadProcess.NewExt;
			}
			else
			{
				suffix = loadBack ? SaveLoadProcess.BackupExt : SaveLoadProcess.Ext;
			}

			szFilename = Application.persistentDataPath + SaveLoadProcess.Path;
			szFilename += SaveLoadProcess.Filename + suffix;
			
			poFile	= new TelreDor.MarshallFile(szFilename, TelreDor.MarshallFile.StreamType.STREAM_IN, GetKey(useNew), false);

			if(poFile == null || !poFile.Valid)
			{
				if(poFile == null)
					Debug.Log ("Null file: " + szFilename);

				if(!poFile.Valid)
					Debug.Log ("Invalid file: " + szFilename);

				// Each branch matches exactly one flag combination and hands over to the next
				// candidate; the final branch, for the old backup, simply gives up.
				if(!loadBack && tryback && useNew)
				{
					Debug.LogWarning("Invalid file error...Attempting to load New Backup file. loadBack up is false. tryBackup is true. useNew is true.");
					Debug.Log ("File is null or invalid: " + szFilename);
					SaveLoadProcess.Init(true, false, true);
					vLoad();

					if(poFile != null)
					{
						poFile.Destroy();
					}

					return;
				}
				else if(loadBack && !tryback && useNew)
				{
                    Debug.LogWarning("Invalid file error...Attempting to load New Backup file. loadBackup is true. tryBackup is false. useNew is true.");
					Debug.Log ("File is null or invalid: " + szFilename);
					SaveLoadProcess.Init(false, true, false);
					vLoad();

					if(poFile != null)
					{
						poFile.Destroy();
					}

					return;
				}
				else if(!loadBack && tryback && !useNew)
				{
					Debug.LogWarning("Invalid file error...Attempting to load New Backup file. loadBackup is false. tryBackup is true. useNew is false.");
					Debug.Log ("File is null or invalid: " + szFilename);
					SaveLoadProcess.Init(true, false, false);
					vLoad();

					if(poFile != null)
					{
						poFile.Destroy();
					}

					return;
				}
				else if(loadBack && !tryback && !useNew)
				{
					Debug.Log ("File is null or invalid: " + szFilename);
                    Debug.LogWarning("Couldn't load Old Backup Save, we're out of options now...");

					if(poFile != null)
					{
						poFile.Destroy();
					}

					return;
				}
			}
			else
			{
				Debug.Log ("Opened file for loading: " + szFilename);
			}
			
			String[] szList = 
				new String[]
			{
				"PersistentData"
			};
			
			Type[] szClasses = 
				new Type[]
			{
				typeof(PersistentData)
			};
			
			PersistentData.SaveObjectData poObjectData = new PersistentData.SaveObjectData();
			int nIndex = 0;
			var poActualObjects = new System.Collections.Generic.List<object>();
			foreach(String szString in szList)
			{				
				GameObject poObj = GameObject.Find(szString);
				Type poType = szClasses[nIndex];
				if ( poObj != null && poObj.GetComponent(poType) != null )
				{
					poActualObjects.Add( poObj.GetComponent(poType) );
					poObjectData.SavedObjects |= 1u << (nIndex & 0xFF);
				}
				++nIndex;
			}
			
			PersistentData.SaveObjectData poObjectData2 = new PersistentData.SaveObjectData();
			// Old-format files are read without the four listed fields, which keep their defaults;
			// new-format files pass null and read every field.
			poFile.Unmarshall(poObjectData2, true, SaveLoadProcess.UseNew ? null : new string[]{"m_HatsUnlocked", "m_SkinsUnlocked", "m_ClothesUnlocked", "m_bHasRemovedAds"}, false);
			
			// A mismatch means the file does not hold the same set of objects that this scene
			// provides, so the file is treated like an unreadable one.
			if ( poObjectData2.SavedObjects != poObjectData.SavedObjects )
			{
				if(!loadBack && tryback && useNew)
				{
					Debug.LogWarning("Unmarshalling error...Attempting to load New Backup file. loadBackup is false. tryBackup is true. useNew is true.");
					SaveLoadProcess.Init(true, false, true);
					vLoad();

					if(poFile != null)
					{
						poFile.Destroy();
					}

					return;
				}
				else if(loadBack && !tryback && useNew)
				{
					Debug.LogWarning("Unmarshalling error...Attempting to load New Backup file. loadBackup is true. tryBackup is false. useNew is true.");
					SaveLoadProcess.Init(false, true, false);
					vLoad();

					if(poFile != null)
					{
						poFile.Destroy();
					}

					return;
				}
				else if(!loadBack && tryback && !useNew)
				{
					Debug.LogWarning("Unmarshalling error...Attempting to load New Backup file. loadBackup is false. tryBackup is true. useNew is false.");
					SaveLoadProcess.Init(true, false, false);
					vLoad();

					if(poFile != null)
					{
						poFile.Destroy();
					}

					return;
				}
				else if(loadBack && !tryback && !useNew)
				{
					Debug.LogWarning("Unmarshalling Error: Couldn't load Old Backup Save, we're out of options now...");

					if(poFile != null)
					{
						poFile.Destroy();
					}

					return;
				}
			}
			else
			{
				int errorLoadCount = 0;
				foreach(var obj in poActualObjects)
				{
					if ( !poFile.Unmarshall(obj, true, SaveLoadProcess.UseNew ? null : new string[]{"m_HatsUnlocked", "m_SkinsUnlocked", "m_ClothesUnlocked", "m_bHasRemovedAds"}, false) )
					{
						++errorLoadCount;

						if(!loadBack && tryback && useNew)
						{
							Debug.LogWarning("Loading error...Attempting to load New Backup file. loadBackup is false. tryBackup is true. useNew is true.");
							SaveLoadProcess.Init(true, false, true);
							vLoad();

							if(poFile != null)
							{
								poFile.Destroy();
							}

							return;
						}
						else if(loadBack && !tryback && useNew)
						{
							Debug.LogWarning("Loading error...Attempting to load New Backup file. loadBackup is true. tryBackup is false. useNew is true." + szFilename);
							SaveLoadProcess.Init(false, true, false);
							vLoad();

							if(poFile != null)
							{
								poFile.Destroy();
							}

							return;
						}
						else if(!loadBack && tryback && !useNew)
						{
							Debug.LogWarning("Loading error...Attempting to load New Backup file.  loadBackup is false. tryBackup is true. useNew is false." + szFilename);
							SaveLoadProcess.Init(true, false, false);
							vLoad();

							if(poFile != null)
							{
								poFile.Destroy();
							}

							return;
						}
						else if(loadBack && !tryback && !useNew)
						{
							Debug.Log("Couldn't load Old Backup Save, we're out of options now...");

							if(poFile != null)
							{
								poFile.Destroy();
							}

							return;
						}
					}
				}
				// Reached only when no object failed, because any failure returns inside the loop,
				// so Success ends up true here.
				SaveLoadProcess.Success = (errorLoadCount == 0);
			}
			
			poFile.Finish();
		}
		finally
		{
			if( poFile != null )
			{
				poFile.Destroy();
			}
		}
	}

	/// <summary>
	/// An empty version means ads are not removed. A version below 1.0.6 removes them, and any
	/// other version leaves the flag as it was. Version compares numerically, so "1.0.10" counts as
	/// newer than "1.0.6" and "1.0.5" counts as older.
	/// </summary>
	public void CheckOriginalAppVersion(string p_version)
	{
		DebugLogs.Log("App Version: " + p_version);
		if (p_version == string.Empty)
		{
			PersistentData.bHasRemovedAds = false;
		}
		else
		{
			Version AppVersion = new Version(p_version);
			Version StandardAdsVersion = new Version("1.0.6");
			
			if (AppVersion < StandardAdsVersion)
			{
				PersistentData.bHasRemovedAds = true;
			}
		}
	}
	
	public void Log(string p_message)
	{
		DebugLogs.Log("Message:\n" + p_message);
	}
	
	/// <summary>
	/// Music playback state is updated on both pause and resume. Pausing always mutes the
	/// AudioListener.
	/// </summary>
	protected void OnApplicationPause(bool pause)
	{
		ELREBEXDebug.vLog("PAUSE: " + pause);
		AudioManager.vUpdateMusicPlaybackState();

		if (pause == true)
		{
			ELREBEXDebug.vLog("App Pausing");
			AudioListener.pause = true;
		}
		else
		{
			ELREBEXDebug.vLog("App Resuming");
			// The game is paused on resume only during live play: the HUD is active, the intro is
			// complete, the player is alive, the HUD camera is on and no tutorial has paused
			// things.
			if (HUD.poGetInstance() && HUD.poGetInstance().gameObject.activeInHierarchy && 
				LeVamp.poGetInstance() && LeVamp.bIntroComplete() &&
				LeVamp.poGetHealth() && LeVamp.poGetHealth().bAlive() &&
				LeVamp.bHUDCameraEnabled() &&
				!TutorialManager.bTutorialPaused())
			{
				HUD.poGetInstance().PauseGame();
			}
			
			ELREBEXDebug.vLog("SessionData.bGetPauseMenuActive() = " + SessionData.bGetPauseMenuActive());
			// Audio stays muted after resume only while the pause menu is up.
			if (SessionData.bGetPauseMenuActive())
			{
				ELREBEXDebug.vLog("Setting AudioListener.pause = true");
				AudioListener.pause = true;
			}
			else
			{
				AudioListener.pause = false;
			}
		}
	}

	/// <summary>
	/// Header record written before the objects; bit i is set when entry i of the name table was
	/// found in the scene.
	/// </summary>
	private class SaveObjectData
	{
		public uint SavedObjects;
	};
}
