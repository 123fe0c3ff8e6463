/*
 * Holds three text references and has no logic of its own.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {

public class StoryboardTextLogItemWidget : Widget {
	public UIText monologueText;

	public UIText dialogueText;

	public UIText speakerName;

}
}
