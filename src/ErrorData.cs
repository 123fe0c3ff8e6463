/*
 * Serializable data for a ScriptableObject asset holding a list of error entries, each with a
 * code, title, message and buttons that pair a label with a ButtonAction.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
[System.Serializable]
public class ErrorButton
{
	public string buttonLabel;
	public ButtonAction buttonAction;
	public ErrorButton() {}
}

[System.Serializable]
public class ErrorDetail
{
	public string errorCode;
	public string errorTitle;
	public string errorMessage;
	public List<ErrorButton> errorButtons;

	public ErrorDetail() {}
}

[System.Serializable]
public class ErrorData : ScriptableObject
{
	public List<ErrorDetail> errorList;


    public ErrorData(){}
}
}
