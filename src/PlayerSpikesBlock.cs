/*
 * Runs one action button that switches between a spikes action and a block action according to
 * speedMore5. The button is enabled only while the current action has charges left, and a
 * background fill shows cooldown progress. Init must run first so the charge counts start at their
 * maxima. Show and UpdateFill only read the wait timers; code that calls them keeps those timers
 * up to date.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PlayerSpikesBlock : MonoBehaviour
{
	/// <summary>
	/// Refills both charge counts to their maxima. Without this call both counts stay 0, and the
	/// button stays disabled in both modes.
	/// </summary>
	public void Init()
	{
		this.spikesCount = this.spikesMax;
		this.blocksCount = this.blocksMax;
	}

	public void Show()
	{
		this.button.SetActive(true);
		// In spikes mode the block count label is hidden, so the spikes count is never shown as a
		// number.
		if (this.speedMore5)
		{
			this.spriteBlock.SetActive(false);
			this.spriteSpikes.SetActive(true);
			this.button.GetComponent<UIButton>().tweenTarget = this.spriteSpikes;
			this.blockCount.gameObject.SetActive(false);
			if (this.spikesCount > 0)
			{
				this.button.GetComponent<UIButton>().isEnabled = true;
			}
			else
			{
				this.button.GetComponent<UIButton>().isEnabled = false;
			}
		}
		else
		{
			this.spriteBlock.SetActive(true);
			this.spriteSpikes.SetActive(false);
			this.button.GetComponent<UIButton>().tweenTarget = this.spriteBlock;
			this.blockCount.gameObject.SetActive(true);
			this.blockCount.text = this.blocksCount.ToString();
			if (this.blocksCount > 0)
			{
				this.button.GetComponent<UIButton>().isEnabled = true;
			}
			else
			{
				this.button.GetComponent<UIButton>().isEnabled = false;
			}
		}
	}

	/// <summary>
	/// Fill rises from 0 to 1 as the wait counts down. When no wait remains, fill is 0.
	/// </summary>
	public void UpdateFill()
	{
		float fill = 0f;
		if (this.speedMore5)
		{
			if (this.timeWaitSpikes > 0f)
			{
				fill = (this.spikesCooldown - this.timeWaitSpikes) / this.spikesCooldown;
			}
		}
		else if (this.timeWaitBlock > this.blockCooldown * 2f)
		{
			fill = (this.blockCooldown * 3f - this.timeWaitBlock) / this.blockCooldown;
		}
		else if (this.timeWaitBlock > this.blockCooldown)
		{
			fill = (this.blockCooldown * 2f - this.timeWaitBlock) / this.blockCooldown;
		}
		else if (this.timeWaitBlock > 0f)
		{
			fill = (this.blockCooldown - this.timeWaitBlock) / this.blockCooldown;
		}
		this.background.fillAmount = Mathf.Clamp01(fill);
	}

	public GameObject button;

	public GameObject spriteBlock;

	public GameObject spriteSpikes;

	public UISprite background;

	public UILabel blockCount;

	public ObscuredFloat spikesCooldown;

	public ObscuredFloat blockCooldown;

	public ObscuredFloat timeWaitSpikes;

	public ObscuredFloat timeWaitBlock;

	public ObscuredBool speedMore5;

	public ObscuredInt spikesMax = 0;

	public ObscuredInt blocksMax = 0;

	public ObscuredInt spikesCount = 0;

	public ObscuredInt blocksCount = 0;
}
