namespace AnimationOrTween
{
	/// <summary>
	/// Reverse and Forward are -1 and 1, with Toggle at 0 between them.
	/// </summary>
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
	
	public enum EnableCondition
	{
		DoNothing = 0,
		/// <summary>
		/// Target game object will get activated.
		/// </summary>

		EnableThenPlay = 1,
	}
	
	public enum DisableCondition
	{
		/// <summary>
		/// The -1 and 1 values match Direction's Reverse and Forward values.
		/// </summary>
		DisableAfterReverse = -1,
		/// <summary>
		/// No change in the state of the object once the animation finishes.
		/// </summary>
			
		DoNotDisable = 0,
		/// <summary>
		/// Target game object will become disabled at the end of the animation.
		/// </summary>

		DisableAfterForward = 1,
	}

	/// <summary>
	/// Values count from 0 in declaration order, so OnClick is the default trigger.
	/// </summary>
	public enum Trigger
	{
		OnClick,			// When the mouse clicks on a collider
		OnHover,			// When the mouse hovers over a collider or moves away
		OnPress,			// When the mouse presses down on a collider or releases
		OnHoverTrue,		// When the mouse hovers over a collider
		OnHoverFalse,		// When the mouse moves away
		OnPressTrue,		// When the mouse presses down on a collider
		OnPressFalse,		// When the mouse releases the key
		OnActivate,			// When the collider gets activated
		OnActivateTrue,		// When the collider becomes active
		OnActivateFalse,	// When the collider becomes inactive
		OnDoubleClick,		// When a double-click event occurs
		OnSelect,			// When the collider gets selected
		OnSelectTrue,		// When the collider becomes selected
		OnSelectFalse,		// When the collider becomes deselected
	}	
}
