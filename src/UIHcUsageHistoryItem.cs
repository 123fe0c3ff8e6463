/*
 * Shows one HC usage record, with its date, a shortened reason and the paid and free amounts, and
 * opens a detail modal with the full values on tap. Init parses and stores the values, formats the
 * labels and binds the detail button.
 */
using System;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{

//-----------------------------------------------------------------------
// <summary>
// HC使用履歴のひレコードを表す実装クラス
// </summary>
//-----------------------------------------------------------------------
public class UIHcUsageHistoryItem : MonoBehaviour {
        public CommonButtonWidget openDetailButton;
        public Common.UIText     useDate;            // 使用日時
        public Common.UIText     purpose;            // 使用目的(通貨種別)
        public Common.UIText     purchaseNum;        // 課金HC
        public Common.UIText     presentNum;         // 無償HC   

        /// <summary>
        /// The detail button's handler reads these fields when tapped.
        /// </summary>
        private DateTime dateTime;
        private string reason;
        private int chargeHc;
        private int freeHc;

        /// <summary>
        /// 詳細情報を渡して、表示用に初期化
        /// </summary>
        /// <param name="date">日時</param>
        /// <param name="reason">使用目的</param>
        /// <param name="chargeHc">課金HC</param>
        /// <param name="freeHc">無償HC</param>
        public void Init(string date, string reason, int chargeHc, int freeHc)
        {
                // DateTime.Parse reads the text with the current culture and throws
                // FormatException when it is not a recognizable date.
                dateTime  = DateTime.Parse(date);
                this.reason = reason;
                this.chargeHc = chargeHc;
                this.freeHc = freeHc;

                string purposeText = this.reason;

                // Reasons of 12 characters or more keep their first 12 and gain an ellipsis, so a
                // 12-character reason appears whole plus the ellipsis, and a 20-character one
                // loses its last 8.
                if (this.reason.Length >= 12)
                {
                        purposeText = purposeText.Substring(0, 12); //文字列短縮
                        purposeText += "…";//三点リーダー
                }

                useDate.text    = string.Format("{0} {1}", dateTime.ToShortDateString(), dateTime.ToShortTimeString());
                purpose.text    = purposeText;
                // The custom format has positive, negative and zero sections: 150 becomes +150,
                // -30 becomes -30, and 0 becomes an empty string.
                purchaseNum.text= this.chargeHc.ToString ("+#;-#;");
                presentNum.text = this.freeHc.ToString ("+#;-#;");

                //詳細ボタン
                openDetailButton.button.onUpAction = () =>
                { 
                        ModalWindowSController modal = Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                        // The modal receives the full reason, not the shortened list text.
                        modal.SetHcUsageDetailMode(this.reason, this.chargeHc, this.freeHc);
                };
        }  
}
}
