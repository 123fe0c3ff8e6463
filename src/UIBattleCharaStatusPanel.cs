/*
 * Shows a character's active buffs and debuffs one at a time in a single text label during battle,
 * cycling through them with fades. Callers push the current buff ids through UpdateBuff, and only
 * a real change of the set copies them into buffIdList and restarts the cycle through Kick.
 * Unity's per-frame Update then runs a state machine that goes FadeIn, Show, FadeOut, NextPage and
 * back to FadeIn, with time as the shared timer each step resets when it moves on. Init must run
 * first, because it fetches the CanvasGroup and UIText that every later step uses.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class UIBattleCharaStatusPanel : MonoBehaviour
	{
		private enum State
		{
			None,
			FadeIn,
			Show,
			FadeOut,
			NextPage
		}

		private const float SHOW_INTERVAL = 1f;

		private const float FADE_INTERVAL = 0.5f;

		public GameObject currentCharaBuffIcon;

		private GameObject iconDebuff;

		private GameObject iconBuff;

		private UIText buffText;

		private UIBattleCharaStatusPanel.State state;

		/// <summary>
		/// Buff ids in the order they came out of the last set. It stays null until the first
		/// UpdateBuff.
		/// </summary>
		private List<int> buffIdList;

		/// <summary>
		/// Buff count captured by Kick. With one buff or none, no paging happens.
		/// </summary>
		private int num;

		/// <summary>
		/// Keeps growing between Kicks; SetupPage wraps it with a modulo.
		/// </summary>
		private int page;

		private int maxPage;

		private float time;

		private CanvasGroup canvasGroup;

		public void Init()
		{
			this.num = 0;
			this.page = 0;
			this.maxPage = 0;
			this.time = 0f;
			// Reuses an existing CanvasGroup or adds one, so one alpha value can hide the whole
			// panel.
			this.canvasGroup = base.gameObject.GetComponent<CanvasGroup>();
			if (this.canvasGroup == null)
			{
				this.canvasGroup = base.gameObject.AddComponent<CanvasGroup>();
			}
			if (this.currentCharaBuffIcon != null)
			{
				this.iconDebuff = this.currentCharaBuffIcon.transform.FindChild("iconDebuff").gameObject;
				this.iconBuff = this.currentCharaBuffIcon.transform.FindChild("iconBuff").gameObject;
			}
			this.canvasGroup.alpha = 0f;
			this.state = UIBattleCharaStatusPanel.State.None;
			this.buffText = base.GetComponent<UIText>();
			Color color = this.buffText.color;
			color.a = 0f;
			this.buffText.color = color;
		}

		/// <summary>
		/// Restarts the display from the first buff after the list changes. With buffs, the panel
		/// is shown, the first buff's text is set at once and the timer is reset. A cycle already
		/// running keeps its current state instead of starting the fade again. With no buffs, the
		/// panel is hidden and the cycle stops.
		/// </summary>
		private void Kick()
		{
			this.num = this.buffIdList.Count;
			if (this.num > 0)
			{
				this.maxPage = this.num;
				this.page = 0;
				this.SetupPage(this.page);
				this.time = 0f;
				this.state = ((this.state == UIBattleCharaStatusPanel.State.None) ? UIBattleCharaStatusPanel.State.FadeIn : this.state);
				this.canvasGroup.alpha = 1f;
			}
			else
			{
				this.canvasGroup.alpha = 0f;
				this.state = UIBattleCharaStatusPanel.State.None;
			}
		}

		public void UpdateBuff(HashSet<int> buffHash)
		{
			if (this.buffIdList == null)
			{
				this.buffIdList = new List<int>();
			}
			// Only a different set restarts the display, so sending the same ids again does not
			// reset the cycle.
			if (this.CheckChange(buffHash))
			{
				this.buffIdList.Clear();
				if (buffHash != null)
				{
					foreach (int current in buffHash)
					{
						this.buffIdList.Add(current);
					}
				}
				this.Kick();
			}
		}

		public void ClearBuffAll()
		{
			if (this.buffIdList != null)
			{
				this.buffIdList.Clear();
				this.Kick();
			}
		}

		/// <summary>
		/// Reports whether buffHash holds a different set of ids from buffIdList, with null and
		/// empty counting as equal. buffIdList is filled only from a set, so it has no duplicates.
		/// Equal counts plus every id being found therefore means the same set. For example, list
		/// {3, 5} against {5, 7} has equal counts, but 7 is missing, so the result is true.
		/// </summary>
		private bool CheckChange(HashSet<int> buffHash)
		{
			bool result;
			if (this.buffIdList == null)
			{
				result = true;
			}
			else
			{
				if ((buffHash == null || buffHash.Count <= 0) && this.buffIdList.Count <= 0)
				{
					result = false;
				}
				else
				{
					if (buffHash == null || this.buffIdList.Count != buffHash.Count)
					{
						result = true;
					}
					else
					{
						foreach (int current in buffHash)
						{
							if (!this.buffIdList.Contains(current))
							{
								return true;
							}
						}
						result = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Adds time/0.5 to the text alpha each frame while time grows by the frame delta. After
		/// half a second it sets alpha to exactly 1 and moves to Show.
		/// </summary>
		private void UpdateFadeIn()
		{
			if (this.time >= 0.5f)
			{
				Color color = this.buffText.color;
				color.a = 1f;
				this.buffText.color = color;
				this.time = 0f;
				this.state = UIBattleCharaStatusPanel.State.Show;
			}
			else
			{
				Color color2 = this.buffText.color;
				color2.a += this.time / 0.5f;
				this.buffText.color = color2;
				this.time += Time.deltaTime;
			}
		}

		private void UpdateShow()
		{
			// With a single buff there is nothing to page to, so the timer is held at zero and the
			// text stays shown until the list changes.
			if (this.num <= 1)
			{
				this.time = 0f;
			}
			else
			{
				if (this.time >= 1f)
				{
					this.time = 0f;
					this.state = UIBattleCharaStatusPanel.State.FadeOut;
				}
				else
				{
					this.time += Time.deltaTime;
				}
			}
		}

		/// <summary>
		/// Subtracts time/0.5 from the alpha each frame. After half a second it forces alpha to 0
		/// and hands over to NextPage.
		/// </summary>
		private void UpdateFadeOut()
		{
			if (this.time >= 0.5f)
			{
				this.time = 0f;
				Color color = this.buffText.color;
				color.a = 0f;
				this.buffText.color = color;
				this.state = UIBattleCharaStatusPanel.State.NextPage;
			}
			else
			{
				Color color2 = this.buffText.color;
				color2.a -= this.time / 0.5f;
				this.buffText.color = color2;
				this.time += Time.deltaTime;
			}
		}

		/// <summary>
		/// Lasts one frame: it advances the page, loads its text and starts the next fade-in.
		/// </summary>
		private void UpdateNextPage()
		{
			this.page++;
			this.SetupPage(this.page);
			this.time = 0f;
			this.state = UIBattleCharaStatusPanel.State.FadeIn;
		}

		/// <summary>
		/// Sets the label, its colour and the buff or debuff icon for one page. Kick sets maxPage
		/// to the list count, so with 3 buffs page 3 wraps to 0 and page 4 to 1. An id with no Buff
		/// entry leaves the previous text in place.
		/// </summary>
		private void SetupPage(int page)
		{
			page %= this.maxPage;
			if (page >= this.buffIdList.Count)
			{
				page = 0;
			}
			int key = this.buffIdList[page];
			Buff.Element element = Buff.Get(key);
			if (element != null)
			{
				this.buffText.text = MasterText.Localize(element.battleUIText);
				this.buffText.color = MapEngine.SharedInstance().GetBuffUITextColor(element.battleUITextColor);
				// Type 1 shows the buff icon, and every other type shows the debuff icon.
				bool isBuff = element.type == 1;
				if (this.iconBuff != null)
				{
					this.iconBuff.SetActive(isBuff);
				}
				if (this.iconDebuff != null)
				{
					this.iconDebuff.SetActive(!isBuff);
				}
			}
		}

		private void Update()
		{
			switch (this.state)
			{
			case UIBattleCharaStatusPanel.State.None:
				break;
			case UIBattleCharaStatusPanel.State.FadeIn:
				this.UpdateFadeIn();
				break;
			case UIBattleCharaStatusPanel.State.Show:
				this.UpdateShow();
				break;
			case UIBattleCharaStatusPanel.State.FadeOut:
				this.UpdateFadeOut();
				break;
			case UIBattleCharaStatusPanel.State.NextPage:
				this.UpdateNextPage();
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// Empties the list and hides the panel at once, stopping any cycle. The next UpdateBuff
		/// with buffs then counts as a change.
		/// </summary>
		public void Dead()
		{
			if (this.buffIdList != null)
			{
				this.buffIdList.Clear();
			}
			this.num = 0;
			this.page = 0;
			this.maxPage = 0;
			this.time = 0f;
			this.canvasGroup.alpha = 0f;
			this.state = UIBattleCharaStatusPanel.State.None;
		}

		public void Alive()
		{
			if (this.buffIdList != null)
			{
				this.buffIdList.Clear();
			}
			this.num = 0;
			this.page = 0;
			this.maxPage = 0;
			this.time = 0f;
			this.canvasGroup.alpha = 0f;
			this.state = UIBattleCharaStatusPanel.State.None;
		}

		private void OnDestroy()
		{
		}
	}
}
