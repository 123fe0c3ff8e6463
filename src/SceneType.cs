using System;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Each scene is a single bit, so scenes combine into masks with | and are tested with &amp;.
    /// For example, Home | Battle = 10.
    /// </summary>
    [Flags]
    public enum SceneType {
        // Title.
        Title               = 1 << 0,
        Home                = 1 << 1,
        ConquestPortal      = 1 << 2,
        Battle              = 1 << 3,
        CharacterDeck       = 1 << 4,
        SelectDeck          = 1 << 5,
        TitleIn             = 1 << 6,
        StoryBoard          = 1 << 7,
        Gacha               = 1 << 8,
        ConquestDeck        = 1 << 9,
        EventQuest          = 1 << 10,
        QuestScene          = 1 << 11,
        Guild               = 1 << 12,
        GuildBattleHome     = 1 << 13,
        Shop                = 1 << 14,
        AssetDownload       = 1 << 15,
        /// <summary>
        /// The quest map hub that battles return to: the same bit as QuestScene, so events queued
        /// for it run in QuestMapScene.
        /// </summary>
        TownSquare          = QuestScene,
        /// <summary>
        /// 1 &lt;&lt; 31 sets the int sign bit, so Agreement equals int.MinValue (-2147483648) and
        /// is the only negative member. Bits 16 to 23, 29 and 30 are unused.
        /// </summary>
        Agreement           = 1 << 31,

        WorldMapViewer      = 1 << 24,

        // editor only scene
        DebugGacha          = 1 << 25,
        ImageTestScene      = 1 << 26,
        SoundTestScene      = 1 << 27,
        WebViewTestScene    = 1 << 28,
    }
}
