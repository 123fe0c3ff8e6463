/*
 * Shows the player's map icon using the first character of the current deck. It loads the
 * thumbnail from an asset bundle whose path comes from that character's asset name.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class SingleMapPlayerIconWidget : Jalsato.Service.Common.Widget
	{
        public UIImage iconBg;
        public UIImage thumbnail;
        public UIImage line;
        public UIImage decoText;
        
        public void Initialize()
        {
            // Needs a current deck holding a character at slot 0.
            var select = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck().GetCharacter(0);
            string longName = Master.MasterObject.GetAssetName(select.masterObject.id);
            string classIconPath = UIUtility.GetUICharacterIconAssetBundlePath(longName);
            
            // longName is a string, so the D3 specifier does not pad it; the image name is
            // charaIcon_ followed by the name unchanged.
            thumbnail.imageName = string.Format("charaIcon_{0:D3}", longName);
            thumbnail.LoadAssetBundleImage(longName, classIconPath);
        }
	}
}
