/*
 * Shows one achievement row. On enable it builds localization keys from this GameObject's name,
 * compares saved progress with the definition's goal, and fills the name, description and progress
 * labels. Each setter returns early when its label is unassigned. The name and description setters
 * write to the label's UILocalize key when one is attached, and otherwise to the raw text.
 */
using UnityEngine;

public class AchievementListItem : MonoBehaviour
{
	// PUBLIC PROPERTIES

	public EAchievement m_Achievement = EAchievement.BobbingForGarlic;

	public UILabel m_name;
	public UILabel m_description;
	public UILabel m_progress;
	public UISprite m_icon;

	public AchievementMenu m_menu;

	private const string c_textName = "*";
	private const string c_textDescriptionPre = "*_pre_earned";
	private const string c_textDescriptionPost = "*_post_earned";

	// METHODS

	private void OnEnable()
	{
		UpdateAchievement();
	}

	public void UpdateAchievement()
	{
		// Replacing "*" in the template with the GameObject name makes the key just the name
		// itself.
		SetName( c_textName.Replace( "*", name ) );

		AchievementDefinition roDef = SocialManager.poGetAchievementDefinition( m_Achievement );
		// Saved progress is indexed by the enum's integer value.
		double progress = PersistentData.m_AchievementProgress[(int)m_Achievement];
		float rProgress = (float)( progress / roDef.m_Goal );
		// Example: progress 3 with goal 4 gives rProgress 0.75, shown as "75%". Progress 4 or more
		// reaches the goal and shows "Earned".
		if ( progress < roDef.m_Goal )
		{
			SetDescription( c_textDescriptionPre.Replace( "*", name ) );
			SetProgress( Mathf.RoundToInt( rProgress * 100.0f ) );
		}
		else
		{
			SetDescription( c_textDescriptionPost.Replace( "*", name ) );
			SetProgress( "Earned" );
		}
	}

	public void SetName( string name )
	{
		if (m_name == null)
		{
			return;
		}

		var locz = m_name.GetComponent<UILocalize>();
		if (locz != null)
		{
			locz.key = name;
		}
		else
		{
			m_name.text = name;
		}

		m_name.MarkAsChanged();
	}

	public void SetDescription(string desc)
	{
		if (m_description == null)
		{
			return;
		}

		var locz = m_description.GetComponent<UILocalize>();
		if ( locz != null )
		{
			locz.key = desc;
		}
		else
		{
			m_description.text = desc;
		}

		m_description.MarkAsChanged();
	}

	public void SetProgress( string progress )
	{
		if (m_progress == null)
		{
			return;
		}

		m_progress.text = progress;
		m_progress.MarkAsChanged();
	}

	public void SetProgress( int progress )
	{
		if (m_progress == null)
		{
			return;
		}

		m_progress.text = progress.ToString() + "%";
		m_progress.MarkAsChanged();
	}
}
