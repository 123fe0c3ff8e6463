using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Confirms putting another character into a deck slot, showing the slot's character before
    /// and after the change. Either side may be empty (null).
    /// </summary>
    public class ModalWindowLCharaDeckListChangeConfirmWidget : Widget
    {
        public CommonButtonWidget ok;
        public CommonButtonWidget cancel;

        public UICharaChangeConfirmCharaStatusUnit charaUnitBefore;
        public UICharaChangeConfirmCharaStatusUnit charaUnitAfter;

        /// <summary>
        /// アニメーション：出現演出
        /// </summary>
        public void OnEntryAnimation()
        {
            GetComponent<Animator>().Play("ShowStart");
        }

        /// <summary>
        /// アニメーション：消失演出
        /// </summary>
        public void OnExitAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }

        public void Init(int index, ICharacter charaBefore, ICharacter charaAfter)
        {
            charaUnitBefore.Init(index, charaBefore, charaBefore != null ? charaBefore.weapon : null);
            charaUnitAfter.Init(index, charaAfter, charaAfter != null ? charaAfter.weapon : null);
        }
    }
}
