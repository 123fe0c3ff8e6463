/*
 * Building that has HP but never creates a field UI, so ui stays null. Its UpdateHp replaces the
 * base logic: it only flashes damage color when HP falls, then caches the new HP. Update skips
 * everything when the activation check fails. Break plays a sound at 0.5 volume, then breaks the
 * model.
 */
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.Master;
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class ItemBox : Building
	{
		#region Delegate Methods

		public override void Init(ref NoranecoPlugin.MapObject obj)
		{
			base.Init(ref obj);
			this.buildingModel.SetRenderQueue(2416);
			// Created even when AllowedEnegySave is true.
			this.buildingModel.CreateSharedMaterial();
			this.InitHp(ref obj);
			this.InitStateEffect();
		}

		public override void Update(ref NoranecoPlugin.MapObject obj)
		{
			if (!this.UpdateActivationState(ref obj))
			{
				return;
			}
			base.Update(ref obj);
			this.UpdateHp(ref obj);
			this.UpdateStateEffect();
		}

		protected override void UpdateHp(ref NoranecoPlugin.MapObject obj)
		{
			if (OverallEffect.SharedInstance().IsBattleEnd)
			{
				return;
			}
			if (!Settings.SharedInstance().AllowedEnegySave() && obj.hp != this.prevHp && this.prevHp > obj.hp)
			{
				this.buildingModel.ChangeDamageColor();
			}
			// prevHpPercent is not recomputed here, so GetHpPercent keeps its Init value.
			this.prevHp = obj.hp;
		}

		protected override void Break(ref NoranecoPlugin.MapObject obj)
		{
			NoranecoSoundEngine.GetInstance().Play("se_battle_box_destroy", false, 0.5f);
			this.buildingModel.Break();
		}

		#endregion
	}
}
