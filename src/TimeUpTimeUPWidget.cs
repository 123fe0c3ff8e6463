/*
 * Caches the Animator in Awake; entry and exit play the ShowStart and HideStart states on layer 0
 * from their first frame, restarting them if already playing.
 */
using Jalsato.Service.Common;
using UnityEngine;
using static Jalsato.Service.Noraneco.GameData.Player;

namespace Jalsato.Service.Noraneco {
public class TimeUpTimeUPWidget : Widget {
	public UIImage bg;

	public UIImage textTimeUp;

	private Animator animator;

	private void Awake()
	{
		this.animator = GetComponent<Animator>();
	}

	public void OnEntryAnimation()
	{
		this.animator.Play("ShowStart", 0, 0);
	}

	public void OnExitAnimation()
	{
		this.animator.Play("HideStart", 0, 0);
	}
}
}
