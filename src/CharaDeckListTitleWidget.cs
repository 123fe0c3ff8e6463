/*
 * Holds inspector references for the deck list title bar: background, title text and symbol icon.
 * It has no logic of its own.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	//----------------------------------------------------------------------
	public class CharaDeckListTitleWidget : Widget
    {
        // inspector
        public UIImage  titleBg;            // 背景
        public UIText   titleVaule;         // タイトル文字
        public UIImage  titleIcon;          // シンボルマーク
	}

} // namespace Jalsato.Service.Noraneco
