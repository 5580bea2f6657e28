/*
 * A serializable challenge whose progress and active flag live in PersistentData arrays at
 * m_PersistentIndex; the object itself keeps the goal, reward, text and a lock. Every progress
 * change goes through vSetProgress. It ignores the update when the challenge is inactive, locked
 * or has no index, and otherwise clamps the value to 0..m_Goal and refreshes the text. On the
 * first crossing of the goal it locks progress, adds to the completed-challenges stat and shows
 * the completion popup. Text comes from Localization, with <G> and <P> replaced by the goal and
 * the amount still needed.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Challenge
{
   public string m_Lookup = string.Empty;
   public int m_Reward = 1;
   public float m_Goal;
   public bool m_Persistent;
   /// <summary>
   /// -1 means no slot has been assigned; every accessor then returns false or 0 and every setter
   /// does nothing.
   /// </summary>
   public int m_PersistentIndex = -1;
   public UISprite m_Icon;
	//INDIVIDUAL CHALLENGES
	public string m_challengerName = string.Empty;
   private string m_Text = string.Empty;
   private bool m_TextInitialized = false;
   private bool m_LockProgress = false;
   /// <summary>
   /// Shared by all challenges and handed to StatManager by ref.
   /// </summary>
   private static Stat m_StatChallengeCompleted = null;
   private static string m_ProgressString = null; // HACK - cache this string to avoid garbage collection

   public void vSetPersistentIndex(int nIndex)
   {
      m_PersistentIndex = nIndex;
   }

   public void vReset()
   {
      // Deactivates and zeroes the slot but leaves progress unlocked, unlike vDeactivate, which
      // locks it.
      if(PersistentData.m_ChallengeProgress != null && m_PersistentIndex >= 0)
      {
         PersistentData.m_ChallengeActive[m_PersistentIndex] = false;
         PersistentData.m_ChallengeProgress[m_PersistentIndex] = 0.0f;
      }

      m_LockProgress = false;
   }

   public void vResetSession()
   {
      m_LockProgress = false;
      // Zeroes progress only when the challenge is active, because vSetProgress ignores inactive
      // slots.
      vSetProgress(0.0f);
   }

   public void vSetProgress(float fValue)
   {
      // Only m_ChallengeProgress is null-checked; m_ChallengeActive must be allocated with at
      // least the same length.
      if(PersistentData.m_ChallengeProgress == null || m_PersistentIndex < 0 ||
         !PersistentData.m_ChallengeActive[m_PersistentIndex] || m_LockProgress)
      {
         return;
      }

      float previous_progress = PersistentData.m_ChallengeProgress[m_PersistentIndex];
      // With a goal of 10, a value of 12 is stored as 10.
      float current_progress = Mathf.Clamp(fValue, 0.0f, m_Goal);
      PersistentData.m_ChallengeProgress[m_PersistentIndex] = current_progress;

      vUpdateText();
      Debug.Log ("Mission Progress Updated: "+m_Text);
      
      // Completion fires only on the transition, for example from 8 to 10 with a goal of 10. The
      // lock then blocks further updates until it is lifted.
      if(previous_progress < m_Goal && current_progress >= m_Goal)
      {
         // complete - lock
         vLockProgress(true);
         StatManager.vAdjustStat(ref m_StatChallengeCompleted, EStat.ChallengeCompleted, 1.0f);
			Debug.Log ("Mission Completed: "+m_Text);

		  ChallengeManager.ActivateChallengeCompletePopup(this);
		}
   }

   public void vSetProgressIfBetter(float fValue)
   {
      // Equal or lower values change nothing.
      if(fValue > fGetProgress())
      {
         vSetProgress(fValue);         
      }
   }

   public void vAdjustProgress(float fValue)
   {
      if(PersistentData.m_ChallengeProgress == null || m_PersistentIndex < 0)
      {
         return;
      }
      
      // Adds the delta to the stored progress and passes the sum through the usual guards and
      // clamping.
      vSetProgress(PersistentData.m_ChallengeProgress[m_PersistentIndex] + fValue);
   }
   
   public void vSetComplete()
   {
      vSetProgress(m_Goal);
   }

   public void vLockProgress(bool bLock)
   {
      m_LockProgress = bLock;
   }

   public bool bLocked()
   {
      return(m_LockProgress);
   }

   public float fGetProgress()
   {
      if(PersistentData.m_ChallengeProgress == null || m_PersistentIndex < 0)
      {
         return(0.0f);
      }
      
      return(PersistentData.m_ChallengeProgress[m_PersistentIndex]);
   }

   public bool bComplete()
   {
      if(PersistentData.m_ChallengeProgress == null || m_PersistentIndex < 0)
      {
         return(false);
      }
      
      return(PersistentData.m_ChallengeProgress[m_PersistentIndex] >= m_Goal);
   }

   public bool bActive()
   {
      if(PersistentData.m_ChallengeProgress == null || m_PersistentIndex < 0)
      {
         return(false);
      }

      return(PersistentData.m_ChallengeActive[m_PersistentIndex]);
   }
   
   public void vActivate()
   {
      if(PersistentData.m_ChallengeProgress == null || m_PersistentIndex < 0)
      {
         return;
      }

      // Activation unlocks before zeroing, so the zero write passes the lock check and the text is
      // refreshed.
      PersistentData.m_ChallengeActive[m_PersistentIndex] = true;
      m_LockProgress = false;
      vSetProgress(0.0f);
   }

   public void vDeactivate()
   {
      if(PersistentData.m_ChallengeProgress == null || m_PersistentIndex < 0)
      {
         return;
      }
      
      PersistentData.m_ChallengeActive[m_PersistentIndex] = false;
      PersistentData.m_ChallengeProgress[m_PersistentIndex] = 0.0f;
      // Locking here means later progress calls are ignored until vActivate or vResetSession
      // unlocks the challenge.
      m_LockProgress = true;
   }

   public void vSetChallengerName(string p_challengerName)
   {
      m_challengerName = p_challengerName;
   }
	public string szGetChallengerName()
   {
      return m_challengerName;
   }
   public string szGetText()
   {
      if(!m_TextInitialized)
      {
         vUpdateText();
      }
      return(m_Text);
   }

   private void vUpdateText()
   {
      // Leaves the text unchanged until a slot and the localization system exist.
      if(PersistentData.m_ChallengeProgress == null || m_PersistentIndex < 0 || !Localization.instance)
      {
         return;
      }
      
      m_Text = Localization.instance.Get(m_Lookup);
      
      if(!m_TextInitialized)
      {
         // A result equal to the lookup key is treated as not yet localized. The flag stays false,
         // so szGetText tries again on its next call.
         if(m_Text == m_Lookup)
         {
            return;
         }
         else
         {
            m_TextInitialized = true;
         }
      }
      
      // The goal is truncated to an int for display, so 7.9 shows as 7.
      m_Text = m_Text.Replace("<G>", ((int)m_Goal).ToString());
      
      // Rounds up: a goal of 10 with progress of 7.5 leaves 3.
      int progress_remaining = Mathf.CeilToInt(m_Goal - PersistentData.m_ChallengeProgress[m_PersistentIndex]);
      if(progress_remaining > 0)
      {
         m_Text = m_Text.Replace("<P>", progress_remaining.ToString());
      }
      else
      {
         if(m_ProgressString == null)
         {
            // cache string
            m_ProgressString = Localization.instance.Get("MissionProgress");
         }
         
         // Once nothing remains, the localized MissionProgress fragment is removed from the text.
         if(m_ProgressString != null)
         {
            // strip off end of string if progress keyword present
            m_Text = m_Text.Replace(m_ProgressString, string.Empty);
         }
      }
   }
}
