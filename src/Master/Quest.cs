/*
 * Defines the quest master row and its battle types. Enemy and gimmick slots are stored as
 * numbered fields. The TryGet helpers reach a slot by building its field name from a prefix and an
 * index and reading it through reflection, and a slot counts as filled only when its id is above
 * 0. IsBossExist reports whether battleType is one of the two boss battle types.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;
using System.Reflection;

namespace Jalsato.Service.Noraneco.Master
{
    public class Quest : MasterBase<Quest, Quest.Element, int> {

        public enum BattleType
        {
            /// エネミーのボスを全滅させる
            DestroyBoss = 0,
            /// 敵を全滅させる・・・廃止
            DestroyAll = 2,
            /// ギルド対戦
            GuildBattle = 3,
            /// 防衛戦
            Defense = 4,
            /// エネミーの巨大ボスを全滅させる
            DestroyHugeBoss = 5,
        }

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public int stageId;
            public int stageLevel;
            public int battleType;
            public int miniSerif;
            public int timeLimit;
            public int timeZone;
            public int weather;
            public int heatHaze;
            public int strongElementBuff;
            public int weakElementBuff;
            public int strongWeaponBuff;
            public int strongWeaponBuffToGimmick;
            public int weakWeaponBuffToGimmick;
            public int masterDropItemId1;
            public int masterDropItemId2;
            public int masterDropItemId3;
            public int masterDropItemId4;
            public int masterDropItemId5;
            public int treasureBoxDropItemId0;
            public int treasureBoxDropItemId1;
            public int treasureBoxDropItemId2;
            public int treasureBoxDropItemId3;
            public int totalExp;
            public int totalSc;
            public float bossPercent;
            public float subbossPercent;
            public float strongEnemyPercent;
            public float commonSoldierPercent;
            public float gimmickPercent;
            /// <summary>
            /// Slot fields are numbered from 0: soldiers 0 to 4, officers 0 to 6 and gimmicks 0 to
            /// 9. TryGetId finds them by name, so renaming or renumbering them breaks those
            /// lookups.
            /// </summary>
            public int masterObjectIdSoldier0;
            public int masterObjectIdSoldier1;
            public int masterObjectIdSoldier2;
            public int masterObjectIdSoldier3;
            public int masterObjectIdSoldier4;
            public int masterObjectIdOfficer0;
            public int masterObjectIdOfficer1;
            public int masterObjectIdOfficer2;
            public int masterObjectIdOfficer3;
            public int masterObjectIdOfficer4;
            public int masterObjectIdOfficer5;
            public int masterObjectIdOfficer6;
            public int masterObjectIdGimmick0;
            public int masterObjectIdGimmick1;
            public int masterObjectIdGimmick2;
            public int masterObjectIdGimmick3;
            public int masterObjectIdGimmick4;
            public int masterObjectIdGimmick5;
            public int masterObjectIdGimmick6;
            public int masterObjectIdGimmick7;
            public int masterObjectIdGimmick8;
            public int masterObjectIdGimmick9;
            public int masterQuestMissionId1;
            public int masterQuestMissionId2;
            public int masterQuestMissionId3;
            public int clearTimeStart;
            public int clearTimeEnd;
            public int clearTimeBonus;

            public int GetKey()
            {
                return id;
            }

            public bool TryGetGimmickObjectId(int index, out int objectId)
            {
                // objectId is cleared first so that a missing field still reports 0.
                objectId = 0;
                return TryGetId("masterObjectIdGimmick", index, ref objectId);
            }

            public bool TryGetSoldierObjectId(int index, out int objectId)
            {
                objectId = 0;
                return TryGetId("masterObjectIdSoldier", index, ref objectId);
            }

            public bool TryGetOfficerObjectId(int index, out int objectId)
            {
                objectId = 0;
                return TryGetId("masterObjectIdOfficer", index, ref objectId);
            }

            public bool TryGetId(string fieldName, int index, ref int objectId)
            {
                // Example: ("masterObjectIdGimmick", 3) reads the public field
                // masterObjectIdGimmick3. An index past the last slot, such as 10 for gimmicks,
                // finds no field, so the method logs an error and returns false.
                FieldInfo fi = this.GetType().GetField(fieldName + index);
                if (null == fi)
                {
                    Debug.LogError("MasterQuest:Data Not Found: fieldName: " + fieldName + index);
                    return false;
                }
                // The unboxing cast needs the field to be an int. When the field exists, objectId
                // takes its value even when false is returned for a value of 0 or below.
                objectId = (int)fi.GetValue(this);
                return 0 < objectId;
            }

            public bool IsBossExist()
            {
                // battleType 0 maps to DestroyBoss, so a row left at 0 counts as having a boss.
                // Any other number, including ones the enum does not name, gives false.
                switch((Quest.BattleType)this.battleType)
                {
                    case BattleType.DestroyBoss:
                    case BattleType.DestroyHugeBoss:
                        return true;
                    default:
                        return false;
                }
            }
        }
    }
}
