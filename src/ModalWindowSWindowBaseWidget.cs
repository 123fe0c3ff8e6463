/*
 * Holds the modal window's base and dimming images, and tracks whether a show or hide transition
 * is in progress on the object's Animator.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
namespace Jalsato.Service.Noraneco
{
    public class ModalWindowSWindowBaseWidget : Jalsato.Service.Common.Widget
	{
        public UIImage baseBg;
        public UIImage black;
        /// <summary>
        /// Raised when ShowStart or HideStart is played and lowered only by OnFinishAnimation.
        /// </summary>
        public bool isDurationTraisition;
        
        public void OnEntryAnimation()
        {
            isDurationTraisition = true;
            GetComponent<Animator>().Play("ShowStart");
        }
        
        public void OnExitAnimation()
        {
            isDurationTraisition = true;
            GetComponent<Animator>().Play("HideStart");
        }
        
        public void OnFinishAnimation()
        {
            isDurationTraisition = false;
        }
    	
    }
}
