/*
 * Drives a score label in one of two modes. In HUD mode it shows the session score every frame. In
 * AAR mode it counts up from zero to the session score over a set time, shrinking the text once it
 * passes nine digits. When the count-up ends it starts the colour tween, stops the ticking sound,
 * and tells the parent AARScreen that the animation is done.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class Score : CBaseComponent 
{
	public enum eScoreUseMode {AAR, HUD};
	
	public eScoreUseMode m_usageMode = eScoreUseMode.AAR;
	public float m_scoreTickerCountDuration = 2.0f;
	public AudioSource m_AudioSource = null;

    /// <summary>
    /// Static, so a single Stat reference is shared by every Score instance and passed by ref to
    /// StatManager.
    /// </summary>
    private static Stat m_StatScore = null;
    private UILabel m_text;
	private TweenColor m_colorTween;
    float m_AARScore = 0;
    int m_finalScore;
    float m_scoreIncrementPerSecond;
    bool m_alreadyScaled = false;

	AARScreen m_aarScreen;
	
	void Awake()
	{
        m_text = GetComponent<UILabel>();
        m_colorTween = GetComponent<TweenColor>();
	}

    void Start()
    {
        if (m_text == null)
            m_text = GetComponent<UILabel>();
        
		if (m_colorTween == null)
			m_colorTween = GetComponent<TweenColor>();
		
		if(m_usageMode == eScoreUseMode.AAR && m_aarScreen == null)
			m_aarScreen = NGUITools.FindInParents<AARScreen>(gameObject);
    }

	void OnEnable()
	{
		if(m_usageMode == eScoreUseMode.AAR)
		{
            m_AARScore = 0;
            m_finalScore = (int)StatManager.fGetStatSession(ref m_StatScore, EStat.Score);
            // A duration of at least one second keeps the rate finite. Example: a final score of
            // 1000 over 2 seconds gives 500 points per second.
            m_scoreTickerCountDuration = Mathf.Max(1, m_scoreTickerCountDuration);
            m_scoreIncrementPerSecond = m_finalScore / m_scoreTickerCountDuration;

			if(m_AudioSource != null)
				m_AudioSource.Play();

            if (((int)m_AARScore).ToString().Length > 9)
            {
                Vector3 newScale = new Vector3(0.75f, 0.75f, 1);
                Vector3 tweakScale = Vector3.Scale(m_text.cachedTransform.localScale, newScale);
                m_text.cachedTransform.localScale = tweakScale;
            }

            m_text.text = ((int)m_AARScore).ToString();
		}
	}
	
	void Update()
	{	
		if(m_usageMode == eScoreUseMode.HUD)
		{
            int iScore = (int)StatManager.fGetStatSession(ref m_StatScore, EStat.Score);

            m_text.text = iScore.ToString();
		}
		else if(m_usageMode == eScoreUseMode.AAR)
		{
			if(m_AARScore < m_finalScore)
            {
                float scorethisFrame = Time.deltaTime * m_scoreIncrementPerSecond;
                // The step is clamped to what remains, so the count never overshoots. Example: at
                // 500 per second a 0.016-second frame adds 8, but with 3 left it adds 3.
                m_AARScore += Mathf.Min(scorethisFrame, (m_finalScore - m_AARScore));

                string tempStrAARScore = ((int)m_AARScore).ToString();
                // Once the displayed number reaches ten digits, the label's x and y scale are
                // multiplied by 0.75, at most once per component.
                if (!m_alreadyScaled && tempStrAARScore.Length > 9)
                {
                    m_alreadyScaled = true;
                    Vector3 newScale = new Vector3(0.75f, 0.75f, 1);
                    Vector3 tweakScale = Vector3.Scale(m_text.cachedTransform.localScale, newScale);
                    m_text.cachedTransform.localScale = tweakScale;
                }

                m_text.text = tempStrAARScore;
			}
			else 
			{
				if(m_colorTween && !m_colorTween.enabled)
					m_colorTween.enabled = true;
						
				if(m_AudioSource != null && m_AudioSource.isPlaying)
					m_AudioSource.Stop();

                // This branch runs every frame after the count-up ends, so AARScreen gets the flag
                // and the tutorial request repeatedly.
                if (m_aarScreen)
                {
                    m_aarScreen.scoreAnimationDone = true;
                    m_aarScreen.PresentMarketTutorial();
                }
			}
		}
	}	

}
