/*
 * Leaderboard screen. On enable it shows a loading title and requests offline scores. The callback
 * clones the template once per score under the table, fills each row, and lays the table out.
 * Disabling destroys the rows recorded in m_lstEntries. The exit handler restores front-end music,
 * loads Frontend, unloads this scene and switches to the menu camera.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public class LeaderboardMenu : MonoBehaviour
{
	public UILabel m_titleLabel;
	public UITable m_itemTable;
	public GameObject m_goTemplate;

	private List<LeaderboardListItem> m_lstEntries = new List<LeaderboardListItem>();

	private void OnEnable()
	{
		m_titleLabel.text = Localization.instance.Get( "AAR_LoadingScores" );
		m_titleLabel.MarkAsChanged();

		// Rows are built only when SocialManager invokes this callback, which can happen after
		// OnEnable returns.
		System.Action<IScore[]> callback = ( p_aScores ) =>
			{
				// replaces the previously loaded scores
				m_titleLabel.text = Localization.instance.Get( "LeaderBoard_01" );
				m_titleLabel.MarkAsChanged();

				m_lstEntries = new List<LeaderboardListItem>();

				foreach ( IScore roScore in p_aScores )
				{
					GameObject go = (GameObject)GameObject.Instantiate( m_goTemplate );
					go.SetActive( true );

					go.transform.parent = m_itemTable.transform;
					// Assigning a parent keeps the world transform, so local scale is reset to 1
					// for the table layout.
					go.transform.localScale = new Vector3( 1, 1, 1 );

					// Example: rank 7 becomes "0007", so the string order of names matches rank
					// order for ranks below 10000.
					go.name = roScore.rank.ToString().PadLeft( 4, '0' );

					LeaderboardListItem roItem = go.GetComponent<LeaderboardListItem>();

					roItem.SetRank( roScore.rank );
					roItem.SetName( roScore.userID );
					roItem.SetDate( roScore.date );
					roItem.SetScore( roScore.value );

					m_lstEntries.Add( roItem );
				}

				m_itemTable.Reposition();
			};

		SocialManager.LoadOfflineLeaderboard( callback );
	}

	private void OnDisable()
	{
		for ( int cnt = m_lstEntries.Count - 1; cnt >= 0; --cnt )
		{
			GameObject.Destroy( m_lstEntries[cnt].gameObject );
			// Entries are nulled but the list keeps its count.
			m_lstEntries[cnt] = null;
		}
	}

	private void ExitButtonPressed()
	{
		AudioManager.vFadeInLoopingMusicCue( AudioManager.LoopingMusicCue.FrontEnd, 1.0f );
		SceneManager.LoadScene( "Frontend" );
		if ( SceneManager.isSceneLoaded( "LeaderboardMenu" ) )
		{
			SceneManager.UnloadScene( "LeaderboardMenu" );
		}
		CameraManager.Instance().SetActiveCamera( "Menu Camera" );
	}
}
