using UnityEngine;

[RequireComponent(typeof(TweenAlpha))]
public class AnimationEventAlphaTween : CBaseComponent
{
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	// Play alpha group tween.
	void PlayAlphaTween()
	{
		// Called by name from an animation event, which the required TweenAlpha makes possible.
		GetComponent<TweenAlpha>().Play(true);
	}
}
