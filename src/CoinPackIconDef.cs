using UnityEngine;

//--------------------------------------------------------------------------------
//CoinPackIconDef - a struct used to list the icons that can 
//be used to display a coin pack
//include a size threshold to pick the right icon
[System.Serializable]
public class CoinPackIconDef
{
	public UISprite m_CoinPackIcon;
	/// <summary>
	/// Icon applies to packs whose size is at or below this threshold.
	/// </summary>
	public int m_UsedWhenSizeAtOrBelow;
}
