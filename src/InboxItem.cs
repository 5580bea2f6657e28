/*
 * Shows one received gift in the gifting inbox and grants it when accepted. SetDetails must run
 * first, since AcceptGift reads the stored gift type and id. After granting, AcceptGift asks
 * Facebook to delete the gift.
 */
using Facebook.MiniJSON;
using System;
using UnityEngine;

public class InboxItem : CBaseComponent
{
	public UISprite m_icon;
	public UILabel m_newLabel;
	public UILabel m_messageLabel;
	public UILabel m_senderLabel;
	public UISlicedSprite m_backgroundUnselected;
	public GiftingInbox m_giftingInbox;

	private string m_giftId;
	private GiftType m_giftType;
	private string m_giftSender;

	public string GiftId
	{
		get
		{
			return this.m_giftId;
		}
	}

	public void SetDetails(string p_giftId, GiftType p_giftType, string p_giftSender, bool p_isNew)
	{
		this.m_giftId = p_giftId;
		this.m_giftType = p_giftType;
		this.m_giftSender = p_giftSender;

		// The sprite name and message come from the gift type's enum name, so each type needs a
		// matching Icon_GiftingInbox_ sprite.
		m_icon.spriteName = "Icon_GiftingInbox_" + m_giftType;
		m_messageLabel.text = "You've received " + m_giftType + "!";
		m_senderLabel.text = m_giftSender;
		m_newLabel.gameObject.SetActive(p_isNew);
	}

	//=====//
	// Private Methods
	//=====//
	private void AcceptGift()
	{
		if (this.m_giftingInbox)
		{
			this.m_giftingInbox.ShowLoadingOverlay(true);
			FacebookManager.CoroutineCheckConnectionWhileFetching(this.m_giftingInbox.m_loadingOverlay);
			FacebookManager.SetCheckConnectionStatus(false);
		}

		switch (this.m_giftType)
		{
			// A Life gift grants one PowerUpDoubler item and counts it as a purchased charm or
			// curse depending on bIsCharm.
			case (GiftType.Life):
				ECharmCurse eCharmCurse = ECharmCurse.PowerUpDoubler;
				CharmCurseManager.vIncrementItem(eCharmCurse);
				Stat stat = null;
				if (CharmCurseManager.bIsCharm(eCharmCurse))
				{
					StatManager.vAdjustStat(ref stat, EStat.PurchasedCharm, 1);
				}
				else
				{
					StatManager.vAdjustStat(ref stat, EStat.PurchasedCurse, 1);
				}
				break;
			case (GiftType.LeFranc):
				int numCoins = 100;
				int nRoll = UnityEngine.Random.Range(0, 6);
				// Integer Random.Range excludes its maximum, so roll 0 (1 in 6) gives 500 coins,
				// rolls 1 and 2 give 300, and rolls 3 to 5 give 100.
				if (nRoll == 0)
					numCoins *= 5;
				else if (nRoll == 1 || nRoll == 2)
					numCoins *= UnityEngine.Random.Range(3, 4);
				else
					numCoins *= UnityEngine.Random.Range(1, 2);
				PersistentData.vAdjustCoins(numCoins);
				break;
			case (GiftType.PowerUp):
				// Picks one of the EPowerUp values 0 to 3.
				EPowerUp powerUp = (EPowerUp)UnityEngine.Random.Range(0, 4);
				PowerUpManager.vAddPowerUp(powerUp);
				break;
			default:
				break;
		}

		// Delete the gift in the Facebook Inbox
		FacebookManager.DeleteGift(m_giftId);
	}
}
