/*
 * Presents the login bonus panel's header and description for several kinds of bonus. Each InitFor
 * method turns on loginBonusContent and shows the matching title, and all but InitForSpecial
 * record currentBonusType. The animation methods restart Animator states from their first frame.
 * setTitleImage re-derives the visible title from currentBonusType on Awake and on each entry
 * animation. FadeOut is a coroutine that fades the content out and then deactivates it.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using System.Collections.Generic;
using static Jalsato.Service.Noraneco.GameData.LoginBonus;
using System;
using System.Collections;

namespace Jalsato.Service.Noraneco
{
	public class LoginBonusBaseWidget : Widget
	{
		public enum BonusType
		{
			Weekly,
			Begginer,
			Continucation
		}

		public RectTransform continuationTitle;
		public RectTransform weeklyTitle;
		public RectTransform begginerTitle;
		public RectTransform loginBonusTitle;

		public RectTransform loginBonusContent;

		public BonusType currentBonusType = BonusType.Weekly;

		private Animator animator;

		private const int SECRETARY_ASSET_ID = 6000001;

		public UIText titleValue;

		public UnityEngine.UI.RawImage titleEffect;

		public UIText description;

		public void Awake()
		{
			setTitleImage();

			animator = GetComponent<Animator>();
		}

		public void OnEntryAnimation()
		{
			setTitleImage();
			// Layer 0 with normalized time 0 restarts the state even if it is already playing.
			animator.Play("ShowStart", 0, 0f);
		}

		public void OnTransitionAnimation()
		{
			animator.Play("TransitionStart", 0, 0f);
		}

		public void OnExitAnimation()
		{
			animator.Play("HideStart", 0, 0f);
		}

		private void setTitleImage()
		{
			weeklyTitle.gameObject.SetActive(false);
			begginerTitle.gameObject.SetActive(false);
			continuationTitle.gameObject.SetActive(false);
			// All three titles are hidden first, so only the current type's title remains;
			// loginBonusTitle is not touched.
			switch (currentBonusType)
			{
				case BonusType.Weekly: weeklyTitle.gameObject.SetActive(true); break;
				case BonusType.Begginer: begginerTitle.gameObject.SetActive(true); break;
				case BonusType.Continucation: continuationTitle.gameObject.SetActive(true); break;
			}
		}

		public void Init(RenderTexture renderTexture, LoginBonusData loginBonusData)
		{
			// Content stays hidden until one of the InitFor methods turns it on.
			loginBonusContent.gameObject.SetActive(false);
			titleEffect.texture = renderTexture;
		}

		public void InitForBeginner(LoginBonusData loginBonusData, int count, Master.LoginBonus.Element finalBonus)
		{
			currentBonusType = BonusType.Begginer;
			loginBonusContent.gameObject.SetActive(true);
			weeklyTitle.gameObject.SetActive(false);
			begginerTitle.gameObject.SetActive(true);
			continuationTitle.gameObject.SetActive(false);

			description.gameObject.SetActive(true);

			// The localized format takes the login count as {0} and the final reward's name as
			// {1}.
			description.text = string.Format(
				MasterText.Localize("login_bonus_desc_0004"),
				count,
				UIUtility.GetNameLoginBonus(finalBonus)
			);
		}

		public void InitForWeek(LoginBonusData loginBonusData, int count, Master.LoginBonus.Element finalBonus)
		{
			currentBonusType = BonusType.Weekly;
			loginBonusContent.gameObject.SetActive(true);
			weeklyTitle.gameObject.SetActive(true);
			begginerTitle.gameObject.SetActive(false);
			continuationTitle.gameObject.SetActive(false);

			description.gameObject.SetActive(true);

			description.text = string.Format(
				MasterText.Localize("login_bonus_desc_0004"),
				count,
				UIUtility.GetNameLoginBonus(finalBonus)
			);

			// Unlike the beginner text, Environment.NewLine breaks are removed here, so the weekly
			// text runs on one line.
			description.text = description.text.Replace(System.Environment.NewLine, string.Empty);
		}

		public void InitForTotal(LoginBonusData loginBonusData)
		{
			currentBonusType = BonusType.Continucation;
			loginBonusContent.gameObject.SetActive(true);
			weeklyTitle.gameObject.SetActive(false);
			begginerTitle.gameObject.SetActive(false);
			continuationTitle.gameObject.SetActive(true);

			description.text = loginBonusData.description;
		}

		/// <summary>
		/// Leaves currentBonusType unchanged and hides all three titles.
		/// </summary>
		public void InitForSpecial(LoginBonusData loginBonusData)
		{
			loginBonusContent.gameObject.SetActive(true);
			weeklyTitle.gameObject.SetActive(false);
			begginerTitle.gameObject.SetActive(false);
			continuationTitle.gameObject.SetActive(false);

			description.text = loginBonusData.description;
		}

		public IEnumerator FadeOut(float time)
		{
			CanvasGroup canvasGroup = loginBonusContent.GetComponent<CanvasGroup>();
			// Alpha falls linearly from 1 as time runs down: with time 0.5 at 60 fps, it drops
			// about 0.033 per frame and ends after about 30 frames. A time of 0 or less skips the
			// loop and only deactivates the content.
			float start = time;
			while (time > 0)
			{
				canvasGroup.alpha = time/ start;
				time -= Time.deltaTime;
				yield return null;
			}
			loginBonusContent.gameObject.SetActive(false);
			yield return null;
		}
	}
}
