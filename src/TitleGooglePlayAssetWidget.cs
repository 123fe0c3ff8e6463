/*
 * Colors the achievements and leaderboard icons and sets their buttons' interactable state from a
 * success flag, picking one of two palettes by isOpeningTitle. Switch updates both icons and
 * assigns the buttons' tap handlers, replacing any earlier ones. The handlers are set even on
 * failure, when the buttons are left non-interactable.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
public class TitleGooglePlayAssetWidget : Widget {
	private Color enabledColorOpening = new Color(68f / 255, 72f / 255, 69f / 255);
	private Color disabledColorOpening = new Color(38f / 255, 41f / 255, 40f / 255);
	
	private Color enabledColor = new Color(141f / 255, 170f / 255, 171f / 255);
	private Color disabledColor = new Color(193f / 255, 173f / 255, 25f / 255);

	public UIImage googlePlayAchievements;

	public UIImage googlePlayController;

	public UIButton googlePlayAchievementsButton;

	public UIButton googlePlayControllerButton;

	/// <summary>
	/// Read on every switch call, so it must be set before Switch to take effect.
	/// </summary>
	public bool isOpeningTitle = false;

	public void Switch(bool success)
	{
		this.SwitchAchievements(success);
		this.SwitchPlayController(success);

		googlePlayAchievementsButton.onUpAction = () =>
		{
			GS.OpenGPGSAchievements();
		};
		
		googlePlayControllerButton.onUpAction = () =>
		{
			GS.OpenGPGSLeaderboard();
		};
	}
	
	/// <summary>
	/// Public, so achievements can be updated alone without touching the controller icon or the
	/// handlers.
	/// </summary>
	public void SwitchAchievements(bool success)
	{
		if (this.isOpeningTitle)
		{
			this.googlePlayAchievements.color = success ? enabledColorOpening : disabledColorOpening;
		}
		else 
		{
			this.googlePlayAchievements.color = success ? enabledColor : disabledColor;
		}
			
		this.googlePlayAchievementsButton.interactable = success;
	}
	
	private void SwitchPlayController(bool success) 
	{
		if (this.isOpeningTitle)
		{
			this.googlePlayController.color = success ? enabledColorOpening : disabledColorOpening;
		}
		else 
		{
			this.googlePlayController.color = success ? enabledColor : disabledColor;
		}
		
		this.googlePlayControllerButton.interactable = success;
	}
}
}
