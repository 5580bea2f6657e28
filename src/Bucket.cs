/*
 * A component that holds a float level which refills over time and drops when dumped. Every limit
 * and rate is blended between an easy and a hard setting by the session difficulty. Update adds
 * fill rate times elapsed time, measured by frame delta or by the change in total game-world time,
 * then clamps the result. vDump subtracts a decrement and remembers the earlier level so that
 * vUnDump can restore it. poPickBucket chooses one bucket from an array at random, weighted by
 * each bucket's current level.
 */
using System;
using UnityEngine;

// Generic bucket structure

public class Bucket : CBaseComponent
{
   /// <summary>
   /// Each Easy/Hard pair is blended with Mathf.Lerp by difficulty, which clamps to 0..1. For
   /// example, fill rates 0.2 and 0.4 at difficulty 0.5 give 0.3.
   /// </summary>
   public float m_MinValueEasy = 0.0f;
   public float m_MinValueHard = 0.0f;
   public float m_MaxValueEasy = 1.0f;
   public float m_MaxValueHard = 1.0f;
   /// <summary>
   /// vReset copies this without clamping; the next Update or vDump brings it into the min/max
   /// range.
   /// </summary>
   public float m_StartValue = 1.0f;
   public float m_FillRateEasy = 0.2f;
   public float m_FillRateHard = 0.2f;
   public float m_DecrementEasy = 0.5f;
   public float m_DecrementHard = 0.5f;
   private float m_Value = 0.0f;
   /// <summary>
   /// Remembers only one level, so a second vDump overwrites the value that vUnDump would restore.
   /// </summary>
   private float m_ValueBeforeDump = 0.0f;
   public bool m_UseTotalGameWorldTime = true;
   private float m_LastGameWorldTime = 0.0f;
   private bool m_HasLastGameWorldTime = false;
   public bool m_ResetOnEnable = true;
   private bool m_Initialized = false;
   
   public float fGetValue()
   {
      return m_Value;
   }
   // UNITY
   void Awake()
   {
      vInit();
   }
   
   // BUCKET
   public virtual void vInit()
   {
      vReset();
      m_Initialized = true;
   }

   public bool bInitialized()
   {
      return m_Initialized;
   }

   // UNITY
   public virtual void OnEnable()
   {
      // Awake already reset the bucket, so on the first enable this resets it a second time.
      if(m_ResetOnEnable)
      {
         vReset();
      }
   }

   // BUCKET
   private void vReset()
   {
      m_Value = m_StartValue;
      m_ValueBeforeDump = m_StartValue;
      m_LastGameWorldTime = 0.0f;
      m_HasLastGameWorldTime = false;
   }

   // UNITY
   public void Update()
   {
      // bail out of gameworld timer if the game is not ready
      if(!SessionData.bGameReady())
      {
         // While the game is not ready, the level freezes and no time is counted.
         return;
      }

      float difficulty = SessionData.fGetDifficulty();
      float min_value = Mathf.Lerp(m_MinValueEasy, m_MinValueHard, difficulty);
      float max_value = Mathf.Lerp(m_MaxValueEasy, m_MaxValueHard, difficulty);
      float fill_rate = Mathf.Lerp(m_FillRateEasy, m_FillRateHard, difficulty);

      float interval = Time.deltaTime;

      if(m_UseTotalGameWorldTime)
      {
         float worldTime = SessionData.fGetTotalGameWorldTime();
         if(!m_HasLastGameWorldTime)
         {
            // The first sample only records the time, so the first interval is zero and earlier
            // world time is not added all at once.
            m_LastGameWorldTime = worldTime;
            m_HasLastGameWorldTime = true;
         }
         interval = worldTime - m_LastGameWorldTime;
         m_LastGameWorldTime = worldTime;
      }

      // With a level of 0.5, a fill rate of 0.2 and a 0.5 s interval, the level becomes 0.6,
      // capped at max_value.
      m_Value = Mathf.Clamp(m_Value + fill_rate * interval, min_value, max_value);
   }

   // BUCKET
   public void vDump()
   {
      float difficulty = SessionData.fGetDifficulty();
      float min_value = Mathf.Lerp(m_MinValueEasy, m_MinValueHard, difficulty);
      float max_value = Mathf.Lerp(m_MaxValueEasy, m_MaxValueHard, difficulty);
      float decrement = Mathf.Lerp(m_DecrementEasy, m_DecrementHard, difficulty);

      m_ValueBeforeDump = m_Value;
      // With a level of 0.6, a decrement of 0.5 and a minimum of 0, the level falls to 0.1.
      m_Value = Mathf.Clamp(m_Value - decrement, min_value, max_value);
   }

   // BUCKET
   public void vUnDump()
   {
      float difficulty = SessionData.fGetDifficulty();
      float min_value = Mathf.Lerp(m_MinValueEasy, m_MinValueHard, difficulty);
      float max_value = Mathf.Lerp(m_MaxValueEasy, m_MaxValueHard, difficulty);
      
      // Restores the remembered level, clamped to the limits for the current difficulty.
      m_Value = Mathf.Clamp(m_ValueBeforeDump, min_value, max_value);
   }

   /// <summary>
   /// apoTempBucket is a scratch array owned by the caller. It must be at least as long as
   /// apoBucket, and its first entries are overwritten.
   /// </summary>
   public static Bucket poPickBucket(Bucket[] apoBucket, Bucket[] apoTempBucket, bool bAllowDisabledBuckets)
   {
      float total = 0.0f;
      int bucket_count = apoBucket.Length;
      int temp_count = 0;

      if(apoTempBucket == null || apoTempBucket.Length < bucket_count)
      {
         ELREBEXDebug.vLogError("Bucket::poPickBucket: apoTempBucket too small");
         return(null);
      }
      for(int i = 0; i < bucket_count; ++i)
      {
         Bucket bucket = apoBucket[i];
         
         if(!bAllowDisabledBuckets && !bucket.enabled)
         {
            // skip disabled buckets unless allowed
            continue;
         }
         float value = bucket.fGetValue();
         // Buckets at zero or below carry no weight and can never be picked.
         if(value <= 0.0f)
         {
            // discard empty buckets
            continue;
         }
         apoTempBucket[temp_count++] = bucket;
         total += value;
      }

      if(temp_count <= 0)
      {
         // no non-empty buckets - exit
         return(null);
      }

      // Levels 1 and 3 give a total of 4. With r = 2.5, the first bucket fails (1 < 2.5), r drops
      // to 1.5, and the second bucket (3 ≥ 1.5) is chosen.
      float r = UnityEngine.Random.value * total;
      Bucket chosen_bucket = null;
      
      for(int i = 0; i < temp_count; ++i)
      {
         Bucket bucket = apoTempBucket[i];
         float value = bucket.fGetValue();
         if(value >= r)
         {
            chosen_bucket = bucket;
            break;
         }
         r -= value;
      }

      // Covers the case where no bucket's level reaches the remaining r.
      if(!chosen_bucket)
      {
         ELREBEXDebug.vLogWarning("Bucket::poPickBucket: failed");
         return(null);
      }

      return(chosen_bucket);
   }
}
