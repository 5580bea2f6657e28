/*
 * Loads per-language text assets of key,value lines into dictionaries and serves localized strings
 * through static methods backed by a single instance. Awake registers the first instance, picks
 * the current file from the system language, then parses every file; later instances remove
 * themselves. Lookups use either the current file or a named language, and return an empty string
 * when no matching file exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextDatabase : CBaseComponent
{
    // -------- Schema --------

    [System.Serializable]
    public class LanguageFile
    {
        public TextAsset m_TextAsset = null;
        public SystemLanguage m_Language = SystemLanguage.Unknown;

        Dictionary<string, string> m_Dictionary = new Dictionary<string, string>();

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a key not in the file rather than
        /// returning empty.
        /// </summary>
        public string szGetString(string szLookup) { return m_Dictionary[szLookup]; }

        public void vBuildDictionary()
        {
            // Unity's bool conversion is false for an unassigned asset, which leaves the
            // dictionary empty.
            if (false == m_TextAsset)
            {
                return;
            }

            // Splitting on both line-end characters and dropping empty entries handles \n and \r\n
            // files alike.
            string[] aszLine = m_TextAsset.text.Split(new char[] { '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries);
            char[] aszTrim = new char[] { ' ' };

            foreach (string szLine in aszLine)
            {
                int nComma = szLine.IndexOf(',');
                if (nComma < 0)
                {
                    continue;
                }

                // Only the first comma splits, so values may contain commas; the key loses all
                // surrounding whitespace, the value only spaces. Example: " greet , Hello, world "
                // gives key "greet" and value "Hello, world".
                string szKey = szLine.Substring(0, nComma);
                szKey = szKey.Trim();

                string szValue = string.Empty;
                szValue = szLine.Substring(nComma + 1, (szLine.Length - nComma - 1));

                string szValueTrimmed = szValue.Trim(aszTrim);
                // A duplicate key in one file keeps the value from the later line.
                m_Dictionary[szKey] = szValueTrimmed;
            }
        }
    }

    public List<LanguageFile> m_LanguageFiles = new List<LanguageFile>();

    static LanguageFile m_CurrentLanguageFile = null;

    // -------- Singleton Access --------

    static TextDatabase s_poSingleton = null;

    void Awake()
    {
        // A later instance removes only this component; the first stays the singleton.
        if (s_poSingleton)
        {
            Destroy(this);
            return;
        }

        s_poSingleton = this;
        // Choosing the language before parsing works because selection only picks the file object,
        // whose dictionary the loop below fills.
        vSetLanguage(Application.systemLanguage);

        int nFiles = m_LanguageFiles.Count;
        for (int nFile = nFiles - 1; nFile >= 0; --nFile)
        {
            m_LanguageFiles[nFile].vBuildDictionary();
        }
    }

    // -------- Text Strings --------

    public static void vSetLanguage(SystemLanguage eLanguage)
    {
        if (false == s_poSingleton)
        {
            return;
        }

        // Fallback order: exact language, then a file tagged Unknown, then the first file in the
        // list; with no files the current file stays null.
        m_CurrentLanguageFile = poGetLanguageFile(eLanguage);
        if (null != m_CurrentLanguageFile)
        {
            return;
        }

        m_CurrentLanguageFile = poGetLanguageFile(SystemLanguage.Unknown);
        if (null != m_CurrentLanguageFile)
        {
            return;
        }

        if (s_poSingleton.m_LanguageFiles.Count > 0)
        {
            m_CurrentLanguageFile = s_poSingleton.m_LanguageFiles[0];
            return;
        }
    }

    public static string szGetString(SystemLanguage eLanguage, string szLookup)
    {
        // No fallback here: a language without a file yields an empty string.
        LanguageFile poLanguage = poGetLanguageFile(eLanguage);
        if (null == poLanguage)
        {
            return string.Empty;
        }

        return poLanguage.szGetString(szLookup);
    }

    public static string szGetString(string szLookup)
    {
        if (null == m_CurrentLanguageFile) {
            return string.Empty;
        }

        return m_CurrentLanguageFile.szGetString(szLookup);
    }

    private static LanguageFile poGetLanguageFile(SystemLanguage eLanguage)
    {
        // Before Awake has registered an instance, every search finds nothing.
        if (false == s_poSingleton)
        {
            return null;
        }

        int nFiles = s_poSingleton.m_LanguageFiles.Count;
        // Scanning backwards means that when two files share a language, the later one in the list
        // wins.
        for (int nFile = nFiles - 1; nFile >= 0; --nFile)
        {
            if (s_poSingleton.m_LanguageFiles[nFile].m_Language == eLanguage)
            {
                return s_poSingleton.m_LanguageFiles[nFile];
            }
        }

        return null;
    }
}
