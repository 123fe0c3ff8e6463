/*
 * Holds the story script vocabulary inside a static class. It covers dialogue timing, the command
 * a script step runs, speech bubble shapes, and background and character entry or exit effects.
 * SpeakerSide sits at namespace level.
 */
using System;

namespace Jalsato.Service.Noraneco {
    public static class StoryCommands {
        [Serializable]
        [Flags]
        public enum DialogueType {
            None = -1,
            /// <summary>
            /// The shift forms give 0, 1 and 2, so the members run 0 to 6 in order, with None at
            /// -1.
            /// </summary>
            BeforeBattle = (0 << 0),
            AfterBattle = (1 << 0),
            InBattleStart = (1 << 1),
            InBattlePerformance = 3,
            InBattleEnd = 4,
            MapEvent = 5,
            Generic = 6,
        }

        [Flags]
        public enum Action {
            LoadBackground = 0,
            LoadCharacterL = 1,
            LoadCharacterR = 2,
            /// <summary>
            /// PlayBGM is 9 although it is listed here; the numbers identify each command, not the
            /// order they are listed in. No member uses 11 to 13.
            /// </summary>
            PlayBGM = 9,
            PlayVoice = 3,
            AddDialogue = 4,
            ClearDialogue = 5,
            ChangeExpressionCharacterA = 6,
            ChangeExpressionCharacterB = 7,
            LoadNextConversation = 8,
            LoadCharacterInBattle = 10,
            ChangeDialogueType = 14,
            LoadItem = 15,
            UnloadItem = 16,
            ResumePerformer = 17,
            CharacterIntroduction = 18,
            PlayTitleIn = 19,
            PlayAwaken = 20,
            PlaySE = 21,
            LoadCharacterWithEffectL = 22,
            LoadCharacterWithEffectR = 23,
        }

        //NOTE:数値を変えるとバイナリデータ側で指定している数値とのミスマッチが起こり、コマンド機能が破綻します。
        //     本列挙はバイナリデータに埋め込まれる様に使われており、数値の指定に対して制限が課されています。
        //     バイナリデータ側のシリアライズ構造が破綻するので、数値を「追加」以外で変更しない様に注意してください。
        [Flags]
        public enum DialogueShape {
            None = 0,
            /// <summary>
            /// Through their order after None = 0, NormalL to Think take the values 1 to 5.
            /// </summary>
            NormalL,
            NormalR,
            ShoutL,
            ShoutR,
            Think,
        }

        [Flags]
        public enum BackgroundAction {
            FadeIn = 0,
            ZoomIn = 0,
            CrossFade = 0,
            BumpIn = 0,
            FadeOut = 0,
            WhiteOut = 0,
        }

        [Flags]
        public enum CharacterEntryExitAction {
            NoEffect = 0,
            SlideIn = 1,
            SlideOut = 2,
            FadeIn = 3,
            FadeOut = 4,
            NormalOut = 5,
            HoloIn = 6,
            HoloOut = 7,
        }
    }

    public enum SpeakerSide {
        None = 0,
        Left = 1,
        Right = 2
    }
}
