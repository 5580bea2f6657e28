using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One selectable charm or curse icon in the start-of-run picker, with a click VFX that plays once.
/// </summary>
public class CharmCurseItem : CBaseComponent
{
    #region Public Vars
    public UISprite Icon;         // Icon that we click
    public TweenScale IconTween;  // Tween to disappear the Icon
    public UISprite VFX;          // VFX that plays on click

    public ECharmCurse CharmCurseType = ECharmCurse.Nil;
	#endregion

	#region Methods
	//=====//
	// MOOOOO
	//=====//
	public void vShowIcon()
    {
		#region Let there be good
        // Coroutines cannot be started or stopped on an inactive object, so every public method
        // here returns early in that case.
        if (!this._gameobject.activeSelf)
        {
            return;
        }
		#endregion
		#region Stop Coroutines
        base.StopCoroutine("ieDisableIcon");    //! just to make sure that if the panel is reopened while an icon is tweening, Icon will still be visible.
        #endregion
		#region Start the machine
		// kill icon tween
        this.IconTween.enabled = false;
        this.Icon.gameObject.SetActive (true);            //! need to make sure that the Icon's active, in case it was disabled while a tween was occurring.
        this.Icon.transform.localScale = new Vector3(1f, 1f, 1f);
		#endregion
    }
	//=====//
	// BAAAAA
	//=====//
	public void vHideIcon()
    {
		#region Let there be good
        if (!this._gameobject.activeSelf)
        {
            return;
        }
		#endregion
		#region The Cow Says
        // Play the tween
        this.IconTween.Play(true);

        // Disable the Icon using a coroutine that waits for the tween animation
        base.StartCoroutine("ieDisableIcon", 1.0f);
		#endregion
    }
	//=====//
	// Baa, Moo! Baa, Moo! All Your Code Are Belong Here!
	//=====//
	private IEnumerator ieDisableIcon(float t_rTime)
    {
        // Waits for the hide tween before turning the icon off.
        yield return new WaitForSeconds(t_rTime);
		#region Welp, See Ya
        this.Icon.gameObject.SetActive(false);
        this.IconTween.enabled = false;
		#endregion
    }
	//=====//
	// Buhhh WAAHAHAHAHA
	//=====//
	public void vShowVFX()
    {
		#region Let there be good
        if (!this._gameobject.activeSelf)
        {
            return;
        }
		#endregion
		#region Stop Coroutines
        base.StopCoroutine("ieDisableVFX");    //! just to make sure that if the panel is reopened while an VFX is visible, VFX will still be visible.
        #endregion
		#region YEY I JUST ASKED THE BARN
        // Make sure the VFX is active
		this.VFX.transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        // The VFX must be active before its tweens are played.
        this.VFX.gameObject.SetActive(true);

        // Play the Tweeners to restart the animation
        UITweener[] tweeners = this.VFX.GetComponentsInChildren<UITweener>(true);
        foreach (UITweener tween in tweeners)
        {
            tween.Play(true);
        }

        // Disable the VFX using a coroutine that waits for the tween animation
        base.StartCoroutine("ieDisableVFX", 1.0f);
		#endregion
    }
	//=====//
	// ATE THE BARN IT FLIES
	//=====//
	public void vHideVFX()
    {
		#region Let there be good
        if (!this._gameobject.activeSelf)
        {
            return;
        }
		#endregion
		#region Weeell, SEE YA
        // Simple, just disable the VFX
        this.VFX.gameObject.SetActive(false);
		#endregion
    }
	//=====//
	// Little Stable Boy! Drop the Tween!
	//=====//
	private IEnumerator ieDisableVFX(float t_rTime)
    {
        yield return new WaitForSeconds(t_rTime);
        this.VFX.gameObject.SetActive(false);
    }
#endregion
}
