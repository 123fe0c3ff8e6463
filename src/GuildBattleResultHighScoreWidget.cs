/*
 * Plays a guild battle high-score result animation. Initialize stores the server result's scores
 * as from/to pairs, starts the Animator's ShowStart state and sets the quest title. The four score
 * Play methods each count one label with a linear 0.4-second LeanTween value tween.
 * PlayAddGuildScoreValue adds the score difference onto the guild score and then invokes the
 * stored end callback. The Next button fades in through its CanvasGroup and stops being
 * interactable once pressed.
 */
namespace Jalsato.Service.Noraneco
{
	using UnityEngine;
	using UnityEngine.UI;
	using System;
	using Jalsato.Service.Common;
	using Jalsato.Service.Noraneco.Master;
	using Jalsato.Service.Noraneco.GameData;

	public class GuildBattleResultHighScoreWidget : Widget
	{
		public UIImage bg;
		public UIText guildScoreValue;
		public UIText guildScoreTItle;
		public RectTransform guildScore;
		public UIText scoreDifference;
		public UIText lastHighScoreValue;
		public UIText lastHighScoreTitle;
		public RectTransform lastHighScore;
		public UIText currentScoreValue;
		public UIText currentScoreTitle;
		public RectTransform currentScore;
		public UIImage highScoretext;
		public UIText questTitle;
		public RectTransform questInfo;
		public UIText titleEnglish;
		public UIText tItleJapanese;
		public RectTransform title;
		public CommonButtonWidget next;

		private Animator animator;

		/// <summary>
		/// Start and end values for the count-up tweens; the defaults apply only until Initialize
		/// overwrites them, and fromCurrentScoreValue and fromScoreDifference always stay at 0.
		/// </summary>
		private int fromCurrentScoreValue = 0;
		private int fromLastHighScoreValue = 0;
		private int fromScoreDifference = 0;
		private int fromGuildScoreValue = 0;

		private int toCurrentScoreValue = 8999999;
		private int toLastHighScoreValue = 8899999;
		private int toScoreDifference = 100000;
		private int toGuildScoreValue = 89999999;

		System.Action onAnimationEnd;

		/// <summary>
		/// OnEntryAnimation and OnExitAnimation rely on this cached Animator.
		/// </summary>
		private void Awake() {
			this.animator = this.GetComponent<Animator>();
		}

		public void OnEntryAnimation()
		{
			Init();
			this.animator.Play("ShowStart",0,0);
		}

		public void OnExitAnimation()
		{
			this.animator.Play("HideStart",0,0);
		}

		void Init()
		{
			// The counting labels start at their from values, while the last high score and guild
			// score show their final values straight away; the Next button starts fully
			// transparent.
			currentScoreValue.text = fromCurrentScoreValue.ToString("N0");
			lastHighScoreValue.text = toLastHighScoreValue.ToString("N0");
			scoreDifference.text = "+" + fromScoreDifference.ToString("N0");
			guildScoreValue.text = toGuildScoreValue.ToString("N0");
			next.GetComponent<CanvasGroup>().alpha = 0;
		}

		public void PlayCurrentScoreValue()
		{
			LeanTween.value(this.gameObject,fromCurrentScoreValue,toCurrentScoreValue,0.4f).setEase(LeanTweenType.linear)
				.setOnUpdate( (float val,object obj)=>
				{
					// N0 rounds the float tween value and adds group separators, so 1234.6 shows
					// as 1,235 under an English culture.
					currentScoreValue.text = val.ToString("N0");
				}
				);
		}

		public void PlayLastHighScoreValue()
		{
			LeanTween.value(this.gameObject,fromLastHighScoreValue,toLastHighScoreValue,0.4f).setEase(LeanTweenType.linear)
				.setOnUpdate( (float val,object obj)=>
				{
					lastHighScoreValue.text = val.ToString("N0");
				}
				);
		}

		public void PlayScoreDifference()
		{
			LeanTween.value(this.gameObject,fromScoreDifference,toScoreDifference,0.4f).setEase(LeanTweenType.linear)
				.setOnUpdate( (float val,object obj)=>
				{
					scoreDifference.text = "+" +val.ToString("N0");
				}
				);
		}

		public void PlayGuildScoreValue()
		{
			LeanTween.value(this.gameObject,fromGuildScoreValue,toGuildScoreValue,0.4f).setEase(LeanTweenType.linear)
				.setOnUpdate( (float val,object obj)=>
				{
					guildScoreValue.text = val.ToString("N0");
				}
				);
		}

		public void PlayAddGuildScoreValue()
		{
			// Counts the guild score up by the score difference and then invokes onAnimationEnd:
			// guild 5,000 with scores of 1,200 before and 1,500 now runs from 5,000 to 5,300.
			LeanTween.value(this.gameObject,toGuildScoreValue,(toGuildScoreValue+toScoreDifference),0.4f).setEase(LeanTweenType.linear)
				.setOnUpdate( (float val,object obj)=>
				{
					guildScoreValue.text = val.ToString("N0");
				}
				).setOnComplete(onAnimationEnd);
		}

		public void ShowNextButton()
		{
			// Fades the Next button in over 0.4 seconds after a 0.2-second delay.
			LeanTween.value(this.gameObject,0,1,0.4f).setDelay(0.2f).setEase(LeanTweenType.easeInOutQuart)
				.setOnUpdate( (float val,object obj)=>
				{
					this.next.GetComponent<CanvasGroup>().alpha = val;
				}
				);
		}

		public void HideNextButton()
		{
			LeanTween.value(this.gameObject,1,0,0.2f).setEase(LeanTweenType.easeInOutQuart)
				.setOnUpdate( (float val,object obj)=>
				{
					this.next.GetComponent<CanvasGroup>().alpha = val;
				}
				);
		}

		public void Initialize(BattleScene.ServerResult resultData,System.Action onAnimationEnd)
		{
			this.onAnimationEnd = onAnimationEnd;

			var result = resultData.result;

			toCurrentScoreValue = result.totalScore;

			// From and to are equal, so PlayLastHighScoreValue keeps showing the old high score
			// instead of counting.
			fromLastHighScoreValue = toLastHighScoreValue = result.scoreBefore;

			toScoreDifference =  result.totalScore - result.scoreBefore;

			// Both ends are the guild score before the battle, so PlayGuildScoreValue holds it
			// steady and only PlayAddGuildScoreValue changes it.
			fromGuildScoreValue = result.guildScoreBefore;

			toGuildScoreValue = result.guildScoreBefore;

			// Runs after the scores are stored because Init writes the labels from them.
			OnEntryAnimation();

			questTitle.text = UIGuildUtility.GetGuildBattleDifficultyText(resultData.result.questLevel);
		}

		public void ShowNextButton(Action onUpAction)
		{
			next.button.onUpAction = () =>
			{
				if(onUpAction != null)
				{
					onUpAction.Invoke();
				}
				// After the first press the button stops being interactable, so the action runs
				// once for each call of this method.
				next.button.interactable = false;
			};

			ShowNextButton();
		}
	}
}
