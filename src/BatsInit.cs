/*
 * Waits for PersistentData to load, then either loads the intro cinema scene on first run and
 * marks it seen, or loads the front-end scene. In both cases it then unloads the Init scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class BatsInit : CBaseComponent
{
    public string m_IntroCinemaSceneName;
    public string m_FrontEndSceneName;

    public static bool m_bInitialVideoStarted = false;
    public static bool m_bIntroCinemaDone = true;

    void Awake()
    {
        // Only the front-end path sets this back to true.
        m_bIntroCinemaDone = false;
    }

    void OnEnable()
    {
        // With no intro scene name set, nothing is loaded.
        if(m_IntroCinemaSceneName.Length > 0)
        {
            StartCoroutine(vGetReady());
        }
    }

    IEnumerator vGetReady()
    {
        while(!PersistentData.isLoaded)
        {
            yield return true;
        }

        if (!PersistentData.bHasSeenIntroCinema)
        {
            m_bInitialVideoStarted = true;
            SceneManager.LoadScene(m_IntroCinemaSceneName);
            PersistentData.bHasSeenIntroCinema = true;
        }
        else
        {
            SceneManager.LoadScene(m_FrontEndSceneName);
            m_bIntroCinemaDone = true;
        }
        SceneManager.UnloadScene("Init");
    }
}
