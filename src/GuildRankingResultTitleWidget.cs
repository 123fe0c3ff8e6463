/*
 * Caches the Animator in Awake and plays "ShowStart" or "HideStart" from their start on layer 0.
 * The particle RawImage is only an exposed reference.
 */
using UnityEngine;

using Jalsato.Service.Common;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ギルドランキング結果タイトル。
	/// </summary>
	public class GuildRankingResultTitleWidget : Widget
	{
		public UIImage titleBg;
		public UIImage title;

		private Animator animator;
		
		void Awake() {
			animator = GetComponent<Animator>();
		}
	
		/// <summary>
		/// アニメーションタグ ShowStart
		/// </summary>
		public void OnEntryAnimation() {
			animator.Play("ShowStart",0,0);
		}

		/// <summary>
		/// アニメーションタグ HideStart 
		/// </summary>
		public void OnExitAnimation() {
			animator.Play("HideStart",0,0);
		}

		/// パーティクル
		public RawImage particleGuildRankingResult;
	}
}
