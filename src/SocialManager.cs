using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Prime31;


public class SocialManager : CBaseComponent
{
	//==== GOOGLE PLAY =====
	static ILeaderboard leaderboard;

	//===========

	private static SocialManager instance = null;

	public bool					m_Debug = true;
	public AchievementDefinition[]	m_AchievementDefinitions;

	static private IAchievement[] m_ExternalAchievements = null;
	static private bool m_bAchievementsLoaded = false;
	static private bool m_ReportAchievements = false;
	static private bool m_ScoresLoaded = false;
	static private bool m_FriendsLoaded = false;
	static private bool m_Authenticated = false;

	static private ILeaderboard m_CurrentLeaderboard = null;
	static public Dictionary<string, ScoreInfo > m_LoadedScores = new Dictionary<string,ScoreInfo>();
	
	//==========
	
	static public SocialManager poGetInstance()
	{
		return ( instance );
	}
	
	//==========

	static public bool authenticationComplete
	{
		get 
		{
			return ( m_Authenticated );
		}
	}

	//==========
	
	static public bool friendsLoaded
	{
		get 
		{
			return ( m_FriendsLoaded );
		}
	}

	//==========
	
	static public void vInitPersistentData()
	{
		int nAchievements = instance.m_AchievementDefinitions.Length;
		if ( PersistentData.m_AchievementProgress == null )
		{
			PersistentData.m_AchievementProgress = new double[nAchievements];
		}
		for ( int i = 0; i < nAchievements; i++ )
		{
			PersistentData.m_AchievementProgress[i] = 0.0f;
		}
	}
	

	//==========
	

	void Awake()
	{
		if ( instance )
		{
			// We already have an instance, probably loaded by a previous level
			Destroy( this );
			return;
		}

		instance = this;
		
		for ( int i = ( m_AchievementDefinitions.Length - 1 ); i >= 0; i-- )
		{
			m_AchievementDefinitions[i].vSetPersistentIndex( i );
		}
		
		PlayGameServices.init("REDACTED/REDACTED.apps.googleusercontent.com",false,true,true);
		StartCoroutine( vLoadThread() );
	}


	//==========


	void OnEnable()
	{
		// Listen to all impoortant game events
		GPGManager.authenticationSucceededEvent += vGooglePlayInitializeSuccess;
		GPGManager.authenticationFailedEvent += vGooglePlayInitializeFailure;
		GPGManager.submitScoreSucceededEvent += vGooglePlayScoreReportSuccess;
		GPGManager.submitScoreFailedEvent += vGooglePlayScoreReportFailure;
		GPGManager.loadScoresSucceededEvent += vGooglePlayLeaderboardLoadSuccess;
		GPGManager.loadScoresFailedEvent += vGooglePlayLeaderboardLoadFailure;
		GPGManager.unlockAchievementSucceededEvent += vGooglePlayAchievementUpdateSuccess;
		GPGManager.unlockAchievementFailedEvent += vGooglePlayAchievementUpdateFailure;
	}

	//==========
	
	void OnDisable()
	{
		// Remove all event handlers
		GPGManager.authenticationSucceededEvent -= vGooglePlayInitializeSuccess;
		GPGManager.authenticationFailedEvent -= vGooglePlayInitializeFailure;
		GPGManager.submitScoreSucceededEvent -= vGooglePlayScoreReportSuccess;
		GPGManager.submitScoreFailedEvent -= vGooglePlayScoreReportFailure;
		GPGManager.loadScoresSucceededEvent -= vGooglePlayLeaderboardLoadSuccess;
		GPGManager.loadScoresFailedEvent -= vGooglePlayLeaderboardLoadFailure;
		GPGManager.unlockAchievementSucceededEvent -= vGooglePlayAchievementUpdateSuccess;
		GPGManager.unlockAchievementFailedEvent -= vGooglePlayAchievementUpdateFailure;
		// don't reset m_ExternalAchievements
		// don't reset m_ReportAchievements
	}
	
	//==========
	
	IEnumerator vLoadThread()
	{
		//wait until Persistent Data is loaded
		while ( !PersistentData.isLoaded )
		{
			yield return true;
		}
		
		//wait until we're done with the intro cinema
		while ( !( BatsInit.m_bIntroCinemaDone && SceneManager.isSceneLoaded( "Frontend" ) ) )
		{
			yield return true;
		}
		
		// ok, kick off the initial authentication stuff
		Authenticate();
	}
	
	//==========
	
	static public void Authenticate()
	{
		if ( m_Authenticated )
		{
			return;
		}
		
		//-- Google Play for Android --
		#if UNITY_ANDROID

			Debug.Log("ANDROID");
			PlayGameServices.authenticate();


		#endif
	}
	
	//==========
	
	static private void GameCenterHandleAuthenticated ( bool success )
	{
		if ( instance && instance.m_Debug )
		{
			ELREBEXDebug.vLog ( "*** GameCenterHandleAuthenticated: success = " + success );
		}
		
		m_Authenticated = success;
		
		if ( success )
		{
			// now get then friend list... 
			Social.localUser.LoadFriends( GameCenterHandleFriendsLoaded );
		}
	}
	
	//==========
	
	static private void GameCenterHandleFriendsLoaded ( bool success )
	{
		m_FriendsLoaded = success;
	
		if ( instance && instance.m_Debug )
		{
			ELREBEXDebug.vLog ( "*** GameCenterHandleFriendsLoaded: success = " + success );
		
			IUserProfile[] friends = Social.localUser.friends;
		
			foreach ( IUserProfile friend in friends )
			{
				ELREBEXDebug.vLog ( "*   friend = " + friend );
			}
		}
	}
	
	//==========

	static private void GameCenterHandleAchievementDescriptionsLoaded ( IAchievementDescription[] achievementDescriptions )
	{
		if ( instance && instance.m_Debug )
		{
			ELREBEXDebug.vLog ( "*** GameCenterHandleAchievementDescriptionsLoaded" );
			
			foreach ( IAchievementDescription achievementDescription in achievementDescriptions )
			{
				ELREBEXDebug.vLog ( "*   achievementDescription = " + achievementDescription );
			}
		}
		
		if ( achievementDescriptions == null || achievementDescriptions.Length <= 0 )
		{
			return;
		}

		m_ReportAchievements = true;
		
		Social.LoadAchievements( GameCenterHandleAchievementsLoaded);
	}
	
	//==========
	
	static private void GameCenterHandleAchievementsLoaded ( IAchievement[] achievements )
	{
		m_ExternalAchievements = achievements;
		
		if ( instance && instance.m_Debug )
		{
			ELREBEXDebug.vLog ( "*** GameCenterHandleAchievementsLoaded" );
			foreach ( IAchievement achievement in achievements )
			{
				ELREBEXDebug.vLog ( "*   achievement = " + achievement );
			}
		}
		
		if ( m_bAchievementsLoaded == false )
		{
			m_bAchievementsLoaded = true;

			vSyncAchievements();
		}
	}
	
	//==========
	
	static private void vSyncAchievements()
	{
		//-- we don't get the data until we're initialized
		if ( m_ExternalAchievements == null )
		{
			return;
		}
		
		//--
		
		int nAchievements = m_ExternalAchievements.Length;

		for ( int i = 0; i < nAchievements; i++ )
		{
			IAchievement achievement = m_ExternalAchievements[i];
			
			AchievementDefinition achievementDefinition = poGetAchievementDefinition ( achievement.id );
			
			if ( achievementDefinition == null )
			{
				ELREBEXDebug.vLogError ( "SocialManager::GameCenterHandleAchievementsLoaded: '" + achievement.id + "' achievement unknown locally" );
				return;
			}
			
			if ( achievementDefinition.fGetProgress() < achievement.percentCompleted )
			{
				achievementDefinition.vSetProgress ( achievement.percentCompleted );
			}
		}
		
		//--
		
		IAchievement[] achievements = new IAchievement[nAchievements];
		
		for ( int i = 0; i < nAchievements; i++ )
		{
			achievements[i] = Social.CreateAchievement ();
			achievements[i].id = m_ExternalAchievements[i].id;
			achievements[i].percentCompleted = m_ExternalAchievements[i].percentCompleted;
		}
		
		//--
		
		int nAchievementDefinitions = instance.m_AchievementDefinitions.Length;
		
		for ( int i = 0; i < nAchievementDefinitions; i++ )
		{
			AchievementDefinition achievementDefinition = instance.m_AchievementDefinitions[i];
			IAchievement achievement = poGetExternalAchievement ( achievementDefinition.m_GameCenterID );
			
			double fProgress = achievementDefinition.fGetProgress();
			
			if ( achievement == null )
			{
				if ( fProgress > 0.0 )
				{
				}
			}
			else
			{
				if ( fProgress > achievement.percentCompleted )
				{
				}
			}
		}
	}
	
	//==========
	
	static public void vEarnAchievement ( AchievementDefinition poAchievementDefinition )
	{
		vAddAchievementProgressPercent ( poAchievementDefinition, 1.0f );
	}
	
	//==========
	
	static public void vEarnAchievement ( ref AchievementDefinition poAchievementDefinition, EAchievement eAchievement )
	{
		vGetAchievementDefinition ( ref poAchievementDefinition, eAchievement );
		
		vEarnAchievement ( poAchievementDefinition );
	}
	
	//==========
	
	static public void vAddAchievementProgressTowardGoal ( AchievementDefinition poAchievementDefinition, double fProgress )
	{
		if ( poAchievementDefinition == null || fProgress <= 0.0f || poAchievementDefinition.m_Goal <= 0.0f )
		{
			return;
		}
		
		vAddAchievementProgressPercent ( poAchievementDefinition, fProgress / poAchievementDefinition.m_Goal );
	}
	
	//==========
	
	static public void vAddAchievementProgressTowardGoal ( ref AchievementDefinition poAchievementDefinition, EAchievement eAchievement, double fProgress )
	{
		vGetAchievementDefinition ( ref poAchievementDefinition, eAchievement );
		
		vAddAchievementProgressTowardGoal ( poAchievementDefinition, fProgress );
	}
	
	//==========
	
	static public void vAddAchievementProgressPercent ( AchievementDefinition poAchievementDefinition, double fPercent )
	{
		if ( poAchievementDefinition == null )
		{
			ELREBEXDebug.vLogError ( "SocialManager::vAddAchievementProgress: definition null" );
			return;
		}

		if ( m_Authenticated )
		{
			//-- already have this achievement
			IAchievement externalAchievement = poGetExternalAchievement ( poAchievementDefinition.m_GameCenterID );
			
			if ( externalAchievement != null && externalAchievement.completed )
			{
				return;
			}
		}

		double fPreviousProgress = poAchievementDefinition.fGetProgress();

		if ( fPreviousProgress >= AchievementDefinition.c_fAchievementMaxValue )
		{
			return;
		}

		poAchievementDefinition.vSetProgress ( fPreviousProgress + ( fPercent * 100.0f ) );
		//-- now we've got it
		
		// track it
		double fProgress = poAchievementDefinition.fGetProgress();
		
		string[] achievementsInfo = new string[2];
		
		if ( fPreviousProgress < AchievementDefinition.c_fAchievementMaxValue && fProgress >= AchievementDefinition.c_fAchievementMaxValue)
		{
			achievementsInfo[0] = "Achievement";
			achievementsInfo[1] = poAchievementDefinition.m_AchievementEnum.ToString();
			ELREBEX_Analytics.track("AchievementUnlocked.2", achievementsInfo);
		}
		
		
		if ( m_ReportAchievements && m_Authenticated )
		{
			Social.ReportProgress( poAchievementDefinition.m_GameCenterID, fProgress, GameCenterHandleProgressReported );
		}
	}
	
	//==========
	
	static public void vAddAchievementProgressPercent ( ref AchievementDefinition poAchievementDefinition, EAchievement eAchievement, double fPercent )
	{

		vGetAchievementDefinition ( ref poAchievementDefinition, eAchievement );
		
		vAddAchievementProgressPercent ( poAchievementDefinition, fPercent );
	}
	
	//==========
	
	static public double fGetAchievementGoal ( ref AchievementDefinition poAchievementDefinition, EAchievement eAchievement )
	{
		vGetAchievementDefinition ( ref poAchievementDefinition, eAchievement );
		
		return ( poAchievementDefinition != null ? poAchievementDefinition.m_Goal : 0.0f );
	}
	
	//==========
	
	static private void GameCenterHandleProgressReported ( bool success )
	{
		if ( instance && instance.m_Debug )
		{
			ELREBEXDebug.vLog ( "*** GameCenterHandleProgressReported: success = " + success );
		}
		
		Social.LoadAchievements( GameCenterHandleAchievementsLoaded);
	}
	
	//==========
	
	static public void ShowAchievements()
	{
		if (  !m_Authenticated )
		{
			Authenticate();
			return;
		}
		
		Debug.Log ("ShowAchievements");
		PlayGameServices.showAchievements();

	}
	
	//==========
	
	static public AchievementDefinition poGetAchievementDefinition ( EAchievement eAchievement )
	{
		if ( !instance )
		{
			ELREBEXDebug.vLogError ( "AchievementDefinition::poGetAchievementDefinition('" + eAchievement + "'): not ready" );
			return ( null );
		}
		
		int		nAchievementDefinitions = instance.m_AchievementDefinitions.Length;

		for ( int i = 0; i < nAchievementDefinitions; i++ )
		{
			AchievementDefinition achievementDefinition = instance.m_AchievementDefinitions[i];
			
			if ( achievementDefinition.m_AchievementEnum == eAchievement )
			{
				return ( achievementDefinition );
			}
		}
		
		ELREBEXDebug.vLogError ( "AchievementDefinition::poGetAchievementDefinition('" + eAchievement + "'): unknown" );
		
		return ( null );
	}
	
	//==========
	
	static private AchievementDefinition poGetAchievementDefinition ( string szGameCenterID )
	{
		if ( !instance )
		{
			ELREBEXDebug.vLogError ( "AchievementDefinition::poGetAchievementDefinition('" + szGameCenterID + "'): not ready" );
			return ( null );
		}
		
		int		nAchievementDefinitions = instance.m_AchievementDefinitions.Length;

		for ( int i = 0; i < nAchievementDefinitions; i++ )
		{
			AchievementDefinition achievementDefinition = instance.m_AchievementDefinitions[i];
			
			if ( achievementDefinition.m_GameCenterID == szGameCenterID )
			{
				return ( achievementDefinition );
			}
		}
		
		ELREBEXDebug.vLogError ( "AchievementDefinition::poGetAchievementDefinition('" + szGameCenterID + "'): unknown" );
		
		return ( null );
	}
	
	//==========
	
	static private IAchievement poGetExternalAchievement ( string szGameCenterID )
	{
		//-- we don't get the data until we're initialized
		if ( m_ExternalAchievements == null )
		{
			return ( null );
		}
		
		int		nExternalAchievements = m_ExternalAchievements.Length;

		for ( int i = 0; i < nExternalAchievements; i++ )
		{
			IAchievement	externalAchievement = m_ExternalAchievements[i];
			
			if ( externalAchievement.id == szGameCenterID )
			{
				return ( externalAchievement );
			}
		}
		
		return ( null );
	}
	
	//==========
	
	static public void vGetAchievementDefinition ( ref AchievementDefinition poAchievementDefinition, EAchievement eAchievement )
	{
		if ( poAchievementDefinition == null )
		{
			poAchievementDefinition = poGetAchievementDefinition ( eAchievement );
			
			if ( poAchievementDefinition == null )
			{
				return;
			}
		}
		else
		{
			if ( poAchievementDefinition.m_AchievementEnum != eAchievement )
			{
				ELREBEXDebug.vLogError ( "SocialManager::vGetAchievementDefinition: enum mismatch (" + poAchievementDefinition.m_AchievementEnum + " != " + eAchievement + ")" );
				return;
			}
		}
	}
	
	//================//================//================//================//================
	
	static public void ReportScore( string leaderboardId, long score)
	{
		//-- non-authenticated don't record their scores
		if ( !m_Authenticated )
		{
			return;
		}
		
		if ( instance && instance.m_Debug )
		{
			ELREBEXDebug.vLog ( "*** ReportScore: " + leaderboardId + " = " + score);
		}

		Social.ReportScore( score, leaderboardId, GameCenterHandleScoreReported );
	}

	
//================

	static public void GameCenterHandleScoreReported ( bool success )
	{
		if ( instance && instance.m_Debug )
		{
			ELREBEXDebug.vLog ( "*** GameCenterHandleScoreReported: success = " + success );
		}
	}
	
	//==========
	
	static public void ShowLeaderboard()
	{
		if (  !m_Authenticated )
		{
			Authenticate();
			return;
		}
		
		Debug.Log ("showLeaderboards");
		PlayGameServices.showLeaderboards();

	}
	
	//==========
	
	static public void LoadLeaderboard( string leaderboardId)
	{
		m_ScoresLoaded = false;
		m_LoadedScores.Clear();
		Social.LoadScores( leaderboardId, GameCenterHandleScoreLoaded );
	}

	static public void LoadLeaderboard( ILeaderboard oLeaderboard )
	{
		m_ScoresLoaded = false;
		m_LoadedScores.Clear();
		Social.LoadScores( oLeaderboard.id, GameCenterHandleScoreLoaded );
	}

	static public bool LeaderboardLoaded()
	{
		return m_ScoresLoaded;
	}

	
	static public void GameCenterHandleLeaderboardLoaded ( bool result )
	{
		ELREBEXDebug.vLog ( "*** GameCenterHandleLeaderboardLoaded: success = " + result );
		GameCenterHandleScoreLoaded( m_CurrentLeaderboard.scores );
	}
	
	static public void GameCenterHandleScoreLoaded( IScore[] scores )
	{
		bool success = scores.Length > 0;
		
		ELREBEXDebug.vLog("*** GameCenterHandleScoreLoaded: start - instance=" + instance );
		if( instance )
		{
			ELREBEXDebug.vLog ("*** Instance debug = " + instance.m_Debug);
			ELREBEXDebug.vLog ( "*** GameCenterHandleScoreLoaded: success = " + success );
			
			if ( success )
			{
				ELREBEXDebug.vLog (" Num scores = " + scores.Length);
				
				foreach ( IScore score in scores )
				{
					ELREBEXDebug.vLog ("-----------------------------------------");
					ELREBEXDebug.vLog (" userID: " + score.userID);				
					ELREBEXDebug.vLog (" value: " + score.value);
					ELREBEXDebug.vLog (" rank: " + score.rank);
					ELREBEXDebug.vLog ("-----------------------------------------");
				}
			}
		}
		
		// Save the data in a Dictionary for easy referencing
		foreach( IScore score in scores )
		{
			ScoreInfo newScore = new ScoreInfo( score );
			m_LoadedScores.Add( newScore.userID, newScore );
		}
		
		m_ScoresLoaded = true;
	}

	// Hands the scores loaded last (kept in m_LoadedScores) to the callback, with no request made.
	static public void LoadOfflineLeaderboard( System.Action<IScore[]> callback )
	{
		callback( new List<ScoreInfo>( m_LoadedScores.Values ).ToArray() );
	}

	//===========
	static public ScoreInfo GetLeaderboardInfo( string playerID )
	{
		ScoreInfo info;
		if (m_LoadedScores.TryGetValue( playerID, out info ))
		{
			return info;
		}
		
		return null;
	}

//-- Google Play for Android --

static private void vGooglePlayLicenseFailure()
{

	Debug.LogError("-- Google Play --- License Check Failure!");
	
}

static private void vGooglePlayInitializeSuccess( string p_str )
{

	Debug.Log("--- Google Play --- Successfully Initialized Google Play: " + p_str);

	// The same follow-up as a Game Center sign-in: the friends, then the achievements to report.
	GameCenterHandleAuthenticated( true );
	Social.LoadAchievementDescriptions( GameCenterHandleAchievementDescriptionsLoaded );
	vSyncAchievements();
	
}

static private void vGooglePlayInitializeFailure( string p_strError )
{

	Debug.LogError("--- Google Play --- Could Not Initialize Google Play: " + p_strError);
	FlurryAgent.Instance.onError("Err", "Could Not Initialize Google Play: " + p_strError, "SocialManager");
}

static private void vGooglePlayAchievementUpdateSuccess( string p_strAchievement, bool p_fNew )
{

	Debug.Log("--- Google Play --- Achievement \"" + p_strAchievement + "\" Submitted Successfully. New: " + p_fNew);

}

static private void vGooglePlayAchievementUpdateFailure( string p_strAchievement, string p_strError )
{

	Debug.LogError("--- Google Play --- Achievement \"" + p_strAchievement + "\" Not Submitted: " + p_strError);
	FlurryAgent.Instance.onError("Err", "Achievement \"" + p_strAchievement + "\" Not Submitted: " + p_strError, "SocialManager");
}

static private void vGooglePlayScoreReportSuccess( string p_strBoard, Dictionary<string, object> p_dictReport )
{

	Debug.Log("--- Google Play --- Score Submitted Successfully to \"" + p_strBoard + "\".");
	Utils.logObject( p_dictReport );


}

static private void vGooglePlayScoreReportFailure( string p_strBoard, string p_strError )
{

	Debug.LogError("--- Google Play --- Score Could Not be Submitted to \"" + p_strBoard + "\": " + p_strError);
	FlurryAgent.Instance.onError("Err", "Score Could Not be Submitted to \"" + p_strBoard + "\": " + p_strError, "SocialManager");


}

static private void vGooglePlayLeaderboardLoadSuccess( List<GPGScore> p_lstScores )
{

	Debug.Log("--- Google Play --- Successfully Loaded Leaderboard.");
	m_LoadedScores = new Dictionary<string, ScoreInfo>();
	m_ScoresLoaded = true;

}

static private void vGooglePlayLeaderboardLoadFailure( string p_strBoard, string p_strError )
{

	Debug.LogError("--- Google Play --- Could not Load Leaderboard \"" + p_strBoard + "\": " + p_strError);
	FlurryAgent.Instance.onError("Err", "Could not Load Leaderboard \"" + p_strBoard + "\": " + p_strError, "SocialManager");
	m_ScoresLoaded = true;

}
}
