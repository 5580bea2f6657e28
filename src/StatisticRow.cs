/*
 * One name and value line in a StatisticSet: SetStat records the stat id and fills both labels
 * from StatManager's total or best value, as m_bUseTotalValue selects.
 */
using UnityEngine;

public class StatisticRow : CBaseComponent
{
    public StatisticRow()
        : base()
    {
    }

	// Config
    private EStat m_eStat;
    private bool m_UseTotalValue = true;
	
	// Reference
	public UILabel m_nameLabel;
	public UILabel m_valueLabel;

    public bool m_bUseTotalValue
    {
        get { return m_UseTotalValue; }
        set { m_UseTotalValue = value; }
    }


    // Setters
    private void SetName(string name)
	{
		if(m_nameLabel)
		{
			m_nameLabel.text = name;
		}
	}
	
	private void SetValue(string value)
	{
		if(m_valueLabel)
		{
			m_valueLabel.text = value;
		}
	}

    public void SetStat(Stat value)
    {
        m_eStat = value.m_Stat;
        string statName = value.m_Text;
        
        if (m_nameLabel && m_nameLabel.text != statName)
        {
            SetName(statName);
        }


        Stat curStat = null;
        // curStat is filled through ref by StatManager and supplies the format and units used
        // below.
        float statValue = (m_UseTotalValue) ? StatManager.fGetStatTotal(ref curStat, m_eStat) : StatManager.fGetStatBest(ref curStat, m_eStat);
        string statString = string.Empty;
        // Unlisted formats fall to the Int case; Int truncates, so 12.7 shows as 12, while Float
        // keeps the full value.
        switch (curStat.m_ProfileFormat)
        {
            case EProfileFormat.Time:
                statString = StatManager.szGetTimeString((int)statValue, true);
                break;
            default:
            case EProfileFormat.Int:
                statString = ((int)statValue).ToString();
                break;
            case EProfileFormat.Float:
                statString = statValue.ToString();
                break;
        }
        // A non-empty units key appends its localized text directly after the number with no
        // separator.
        if (curStat.m_ProfileUnitsLookup.Length > 0)
        {
            statString += Localization.instance.Get(curStat.m_ProfileUnitsLookup);
        }

        SetValue(statString);

    }



	// Getters
    public EStat GetStat()
    {
        return m_eStat;
    }
}
