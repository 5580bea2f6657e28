/*
 * Holds static settings for the saved data file: the base name, extensions for the main, backup
 * and new-format files, and the path. It also holds flags that choose whether to load the backup,
 * try the backup and use the new format, plus a success flag.
 */
using UnityEngine;
using P31RestKit;

public class SaveLoadProcess : CBaseComponent
{
    static string m_szPDFilename = "levamp";
    static string m_szPDExt = ".pd";
    static string m_szBackupExt = ".ppd";
    static string m_szNewExt = ".pd2";
    static string m_szNewBackupExt = ".ppd2";
    static string m_szPDPath = "/";

    static bool m_bTryBackup = true;
    static bool m_bLoadBackup = false;

    static bool m_bUseNew = true;

    /// <summary>
    /// Reset to false by Init and otherwise set through the Success property.
    /// </summary>
    static bool m_bSuccess = false;

    public static string Filename { get { return m_szPDFilename; } }
    public static string Ext { get { return m_szPDExt; } }
    public static string BackupExt { get { return m_szBackupExt; } }
    public static string NewExt { get { return m_szNewExt; } }
    public static string NewBackupExt { get { return m_szNewBackupExt; } }
    public static string Path { get { return m_szPDPath; } }
    public static bool LoadBackup { get { return m_bLoadBackup; } set { m_bLoadBackup = value; } }
    public static bool TryBackup { get { return m_bTryBackup; } set { m_bTryBackup = value; } }
    public static bool UseNew { get { return m_bUseNew; } set { m_bUseNew = value; } }
    public static bool Success { get { return m_bSuccess; } set { m_bSuccess = value; } }

    /// <summary>
    /// Clears Success and sets all three flags; useNew defaults to false here although m_bUseNew
    /// starts as true.
    /// </summary>
    public static void Init(bool loadBackup, bool tryBackup, bool useNew = false)
    {
        m_bSuccess = false;

        m_bLoadBackup = loadBackup;
        m_bTryBackup = tryBackup;
        m_bUseNew = useNew;
    }
}
