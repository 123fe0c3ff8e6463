/*
 * Shows a character's upgrade frame and plays its two level-up particle systems. OnEntryAnimation
 * starts them through Invoke by method name, so renaming OnLevelUpStart breaks that call without a
 * compile error.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CharaUpgradeCharaFrameWidget : Widget
	{
		public UIImage charaBg;
		public UIImage illustration;
		public UIButton charaDetail;
		public ParticleSystem levelUpParticle;
		public ParticleSystem levelUpSubEmitter;

		public void OnEntryAnimation()
		{
			Invoke("OnLevelUpStart", 0f);
		}

		public void OnLevelUpStart()
		{
			levelUpParticle.Play();
			levelUpSubEmitter.Play();
		}
	}
}
