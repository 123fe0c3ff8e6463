/*
 * Holds scene references for the registration agreement screen: a top group, close, terms, privacy
 * and agree buttons, and a view controller.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// 新規登録
	/// </summary>
    public class AgreementWidget : Widget
    {
		public GameObject	topGroup;
		public UIButton		closeButton;
		public UIButton		topTermsOfServiceButton;
		public UIButton		topPrivacyPolicyButton;
		public UIButton		topAgreeButton;

    	public NoranecoViewController controller;

		// initialize widgets
		public void Init()
		{
		}
    }
}
