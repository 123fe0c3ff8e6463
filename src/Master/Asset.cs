/*
 * Declares the Asset master table: per-asset display text, a collision box size, an effect scale
 * and a Type code. Predicates classify a row by comparing its type field against fixed Type
 * members. IsOfficer is built from IsCharacter and IsStrongEnemy, so changing either of those also
 * changes it. Each row is keyed by id.
 */
using System;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Uses the three-argument MasterBase form, giving the table type, the row type and an int key.
    /// </summary>
    public class Asset : MasterBase<Asset, Asset.Element, int>
    {
        /**
         * Asset.castTypeで使用するタイプ
         */
        public enum CastType
        {
            /** 射撃戦では使用しない */
            FullCharacter = 1,
            /** 射撃戦闘で使用する方 */
            BattleCharacter = 2,
            /** ストーリーで使用する方 */
            StoryCharacter = 3,
            /// <summary>
            /// Element.castType is a plain Int32 rather than this enum, so any integer from data is
            /// kept as is and comparing it with a CastType needs a cast.
            /// </summary>
            Item = 4,
        }

        /**
         * Asset.typeで使用するタイプ
         */
        public enum Type
        {
            /// <summary>
            /// The Type numbers skip values (2, 3, 4, 6, 8 and so on), so each member is a fixed
            /// code, not a position.
            /// </summary>
            GATE = 2,
            OBSTACLE = 3,
            ARTILLERY = 4,
            SOLDIER = 6,
            ITEM_BOX = 8,
            NON_BATTLE_OBJECT = 10,
            NON_FIELD_OBJECT = 11,
            SPAWN_POINT = 12,
            SPIKE_TRAP = 13,
            PIPE_TRAP = 14,
            WIRE_TRAP = 15,
            BOMB_TRAP = 16,
            ITEM = 19,
            AUTO_COLLECT_ITEM = 20,
            AUTO_COLLECT_WEAPON = 21,
            CHARACTER = 23,
            TURRET = 24,
            AUTO_COLLECT_ITEM2 = 25,
            /// <summary>
            /// The six ENEMY_ codes, 30 to 35, are exactly the set IsStrongEnemy tests.
            /// </summary>
            ENEMY_POWER = 30,
            ENEMY_ARMOR = 31,
            ENEMY_SPEED = 32,
            ENEMY_RANGE = 33,
            ENEMY_SUPPORT = 34,
            ENEMY_DEBUFF = 35,
            /// <summary>
            /// The HUGE_BOSS_ codes, from 101 up, are tested by none of the predicates in this
            /// file, so a huge boss counts as neither a strong enemy nor an officer here.
            /// </summary>
            HUGE_BOSS_BIRD = 101,
            HUGE_BOSS_GORILLA = 102,
            HUGE_BOSS_TURTLE = 103,
            HUGE_BOSS_SPIDER = 104,
        }

        /// <summary>
        /// One asset row. sizeX, sizeY and sizeZ give the hit box width, height and depth, and the
        /// type field drives every Is predicate below.
        /// </summary>
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /** ID */
            public Int32 id;
            /** 名前 */
            public String name;
            /** 肩書き */
            public String description;
            /** 中の人の名前 */
            public String voiceActorName;
            /** ロビーのキャラ紹介で使用する文章 */
            public String loadingDescription;
            /** 使用する場所の種類 */
            public Int32 castType;
            /** アセット名 */
            public String assetName;
            /** 名前参照名 */
            public String referenceName;
            /** MasterData.Asset.Type */
            public Asset.Type type;
            /** 当たり判定の幅 */
            public Single sizeX;
            /** 当たり判定の高さ */
            public Single sizeY;
            /** 当たり判定の奥行 */
            public Single sizeZ;
            /** エフェクトの大きさの倍率 */
            public Single effectScale;
            /** 性格 */
            public Single personality;
            /** CriWareスプライトで表示する際に使用する横女のオフセット */
            public Int32 faceOffsetX;
            /** CriWareスプライトで表示する際に使用する横女のオフセット */
            public Int32 faceOffsetY;

            //! 砲台かどうか
            public Boolean IsArtillery()
            {
                return type == Asset.Type.ARTILLERY;
            }
            
            //! 兵士かどうか
            public Boolean IsSoldier()
            {
                return type == Asset.Type.SOLDIER;
            }

            //! スポーン地点かどうか
            public Boolean IsSpawnPoint()
            {
                return type == Asset.Type.SPAWN_POINT;
            }

            //! キャラクターかどうか
            public Boolean IsCharacter()
            {
                return type == Asset.Type.CHARACTER;
            }
            
            //! 強敵かどうか
            public Boolean IsStrongEnemy()
            {
                // True for any of the six ENEMY_ codes; each check is a plain equality test, so
                // their order does not matter.
                return (
                    type == Asset.Type.ENEMY_POWER ||
                    type == Asset.Type.ENEMY_ARMOR ||
                    type == Asset.Type.ENEMY_RANGE ||
                    type == Asset.Type.ENEMY_SPEED ||
                    type == Asset.Type.ENEMY_SUPPORT ||
                    type == Asset.Type.ENEMY_DEBUFF
                );
            }

            //! ギミックかどうか
            public Boolean IsGimmick()
            {
                // A gimmick is ARTILLERY, SPAWN_POINT, one of the four trap codes, or TURRET. So
                // rows for which IsArtillery or IsSpawnPoint is true are gimmicks too, while
                // SOLDIER, GATE and OBSTACLE rows are not.
                return (
                    type == Asset.Type.ARTILLERY ||
                    type == Asset.Type.SPAWN_POINT ||
                    type == Asset.Type.SPIKE_TRAP ||
                    type == Asset.Type.PIPE_TRAP ||
                    type == Asset.Type.WIRE_TRAP ||
                    type == Asset.Type.BOMB_TRAP ||
                    type == Asset.Type.TURRET
                );
            }

            //! オフィサーかどうか
            public Boolean IsOfficer()
            {
               // An officer is a CHARACTER row or a strong enemy. For example, type ENEMY_ARMOR
               // (31) gives true and SOLDIER (6) gives false.
               return IsCharacter() || IsStrongEnemy();
            }

            //! アイテムかどうか
            public Boolean IsItem()
            {
                return type == Asset.Type.ITEM;
            }

            //! オートで自動取得されるアイテムかどうか
            public Boolean IsAutoCollectItem1()
            {
                // Matches AUTO_COLLECT_ITEM (20) only; AUTO_COLLECT_WEAPON (21) and
                // AUTO_COLLECT_ITEM2 (25) are not matched here.
                return type == Asset.Type.AUTO_COLLECT_ITEM;
            }

            //! 浮遊物
            public Boolean IsAutoCollectItem2()
            {
                // Matches AUTO_COLLECT_ITEM2 (25) only, which is separate from IsAutoCollectItem1.
                return type == Asset.Type.AUTO_COLLECT_ITEM2;
            }

            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
