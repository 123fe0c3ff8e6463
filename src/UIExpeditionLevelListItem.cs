/*
 * Shows one selectable list item for a story part, with its localized title.
 */
using UnityEngine;

using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
public class UIExpeditionLevelListItem : MonoBehaviour {
	public UIText title;
	public UIButton button;

	public int masterStoryPartId{get; private set;}

	public void Init(int masterStoryPartId){
		// The id is stored before the lookup, so it stays set even when no record is found. In
		// that case the title text is left unchanged.
		this.masterStoryPartId = masterStoryPartId;
		
		var record = StoryPart.Get(masterStoryPartId);
		
		if( record == null )
			return;
		
		title.text = MasterText.Localize(record.partTitle);
	}
}
}
