/*
 * Animation-event target that plays the first TweenAlpha on this object or its children forward,
 * doing nothing when none exists.
 */
using UnityEngine;

public class GestureGuide : CBaseComponent
{
    public GestureGuide()
        : base()
    {
    
    }

    // Use this for initialization
    void Start()
    {
    }

    void AnimationEvent_PlayTouchVFXAlphaTween()
    {
        TweenAlpha theTweenAlpha = GetComponentInChildren<TweenAlpha>();
        if (theTweenAlpha)
        {
            theTweenAlpha.Play(true);
        }
    }
}
