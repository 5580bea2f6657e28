/*
 * Prepares device-dependent state at startup. It records whether the build passes Unity's genuine
 * check and stores the system language in PlayerPrefs. It then points each managed reference atlas
 * and font at an SD or HD replacement loaded from Resources. The HD atlas flag is only ever set to
 * false, and the font and object flags keep their default of false, so SD variants are tried
 * first. Static helpers derive a UI manual height from the screen aspect and shorten the device
 * model string.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeviceManager : CBaseComponent
{
	public static int m_DefaultManualHeight = 1536;
	public static int m_DefaultManualWidth = 2304;
	
	private static int m_nHDResolutionCutoff = 2000;
	public List<ManagedReferenceAtlas> ReferenceAtlases = new List<ManagedReferenceAtlas>();
	public List<ManagedReferenceFont> ReferenceFonts = new List<ManagedReferenceFont>();
	
	static bool m_bGenuine = false;
	public static bool isGenuine
	{
		get{ return m_bGenuine; }
	}
	
	
	static bool m_bGenuineTestDone = false;
	public static bool genuineTestDone
	{
		get{ return m_bGenuineTestDone; }
	}
	
	public static string m_AtlasTypeName
	{
		get
		{
			if(m_UsingHDAtlases)
			{
				return "HD";
			}
			
			return "SD";
		}
	}
	
	
	public static bool m_UsingHDAtlases
	{
		get;
		private set;
	}
	
	
	public static string m_FontTypeName
	{
		get
		{
			if (m_UsingHDFonts)
			{
				return "HD";
			}
			
			return "SD";
		}
	}
	
	
	public static bool m_UsingHDFonts
	{
		get;
		private set;
	}
	
	
	public static bool m_UsingHDObjects{
		get;
		private set;
	}
	
	
	void vOnReceivedMemoryWarning( string p_strError ){
		Debug.Log("[DeviceManager] Received Memory Warning!");
		Resources.UnloadUnusedAssets();
	}
	

	#region DeviceManager interface	
	public static int ManualHeightToUse ()
	{
		// The reference aspect is 2304/1536 = 1.5. A 4:3 screen (1.333) gives 1536 * 1.5 / 1.333 =
		// 1728, so narrower screens get a taller height, while screens as wide or wider keep 1536.
		float fAspectRatio = (float)m_DefaultManualWidth / (float)m_DefaultManualHeight;
		float fScreenAspectRatio = (float)Screen.width / (float)Screen.height;
		int nManualHeight = 0;
		
		if( fAspectRatio > fScreenAspectRatio ){
			nManualHeight = Mathf.RoundToInt ( m_DefaultManualHeight * ( fAspectRatio / fScreenAspectRatio ) );
		} else {
			nManualHeight = m_DefaultManualHeight;
		}
		
		return nManualHeight;
	}
	#endregion
	
	
	void Awake ()
	{
		if ( Application.genuineCheckAvailable ) {
			m_bGenuine = Application.genuine;
		} else {
			// Platforms without the check count as genuine, and genuineTestDone then marks
			// isGenuine as settled.
			m_bGenuine = true;
		}
		
		m_bGenuineTestDone = true;
		
		PlayerPrefs.SetString( "Language", Application.systemLanguage.ToString() );
		
		m_UsingHDAtlases = false;
		
		vLoadAtlases();
		
		vLoadFonts();
	}
	
	
	void vLoadAtlases()
	{
		foreach (ManagedReferenceAtlas aAtlas in ReferenceAtlases)
		{
			// Loads "<TargetAtlasName> SD" (or " HD") and falls back to the other suffix. If both
			// are missing, the error is logged and that reference's replacement stays unchanged.
			UIAtlas ReplacementAtlas = (UIAtlas)Resources.Load(aAtlas.TargetAtlasName + (m_UsingHDAtlases ? " HD" : " SD"), typeof(UIAtlas));
			
			if( ReplacementAtlas == null ){
				Debug.LogWarning( "[DeviceManager] Couldn't find appropriate atlas for " + aAtlas.ReferenceAtlas + "! Checking other atlas!" );
				ReplacementAtlas = (UIAtlas)Resources.Load(aAtlas.TargetAtlasName + (m_UsingHDAtlases ? " SD" : " HD"), typeof(UIAtlas));
			}
			
			if( ReplacementAtlas == null ){
				Debug.LogError( "[DeviceManager] Couldn't find any atlas for " + aAtlas.ReferenceAtlas + "! Breaking out!" );
			} else {
				aAtlas.ReferenceAtlas.replacement = ReplacementAtlas;
				ReplacementAtlas = null;
			}
		}
		
		// Runs once after all replacements are assigned, freeing assets that are no longer
		// referenced.
		Resources.UnloadUnusedAssets();
	}
	
	
	void vLoadFonts()
	{
		foreach (ManagedReferenceFont aFont in ReferenceFonts)
		{
			// Uses the same lookup and fallback as the atlases, with the name still taken from
			// TargetAtlasName.
			UIFont ReplacementFont = (UIFont)Resources.Load(aFont.TargetAtlasName + (m_UsingHDFonts ? " HD" : " SD"), typeof(UIFont));
			
			if( ReplacementFont == null ){
				Debug.LogWarning( "[DeviceManager] Couldn't find appropriate font for " + aFont.ReferenceFont + "! Checking other font!" );
				ReplacementFont = (UIFont)Resources.Load(aFont.TargetAtlasName + (m_UsingHDFonts ? " SD" : " HD"), typeof(UIFont));
			}
			
			if( ReplacementFont == null ){
				Debug.LogError( "[DeviceManager] Couldn't find any font for " + aFont.ReferenceFont + "! Breaking out!" );
			} else {
				aFont.ReferenceFont.replacement = ReplacementFont;
				ReplacementFont = null;
			}
		}
		
		Resources.UnloadUnusedAssets();
	}
	
	
	public static string szGetDevice()
	{
		string szDeviceModel = SystemInfo.deviceModel;
		
		// Keeps the text before the first comma, so "Name1,2" becomes "Name1". A model string with
		// no comma is returned whole.
		int nComma = szDeviceModel.IndexOf(',');
		
		if (nComma >= 0)
		{
			szDeviceModel = szDeviceModel.Substring(0, nComma);
		}
		
		return szDeviceModel;
	}	
}
