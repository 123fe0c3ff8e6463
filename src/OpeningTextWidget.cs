/*
 * Lets an animation event mark the opening title's text drawing as finished by setting isDone on
 * OpeningTitleWidget.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary> 
    /// オープニングシーンのテキストを管理する
    /// </summary>
    public class OpeningTextWidget : Jalsato.Service.Common.Widget
    {
        //テキスト描き文字群
        public OpeningTitleWidget openingTitleWidget;

        /// <summary> 
        /// テキストの描き終わりにアニメーションイベントから呼び出される
        /// </summary>
        public void IsDone()
        {
            openingTitleWidget.isDone = true;
        }
    }
}
