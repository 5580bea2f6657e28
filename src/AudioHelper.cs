/*
 * Plays sounds from banks of clips through one AudioSource per voice and decides whether each
 * request may play. AudioClipContainer holds a bank with a priority, a play chance and repeat
 * rules, and picks a clip from it. AudioSourceContainer gates a request by chance and by the
 * priority of whatever its source is playing. It then plays the clip and records the container,
 * its priority and the chosen clip. The stored priority drops back to 0 once the source stops, so
 * an idle voice accepts any request with a positive priority.
 */
using UnityEngine;

public class AudioHelper : CBaseComponent
{
    [System.Serializable]
    public class AudioClipContainer
    {
        public AudioClip[] m_audioClips;
        public int m_priority;
        public int percentChanceToPlay = 100;
        public bool doNotRepeatLastClip;
        public bool enableRetrigger = false;
        public bool samePriorityInterrupt = false;

        /// <summary>
        /// Written by AudioSourceContainer after each play, so getAudioClip can avoid picking the
        /// same clip again.
        /// </summary>
        AudioClip   lastPlayedClip;

        public AudioClip getLastPlayedClip()
        {
            return lastPlayedClip;
        }


        public void setLastPlayedClip(AudioClip playedClip)
        {
            lastPlayedClip = playedClip;
        }

        /// <summary>
        /// Guards the reroll loop in getAudioClip, which would otherwise never end for a bank whose
        /// entries all equal the last clip.
        /// </summary>
        bool hasClipOtherThanLast()
        {
            for (int i = 0; i < m_audioClips.Length; i++)
            {
                if (m_audioClips[i] != lastPlayedClip)
                {
                    return true;
                }
            }
            return false;
        }

        public AudioClip getAudioClip()
        {
            AudioClip clipToPlay = null;

            int audioClipCount = m_audioClips.Length;

            if (audioClipCount > 0)
            {
                if (audioClipCount > 1)//randomly pick one from the clip bank
                {
                    // Random.Range with int bounds excludes the upper bound, so the index runs
                    // from 0 to audioClipCount - 1.
                    clipToPlay = m_audioClips[Random.Range(0, audioClipCount)];

                    // With every entry being the same clip as the last one played, the repeat is
                    // allowed.
                    if (doNotRepeatLastClip == true && hasClipOtherThanLast())//ensure we aren't playing the same clip twice in a row
                    {
                        while (clipToPlay == getLastPlayedClip())
                        {
                            clipToPlay = m_audioClips[Random.Range(0, audioClipCount)];
                        }
                    }
                }
                else if (audioClipCount == 1)//no randomization required since there is only one clip to choose from
                {
                    clipToPlay = m_audioClips[0];
                }
            }
            return clipToPlay;
        }
    }

    [System.Serializable]
    public class AudioSourceContainer
    {

        public AudioSource m_AudioSource;

        int m_currentVoicePriority;

        AudioClipContainer m_currentlyPlayingContainer;


        public void vPlaySoundFromContainer(AudioClipContainer soundObject)
        {
            if (soundObject != null)
            {
                // A chance of 100 skips the roll. Otherwise Random.Range(0,100) yields 0 to 99, so
                // a chance of 30 plays on 30 of the 100 values. A request then plays if its
                // priority beats the current one, or ties with it while enableRetrigger is set, or
                // if samePriorityInterrupt is set and this container was the last one played.
                if (soundObject.percentChanceToPlay == 100 || Random.Range(0,100) < soundObject.percentChanceToPlay)
                {
                    if (soundObject.m_priority > getCurrentVoicePriority() || (soundObject.enableRetrigger == true && soundObject.m_priority == getCurrentVoicePriority()) || (soundObject.samePriorityInterrupt == true && m_currentlyPlayingContainer == soundObject))
                    {
                        AudioClip clipToPlay = soundObject.getAudioClip();

                        if (clipToPlay != null)
                        {
                            if (soundObject != null)
                            {
                                vPlayNewSound(clipToPlay, soundObject);
                            }
                        }
                    }
                }
            }
        }

        public void vPlay2DSoundFromContainer(AudioClipContainer soundObject, float panValue)
        {
            if (soundObject != null)
            {
                if (soundObject.percentChanceToPlay == 100 || Random.Range(0,100) < soundObject.percentChanceToPlay)
                {
                    if (soundObject.m_priority > getCurrentVoicePriority() || (soundObject.enableRetrigger == true && soundObject.m_priority == getCurrentVoicePriority()) || (soundObject.samePriorityInterrupt == true && m_currentlyPlayingContainer == soundObject))
                    {
                        AudioClip clipToPlay = soundObject.getAudioClip();

                        if (clipToPlay != null)
                        {

                            if (soundObject != null)
                            {
                                // The pan stays on the source afterwards, so later plays through
                                // vPlaySoundFromContainer keep it.
                                m_AudioSource.pan = panValue;

                                vPlayNewSound(clipToPlay, soundObject);
                            }
                        }
                    }
                }
            }
        }

        public void vPlayRandomOneShot(AudioClipContainer soundObject)
        {

            if (soundObject != null)
            {
                // PlayOneShot layers over the current clip and skips the chance roll, the priority
                // check and the last-clip bookkeeping.
                m_AudioSource.PlayOneShot(soundObject.getAudioClip());


            }

        }

        void vPlayNewSound(AudioClip clipToPlay, AudioClipContainer clipContainer)
        {

            m_AudioSource.clip = clipToPlay;
            m_AudioSource.Play();

            m_currentlyPlayingContainer = clipContainer;
            m_currentVoicePriority = clipContainer.m_priority;

            //store last played clip
            clipContainer.setLastPlayedClip(clipToPlay);
        }

        /// <summary>
        /// Resets lazily: the priority is only cleared when it is read while the source is silent.
        /// </summary>
        public int getCurrentVoicePriority()
        {
            if ((m_AudioSource.isPlaying == false) && (m_currentVoicePriority != 0))
            {
                m_currentVoicePriority = 0;
            }

            return m_currentVoicePriority;
        }

        AudioClipContainer getCurrentlyPlayingContainer()
        {
            if (m_AudioSource.isPlaying == false)
            {
                m_currentlyPlayingContainer = null;
            }

            return m_currentlyPlayingContainer;
        }


    }

}
