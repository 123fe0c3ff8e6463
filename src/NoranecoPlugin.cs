/*
 * Wraps a native battle library through P/Invoke: private extern entry points sit behind public
 * wrapper methods, and the nested structs mirror data that the library fills in place. One object
 * at a time is tracked in the static instance property, and constructing a new one first tears
 * down the native state. Init registers the static callbacks, starts a battle and sets isAlive
 * from its return code; most instance methods then return early or give a default value until
 * isAlive is true, and Destroy clears both isAlive and instance. The native side calls back into
 * static methods for errors, warnings, sounds, key/value pairs and game events, and game events
 * are forwarded to the handler stored by SetGameEvent on the current instance. Per-frame queries
 * for buffs, hits, attack areas and field effects copy data into fixed-size static arrays that are
 * pinned for the duration of each call.
 */
using UnityEngine;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Abstract, so a concrete subclass is what gets constructed. Update is virtual so a subclass
    /// can add per-frame work around the native step.
    /// </summary>
    public abstract class NoranecoPlugin
    {
        /// <summary>
        /// Init applies this radius after every start. Nothing in this class applies the huge-boss
        /// radius below, so a caller must pass it to SetVisibleRadius after Init.
        /// </summary>
        public const float VISIBLE_RADIUS_OF_NORMAL_BATTLE = 18.5f;
        public const float VISIBLE_RADIUS_OF_HUGEBOSS_BATTLE = 24.0f;
        /// <summary>
        /// CheckVersion compares the native library's reported versions against these two values. A
        /// mismatch only produces a log entry; nothing throws.
        /// </summary>
        public const int EXPECTED_VERSION = 40;
        public const int EXPECTED_MIN_VERSION = 40;

        // constructor/destructor
        public NoranecoPlugin()
        {
            // The native library holds a single global state, so Destroy is called here to tear
            // that state down before this object becomes the singleton. Destroy also nulls
            // instance, which the next line then reassigns.
            if (instance != null)
            {
                Destroy();
            }
            instance = this;
        }

        // event
        event Action<GameEventObject> onGameEvent;
        /// <summary>
        /// Replaces the handler instead of adding to it. Passing null makes EventCallBack log an
        /// error for every event that follows.
        /// </summary>
        public void SetGameEvent(Action<GameEventObject> func)
        {
            this.onGameEvent = func;
        }



        // native functions
        private bool isAlive = false;
        private const string libname = "NoranecoPlugin";
        [DllImport(libname)] private static extern int SU_GetVersion();
        /// <summary>
        /// Every callback handed over here is a static method, because the native side has no
        /// reference to a managed object. Init calls this before SU_Init so that messages raised
        /// during initialisation already reach the managed side.
        /// </summary>
        [DllImport(libname)] private static extern void SU_SetCallbacks(StringParameterDelegate errorCallback, StringParameterDelegate warningCallback, StringParameterDelegate playSoundCallback, StringParameterDelegate stopSoundCallback, KeyValueDelegate keyValueCallback, GameEventDelegate eventCallback);
        [DllImport(libname)] private static extern void SU_SetDebugCallbacks(IntStringDelegate callback);
        [DllImport(libname)] private static extern int SU_GetMinimumVersion();
        /// <summary>
        /// The native side writes into the managed byte array, up to bufferSize bytes. GetHash
        /// decodes the result.
        /// </summary>
        [DllImport(libname)] private static extern void SU_GetHash(byte[] buffer, int bufferSize);
        [DllImport(libname)] private static extern int SU_GetFrameRate();
        [DllImport(libname)] private static extern int SU_LoadMaster(string master);
        [DllImport(libname)] private static extern void SU_SetPassiveSkillMaxLevel(int passiveSkillLevelMax, int weaponSkillLevelMax);
        [DllImport(libname)] private static extern void SU_Destroy();
        [DllImport(libname)] private static extern void SU_Update();
        /// <summary>
        /// Structs passed by ref use the default sequential layout. The field order and field sizes
        /// of Status, Deck and the other data structs must therefore match the native definitions
        /// exactly.
        /// </summary>
        [DllImport(libname)] private static extern void SU_GetStatus(ref Status status);
        [DllImport(libname)] private static extern void SU_GetDeck(ref Deck deck);
        [DllImport(libname)] private static extern bool SU_IsFence(int col, int row);
        /// <summary>
        /// The managed Init passes stageLevel into the stageLevel slot and questId into the
        /// storyEpisodeId slot. Arguments are matched by position only.
        /// </summary>
        [DllImport(libname)] private static extern int SU_Init(int playerId, int stageLevel, int storyEpisodeId, string serverJson, string stageJson, string groundsJson, int seed1, int seed2, int seed3, int seed4, int bufferSize, IntPtr buffer);
        [DllImport(libname)] private static extern void NOR_Destroy();
        [DllImport(libname)] private static extern void NOR_GetResult(IntPtr buffer, int bufferSize);
        [DllImport(libname)] private static extern void SU_QuitBattle();
        [DllImport(libname)] private static extern int SU_UseSkill(ulong playerId);
        [DllImport(libname)] private static extern int SU_NormalAttack(ulong playerId);
        [DllImport(libname)] private static extern int SU_NormalAttackIMM(ulong playerId);
        [DllImport(libname)] private static extern int SU_SpecialAttack(ulong playerId, int index);
        [DllImport(libname)] private static extern int SU_Jump(ulong playerId);
        [DllImport(libname)] private static extern bool SU_IsPaused();
        /// <summary>
        /// The Vector3 is passed by reference, so the native side receives its address rather than
        /// three separate floats.
        /// </summary>
        [DllImport(libname)] private static extern void SU_Move(ulong playerId, ref Vector3 v);
        [DllImport(libname)] private static extern bool SU_Dodge(ulong playerId, ref Vector3 v);
        [DllImport(libname)] private static extern bool SU_Guard(ulong playerId);
        [DllImport(libname)] private static extern bool SU_Unguard(ulong playerId);
        [DllImport(libname)] private static extern int SU_SwitchCharacter(ulong playerId, int n);
        [DllImport(libname)] private static extern uint SU_GetDebugOption();
        [DllImport(libname)] private static extern void SU_SetDebugOption(uint option);
        [DllImport(libname)] private static extern int SU_GetStageLevel();
        [DllImport(libname)] private static extern void SU_SetStageLevel(int level);
        /// <summary>
        /// Each ElementType is marshalled as an int, because the enum has the default int
        /// underlying type.
        /// </summary>
        [DllImport(libname)] private static extern void SU_CustomizeCharacter(int index, int weaponId, ElementType weaponElement, int skillId, ElementType skillElement, int skillEffectId, int specialAttackId, int specialAttackEffectId, int rarity);
        [DllImport(libname)] private static extern void SU_SetNPCAttackStartupTime(int ms);
        [DllImport(libname)] private static extern int SU_GetPassiveSkillInfo(IntPtr buffer, int bufferSize);
        [DllImport(libname)] private static extern int SU_GetHitInfo(IntPtr buffer, int bufferSize);
        [DllImport(libname)] private static extern int SU_GetAttackArea(IntPtr buffer, int bufferSize);
        [DllImport(libname)] private static extern int SU_GetFieldEffectInfo(IntPtr buffer, int bufferSize);
        [DllImport(libname)] private static extern int SU_GetWeaponId(SearchType searchType);
        [DllImport(libname)] private static extern int SU_GetAssetId(SearchType searchType);
        [DllImport(libname)] private static extern int SU_GetGateWidth(int id);
        [DllImport(libname)] private static extern void SU_SetVisibleRadius(float r);
        [DllImport(libname)] private static extern void SU_RebuildMotions();



        // struct
        //   see ST_Plugin.h

        public struct MapObject    // MapObjectData
        {
            public const int ALCHEMIST_IN_HOUSE = 0;

            // typeSpecific of an enemy: 0 = gone, bit 0 = acts normally, bit 1 = hidden (as HugeBossBase reads it).
            [System.Flags]
            public enum SpecificType
            {
                Disappeared = 0,
                Normal = 1 << 0,
                Hide = 1 << 1,
            }

            /// <summary>
            /// All fields are readonly and are only filled by native marshalling. Their order and
            /// widths, including the ushort and short members, set the byte layout, so inserting,
            /// reordering or resizing any field shifts every field after it. Underscore fields hold
            /// raw values and are exposed through the typed properties below.
            /// </summary>
            public readonly int id;
            public readonly int team;
            public readonly ushort _animation;
            public readonly ushort _viewAttribute;
            public readonly int hp;
            public readonly int maxHp;
            public readonly int hpDiffNum;
            public readonly int assetId;
            public readonly int level;
            public readonly Vector3 positionCenter;
            public readonly Vector3 targetCenter;
            public readonly Vector3 direction;
            public readonly int targetId;
            public readonly int typeSpecific;
            public readonly int weaponId;
            public readonly int motionId;
            public readonly int _weaponElement;
            public readonly int _skillElement;
            public readonly uint animationTrigger;
            public readonly int killerRole;
            public readonly ushort poisePercent;
            public readonly ushort spPercent;
            public readonly ulong effectTrigger;
            public readonly int poise;
            public readonly int animationTimer;
            public readonly uint hpDiff1;
            public readonly uint hpDiff2;
            public readonly int reserved;
            public readonly int role;
            public readonly short specialAttackTimer00;
            public readonly short specialAttackTimer01;
            public readonly short specialAttackTimer02;
            public readonly short specialAttackTimer03;
            public readonly short specialAttackTimer04;
            public readonly short specialAttackTimer05;
            public readonly int effectId;

            /// <summary>
            /// The casts are unchecked. A raw value that has no named enum member still converts,
            /// and ToString then prints the number.
            /// </summary>
            public Animation animation { get { return (Animation)_animation; } }
            public ViewAttribute viewAttribute { get { return (ViewAttribute)_viewAttribute; } }
            public ElementType weaponElement { get { return (ElementType)_weaponElement; } }
            public ElementType skillElement { get { return (ElementType)_skillElement; } }

            /// <summary>
            /// animationTimer counts frames, so dividing by the native frame rate gives seconds.
            /// For example, 45 frames at 30 fps gives 1.5. The frame rate is fetched from the
            /// library on every call. Float division by a zero rate yields infinity, or NaN when
            /// the timer is also zero.
            /// </summary>
            public float GetAnimationDuration()
            {
                return (float)animationTimer / GetFrameRate();
            }

            /// <summary>
            /// team packs two values: the colour in bits 8 to 15 and the side in the low byte. For
            /// example, team 0x0201 gives Yellow (0x200) here and Offense (1) in IsAllyCharacter. A
            /// high byte with no matching Color member still casts.
            /// </summary>
            public Color GetColor()
            {
                return (Color)(team & 0xFF00);
            }

            public bool IsPlayersCharacter()
            {
                return role == (int)Role.PlayerCharacter;
            }

            /// <summary>
            /// Excludes the player's own character. For example, team 0x0101 with role 3 is on
            /// Offense but returns false.
            /// </summary>
            public bool IsAllyCharacter()
            {
                return (team & 0x00FF) == (int)Team.Offense && role != (int)Role.PlayerCharacter;
            }

            public bool IsSubBoss()
            {
                return role == (int)Role.Subboss;
            }

            public bool IsBoss()
            {
                return role == (int)Role.Boss;
            }

            public bool IsDefenseTarget()
            {
                return role == (int)Role.DefenseTarget;
            }

            public bool WasKilledByPlayer()
            {
                return killerRole == (int)Role.PlayerCharacter;
            }

            /// <summary>
            /// Only the low byte is compared, so the colour bits in the high byte do not affect the
            /// result.
            /// </summary>
            public bool IsDefense()
            {
                return (team & 0x00FF) == (int)Team.Defense;
            }

            /// <summary>
            /// Each view-attribute helper tests one bit, and the mask matches the ViewAttribute
            /// member of the same meaning. For example, with viewAttribute 0x14 both IsFloating
            /// (0x10) and IsPlaceable (0x04) return true.
            /// </summary>
            public bool IsSelected()
            {
                return ((ushort)viewAttribute & 0x01) == 0x01;
            }

            public bool IsFloating()
            {
                return ((ushort)viewAttribute & 0x10) == 0x10;
            }

            public bool IsPlaceable()
            {
                return ((ushort)viewAttribute & 0x04) == 0x04;
            }

            public bool ShouldShowOkCancelButton()
            {
                return ((ushort)viewAttribute & 0x02) == 0x02;
            }

            public bool ShouldShowArrow()
            {
                return ((ushort)viewAttribute & 0x08) == 0x08;
            }

            public bool ShouldShowObjectName()
            {
                return ((ushort)viewAttribute & 0x40) == 0x40;
            }

            public bool IsUpgrading()
            {
                return ((ushort)viewAttribute & 0x80) == 0x80;
            }

            /// <summary>
            /// Only indices 0 and 1 exist. Any other index returns 0, which cannot be told apart
            /// from a real zero difference.
            /// </summary>
            public uint HpDiffAt(int i)
            {
                if (i == 0)
                    return hpDiff1;
                else if (i == 1)
                    return hpDiff2;
                else
                    return 0;
            }

            /// <summary>
            /// Valid slots are 0 to 5. Any other n returns -1, so a stored timer of -1 looks the
            /// same as an out-of-range request.
            /// </summary>
            public short SpecialAttackTimerAt(int n)
            {
                switch (n)
                {
                    case 0: return specialAttackTimer00;
                    case 1: return specialAttackTimer01;
                    case 2: return specialAttackTimer02;
                    case 3: return specialAttackTimer03;
                    case 4: return specialAttackTimer04;
                    case 5: return specialAttackTimer05;
                }
                return -1;
            }

            /// <summary>
            /// Prints only a subset of the fields; hp, position and the timers beyond those listed
            /// are left out.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("id=" + id);
                sb.Append(", team=" + team);
                sb.Append(", animation=" + animation);
                sb.Append(", hp=" + hp);
                sb.Append(", maxHp=" + maxHp);
                sb.Append(", assetId=" + assetId);
                sb.Append(", level=" + level);
                sb.Append(", targetCenter=" + targetCenter);
                sb.Append(", direction=" + direction);
                sb.Append(", typeSpecific=" + typeSpecific);
                sb.Append(", weaponId=" + weaponId);
                sb.Append(", motionId=" + motionId);
                sb.Append(", effectId=" + effectId);
                sb.Append(", effectTrigger=" + effectTrigger);
                sb.Append(", animationTrigger=" + animationTrigger);
                return sb.ToString();
            }
        }

        public struct ProjectileObject    // ProjectileObjectData
        {
            /// <summary>
            /// The layout rule of MapObject applies here too: the field order and widths must match
            /// the native struct.
            /// </summary>
            public readonly int id;
            public readonly int attackerId;
            public readonly uint trigger;
            public readonly Vector3 position;
            public readonly Vector3 direction;
            public readonly Vector3 from;
            public readonly Vector3 to;
            public readonly Vector3 actualTargetPosition;
            public readonly int fireFrame;
            public readonly int reachFrame;
            public readonly float distance;
            public readonly float verticalForce;
            public readonly int numDamagedObjects;
            public readonly int orbitType;
            public readonly int targetId;
            public readonly int reserved;

            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("id=" + id);
                sb.Append(", attackerId=" + attackerId);
                sb.Append(", trigger=" + trigger);
                sb.Append(", position=" + position);
                sb.Append(", direction=" + direction);
                return sb.ToString();
            }
        }

        public struct Status    // StatusData
        {
            /// <summary>
            /// Values run from 0 to 3 in declaration order. Initial is an alias of NotInitialized,
            /// so both names print as whichever name the runtime picks for 0.
            /// </summary>
            public enum State
            {
		        NotInitialized=0,
		        InBattle,
		        FinishedPlayerWin,
		        FinishedPlayerLose,
		        // Before the battle starts.
		        Initial = NotInitialized,
            }

            /// <summary>
            /// frame and the counters below are snapshots copied by GetStatus. They change only
            /// when GetStatus is called again.
            /// </summary>
            public readonly int frame;
            public readonly int numObjects;
            public readonly int _state;
            public readonly int playerCharacterMapObjectId;
            public readonly int point;
            public readonly int killCount;
            public readonly int finishExtendFrame;
            public readonly int destroyedSpawnPointCount;
            public readonly int commonTreasureCount;
            public readonly int weaponTreasureCount;
            public readonly int comboDurationPercent;
            public readonly int comboCount;
            public readonly int killChainBonus;
            public readonly int sc;
            public readonly int frameForUITime;

            /// <summary>
            /// Converts the raw int from the native struct. An unknown value still casts and prints
            /// as a number.
            /// </summary>
            public State state { get { return (State)_state; } }

            public override string ToString()
            {
                return string.Format("frame={0}, numObjects={1}, state={2}, playerCharacterId={3}, point={4}, comboCount={5}, destroyedSpawnPointCount={6}, commonTreasureCount={7}, weaponTreasureCount={8}",
                    frame, numObjects, state, playerCharacterMapObjectId, point, comboCount, destroyedSpawnPointCount, commonTreasureCount, weaponTreasureCount);
            }

            /// <summary>
            /// True only for FinishedPlayerWin. A battle that is still running and a lost battle
            /// both give false, so check state to tell those two apart.
            /// </summary>
            public bool DidWin
            {
                get { return state == State.FinishedPlayerWin; }
            }
        }

        public struct Deck    // DeckData
        {
            /// <summary>
            /// Four fixed slots. size says how many of them are in use.
            /// </summary>
            public readonly int id0;
            public readonly int id1;
            public readonly int id2;
            public readonly int id3;
            public readonly uint size;

            public int Get(int i)
            {
                // The int and uint operands are both widened to long, so a negative i passes this
                // check and then reaches the switch default. For example, with size 2, Get(1)
                // returns id1 and Get(2) returns -1.
                if (i >= (uint)size) return -1;
                switch (i)
                {
                    case 0: return id0;
                    case 1: return id1;
                    case 2: return id2;
                    case 3: return id3;
                }
                return -1;
            }

            /// <summary>
            /// Checks all four slots regardless of size. When an id appears in more than one slot,
            /// the lowest index is returned, and -1 means no slot matched.
            /// </summary>
            public int IndexOf(int id)
            {
                if (id == id0) return 0;
                if (id == id1) return 1;
                if (id == id2) return 2;
                if (id == id3) return 3;
                return -1;
            }
        }

        public struct HitInfo
        {
            /// <summary>
            /// The byte and short fields at the end set the struct's size and padding, so they must
            /// stay in this order to match the native array elements.
            /// </summary>
            public readonly int target_id;
            public readonly Vector3 position;
            public readonly ulong _effect;
            public readonly int attacker_id;
            public readonly byte critical;
            public readonly byte stop;
            public readonly short reserve;

            /// <summary>
            /// HitEffect is a flags enum, so one hit can carry several combined bits.
            /// </summary>
            public HitEffect effect { get { return (HitEffect)_effect; } }
        }



        // util struct //////////////////
        public struct GameEventObject
        {
            /// <summary>
            /// Built by the native side and delivered by value through EventCallBack. The meaning
            /// of value1 and value2 depends on gameEvent, as the properties below show.
            /// </summary>
            public GameEventObject(GameEvent gameEvent_, int value1_, int value2_)
            {
                gameEvent = gameEvent_;
                value1 = value1_;
                value2 = value2_;
            }

            public GameEvent gameEvent;
            public int value1;
            public int value2;

            /// <summary>
            /// Set only for EnemyOfficerKilled, which reads value1; every other event gives -1.
            /// </summary>
            public int assetType
            {
                get
                {
                    switch (gameEvent)
                    {
                        case GameEvent.EnemyOfficerKilled:
                            return value1;
                    }
                    return -1;
                }
            }

            /// <summary>
            /// value1 is returned as an asset id for the seven listed events. For example,
            /// PlayerFoundByOfficer with values (7, 42) gives assetId 7.
            /// </summary>
            public int assetId
            {
                get
                {
                    switch (gameEvent)
                    {
                        case GameEvent.LastBossKilled:
                        case GameEvent.GateOpend:
                        case GameEvent.PreBossKilled:
                        case GameEvent.PlayerFoundBySubboss:
                        case GameEvent.PlayerFoundByBoss:
                        case GameEvent.EnemyOfficerKilled:
                        case GameEvent.PlayerFoundByOfficer:
                            return value1;
                        default:
                            return -1;
                    }
                }
            }

            /// <summary>
            /// Only the two listed events carry a map object id, in value2. The same example (7,
            /// 42) gives mapObjectId 42.
            /// </summary>
            public int mapObjectId
            {
                get
                {
                    switch (gameEvent)
                    {
                        case GameEvent.PlayerFoundByOfficer:
                        case GameEvent.PlayerFoundByBoss:
                            return value2;
                        default:
                            return -1;
                    }
                }
            }
        }

        /// <summary>
        /// Every field is a four-byte int, so Pack = 2 leaves the offsets at multiples of four, the
        /// same as the default packing.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct SegmentInfo
        {
            public readonly int eventAttribute;
            public readonly int _topLeft;
            public readonly int _topCenter;
            public readonly int _topRight;
            public readonly int _joint;
            public readonly int _rightTop;
            public readonly int _rightCenter;
            public readonly int _rightBottom;
            public readonly int segmentCol;
            public readonly int segmentRow;

            public enum EdgeType
            {
                None,
                Wall,
                ClosedGate,
                OpenGate,
            }

            public enum SegmentEvent
            {
                None,
                SubbossKilled,
            }

            public EdgeType topLeft { get { return (EdgeType)_topLeft; } }
            public EdgeType topCenter { get { return (EdgeType)_topCenter; } }
            public EdgeType topRight { get { return (EdgeType)_topRight; } }
            public EdgeType joint { get { return (EdgeType)_joint; } }
            public EdgeType rightTop { get { return (EdgeType)_rightTop; } }
            public EdgeType rightCenter { get { return (EdgeType)_rightCenter; } }
            public EdgeType rightBottom { get { return (EdgeType)_rightBottom; } }
            /// <summary>
            /// Only the low byte is compared, and it must equal 1, the value of
            /// SegmentEvent.SubbossKilled. For example, 0x101 gives true and 0x02 gives false.
            /// </summary>
            public bool ShouldOpenGate() { return (eventAttribute & 0xFF) == 0x01; }
        }

        public struct ActiveSkillStatus
        {
            /// <summary>
            /// A bool is marshalled as four bytes by default, which sets the offset of radius.
            /// </summary>
            public readonly bool active;
            public readonly float radius;
            public readonly Vector3 position;
            public readonly int repeat;
            public readonly int type;   // 0 = flame, 1 = effector
        }



        // enum /////////////////
        [Flags]
        public enum Effect : ulong
        {
            Spawn = 1UL<<0,
            Invincible = 1UL<<1,
            InvincibleEnd = 1UL<<2,
            SPBonus = 1UL<<13,
            Heal = 1UL<<14,
        }

        /// <summary>
        /// The numbers are sparse and must equal the native motion ids. The gaps between them have
        /// no name, but a cast still accepts them.
        /// </summary>
        public enum Animation : ushort
	    {
		    Idle = 0,
		    Dead = 1,
		    Walk = 2,
		    Attack1 = 4,
		    Attack2 = 5,
		    Run = 20,
		    Attack3 = 22,
		    Attack4 = 23,
		    Attack5 = 24,
		    Damaged = 25,
		    Stand = 27,

		    Skill1 = 30,
		    Skill2 = 31,
		    Skill3 = 32,
		    BlowStart = 38,
		    BoundStart = 39,
		    BlowEnd = 40,
		    Dodge = 42,
		    Attack6 = 45,
		    SwitchCharacter = 49,
		    WaitAttack = 50,
		    WaitSpecialAttack = 51,
		    WaitSkill = 52,

            /// <summary>
            /// Unnumbered members continue from the previous one, so Closed is 55, Open is 56 and
            /// Close is 57. Adding a member between them would renumber the rest.
            /// </summary>
            Opened = 54,
            Closed,
            Open,
            Close,
            Down = 59,
            Bark = 66,
		    Escape = 67,
		    DownLoop = 68,

		    SpecialAttack1 = 69,
		    SpecialAttack2 = 70,
		    SpecialAttack3 = 71,
		    SpecialAttack4 = 72,
		    SpecialAttack5 = 73,
		    SpecialAttack6 = 74,

		    BlowingDown = 100,
		    BlowingPin = 102,
		    BlowingRotation = 103,
		    BlowingTwist1 = 104,
		    BlowingTwist2 = 105,
		    BlowingUp = 106,

		    DamageBack = 110,
		    Stan = 112,
		    DamageTwist = 113,
		    LargeDamage = 114,
		    LargeDamageBack = 115,

		    // A motion switch with no animation of its own; a value apart from the plug-in's motions.
		    MotionChange = 1000,
	    }

        /// <summary>
        /// Implicit values run from 0 (Normal) to 6 (HugeBoss) in declaration order.
        /// </summary>
        public enum BattleType
        {
            Normal,
            Conquest,
            DestroyAll,
            Duel,
            Defense,
            HugeBossImmediately,
            HugeBoss
        }

        /// <summary>
        /// Values sit in bits 8 and 9, matching the 0xFF00 mask in MapObject.GetColor.
        /// </summary>
        public enum Color
        {
            Green = 0,
            Blue = 0x100,
            Yellow = 0x200,
            Pink = 0x300,
        }

        /// <summary>
        /// Implicit values run from 0 to 6. The same numbers cross the native boundary in
        /// CustomizeCharacter and in the raw element fields of MapObject.
        /// </summary>
        public enum ElementType
        {
            kElementNone = 0,
            kElementFire,
            kElementWater,
            kElementThunder,
            kElementPlant,
            kElementLight,
            kElementDark,
        }

        /// <summary>
        /// Backed by uint, so this enum field in GameEventObject takes four bytes in the marshalled
        /// layout.
        /// </summary>
        public enum GameEvent : uint
        {
            BossGateClose = 1,
            SubbossGatePassed = 2,
            PlayerKilled = 10,
            LastBossKilled = 11,
            GateOpend = 12,
            PreBossKilled = 13,
            SpawnPointDestroyed = 14,
            TargetFacilityDestroyed = 15,
            TargetItemFound = 16,
            PlayerFoundBySubboss = 17,
            BossRoadIn = 18,
            BossRoadBack = 19,
            PlayerFoundByBoss = 20,
            PlayerFoundByHugeBoss = 21,
            InitialSoldierAppearSound = 22,
            EnemyOfficerKilled = 23,
            PlayerFoundByOfficer = 24,
            DefenseTargetAttacked = 25,
            DefenseTargetKilled = 26,
            ActiveSkillEnd = 50,
            KillCount = 100,
            Combo = 101,
            ShowRemainingTime = 200,
            PlayerWin = 301,
            PlayerLose = 302,
            TutorialTips = 400,
            MiniSerifElementWeakAffinity = 500,
            MiniSerifWeaponWeakAffinity = 501,
            MiniSerifMaxAffinity = 502,
            MiniSerifElementStrongAffinity = 503,
            MiniSerifWeaponStrongAffinity = 504,
            MiniSerifHugeBossMode1 = 510,
            MiniSerifHugeBossMode2 = 511,
            MiniSerifHitCount = 520,
            MiniSerifTreasureConsumptionItem = 530,
            MiniSerifTreasureWeapon = 531,
            MiniSerifTreasureItem = 532,
            MiniSerifOfficerKilled = 540,
            MiniSerifPlayerAbnormalStateRecieved = 550,
            MiniSerifMax = 1200,
        }

        /// <summary>
        /// Keys used by KeyValueCallback to pick a handler registered through
        /// RegisterKeyValueDelegate.
        /// </summary>
        public enum Key
        {
            BattleResult = 1,
            ObjectFinishedRestoration = 2,
        }

        public enum MapObjectType
        {
            Boss = 0,
            Subboss = 1,
            Player = 2,
            Building = 10,
            Barrack = 11,
            Gate = 12,
            Artillery = 13,
            NormalSoldier = 20,
            AgileSoldier = 21,
            ShieldSoldier = 22,
            GrenadeSoldier = 23,
            SergeantSoldier = 24,
            Item = 30,
        }

        /// <summary>
        /// Compared against the raw role and killerRole ints in MapObject.
        /// </summary>
        public enum Role
        {
            None = 0,
            Boss = 1,
            Subboss = 2,
            PlayerCharacter = 3,
            DefenseTarget = 4,
            OneWayGate = 5,
            TwoWayGate = 6,
        }

        public enum SearchType
        {
            Boss = 0,
            HugeBoss,
            BossGate,
            PlayingPlayerCharacter,
            Player1,
            Player2,
            Player3,
            Player4,
            LastEnemy,
        }

        /// <summary>
        /// The side is stored in the low byte of MapObject.team.
        /// </summary>
        public enum Team
        {
            Neutral = 0,
            Offense = 1,
            Defense = 2,
        }

        /// <summary>
        /// Bit values tested by the MapObject view helpers. OverrideCanPlace (0x20) has no helper
        /// in this file.
        /// </summary>
        [Flags]
        public enum ViewAttribute : ushort
        {
            Selected = 0x01,
            OkCancelButton = 0x02,
            CanPlace = 0x04,
            Arrow = 0x08,
            Floating = 0x10,
            OverrideCanPlace = 0x20,
            ObjectName = 0x40,
            Upgrading = 0x80,
        }

        /// <summary>
        /// Combined with a read-modify-write of the native option word in SetDebugOption.
        /// </summary>
        [Flags]
        public enum DebugOption : uint
        {
            None = 0,
            Invincible = 1 << 0,
            AlwaysDropItem = 1 << 1,
            Automatic = 1 << 2,
            ShowAttackArea = 1 << 3,
            Attack10 = 1 << 4,
            ImmediateWin = 1 << 5,
            ImmediateLose = 1 << 6,
            NoDamageFluctuation = 1 << 7,
            GimmickStop = 1 << 8,
            DebugMessage = 1 << 9,
            UseCharacterElement = 1 << 10,
        }

        [Flags]
        public enum HitEffect : ulong
        {
            // Non-element hit effects
            LargeSwordFire              = 1UL << 0,
            LargeSwordWater             = 1UL << 1,
            LargeSwordThunder           = 1UL << 2,
            LargeSwordPlant             = 1UL << 3,
            LargeSwordLight             = 1UL << 4,
            LargeSwordDark              = 1UL << 5,
            DoubleSwordFire             = 1UL << 6,
            DoubleSwordWater            = 1UL << 7,
            DoubleSwordThunder          = 1UL << 8,
            DoubleSwordPlant            = 1UL << 9,
            DoubleSwordLight            = 1UL << 10,
            DoubleSwordDark             = 1UL << 11,
            HammerFire                  = 1UL << 12,
            HammerWater                 = 1UL << 13,
            HammerThunder               = 1UL << 14,
            HammerPlant                 = 1UL << 15,
            HammerLight                 = 1UL << 16,
            HammerDark                  = 1UL << 17,
            KnuckleFire                 = 1UL << 18,
            KnuckleWater                = 1UL << 19,
            KnuckleThunder              = 1UL << 20,
            KnucklePlant                = 1UL << 21,
            KnuckleLight                = 1UL << 22,
            KnuckleDark                 = 1UL << 23,

            // Element hit effects
            Fire                        = 1UL << 24,
            Water                       = 1UL << 25,
            Thunder                     = 1UL << 26,
            Plant                       = 1UL << 27,
            Light                       = 1UL << 28,
            Dark                        = 1UL << 29,

            // Specific weapon attack effects
            None                        = 1UL << 30,
            LargeSwordNone              = 1UL << 31,
            DoubleSwordNone             = 1UL << 32,
            HanmerNone                  = 1UL << 33,
            KnuckleNone                 = 1UL << 34,

            // Slash hit effects
            SlashFire                   = 1UL << 35,
            SlashWater                  = 1UL << 36,
            SlashThunder                = 1UL << 37,
            SlashPlant                  = 1UL << 38,
            SlashLight                  = 1UL << 39,
            SlashDark                   = 1UL << 40,
            SlashNone                   = 1UL << 41,

            /// <summary>
            /// Bits 42 to 49 have no members; a value carrying them still casts but prints as a
            /// number.
            /// </summary>
            Guarding                    = 1UL << 50,
            GuardBreak                  = 1UL << 51,

            // Hit effects that enclose character with semi-transparent octahedron
            EnergyFire                  = 1UL << 52,
            EnergyWater                 = 1UL << 53,
            EnergyThunder               = 1UL << 54,
            EnergyPlant                 = 1UL << 55,
            EnergyLight                 = 1UL << 56,
            EnergyDark                  = 1UL << 57,
            EnergyNone                  = 1UL << 58,
        };



        // callback functions
        public delegate void StringParameterDelegate(string param);
        /// <summary>
        /// The signatures must match what the native side calls. The debug callback is only
        /// declared through SU_SetDebugCallbacks.
        /// </summary>
        public delegate void IntStringDelegate(int id, string message);
        public delegate void KeyValueDelegate(Key key, string message);
        public delegate void GameEventDelegate(GameEventObject eventObject);

        /// <summary>
        /// Static, so the registrations are shared by every instance and stay in place after
        /// Destroy.
        /// </summary>
        static Dictionary<Key, KeyValueDelegate> keyValueDelegateMap = new Dictionary<Key, KeyValueDelegate>();

        /// <summary>
        /// Holds the last error message from the native side. Nothing in this class clears it, so
        /// it keeps its value across later Init calls.
        /// </summary>
        public static string DyingMessage { get; private set; }
        /// <summary>
        /// MonoPInvokeCallback marks static methods that native code may call on ahead-of-time
        /// compiled platforms. This handler ignores its arguments.
        /// </summary>
        [MonoPInvokeCallback (typeof (IntStringDelegate))]
        public static void MapObjectDebugMessageCallback(int id, string message)
        {
        }
        [MonoPInvokeCallback (typeof (StringParameterDelegate))]
        public static void ErrorCallback(string message)
        {
            // The message is stored before it is logged, so code reacting to the error log can
            // already read DyingMessage.
            DyingMessage = message;
            Debug.LogError("Plugin: " + message);
        }

        [MonoPInvokeCallback (typeof (StringParameterDelegate))]
        public static void WarningCallback(string message)
        {
            Debug.LogWarning("Plugin: " + message);
        }

        [MonoPInvokeCallback (typeof (KeyValueDelegate))]
        public static void KeyValueCallback(Key key, string message)
        {
            // A handler registered for the key and not null receives the message. Otherwise the
            // pair is only logged; for example, BattleResult with no handler logs "Plugin:
            // BattleResult=" followed by the message.
            if (keyValueDelegateMap.ContainsKey(key) && keyValueDelegateMap[key] != null)
                keyValueDelegateMap[key].Invoke(key, message);
            else
                Debug.Log("Plugin: " + key + "=" + message);
        }

        [MonoPInvokeCallback(typeof(GameEventDelegate))]
        public static void EventCallBack(GameEventObject eventObject)
        {
            // The callback is static, so it reaches the handler through the singleton. When there
            // is no instance or no handler, the event is dropped and only an error is logged.
            if (instance != null && instance.onGameEvent != null)
                instance.onGameEvent(eventObject);
            else
                Debug.LogError("onGameEvent is failed");
        }

        [MonoPInvokeCallback (typeof (StringParameterDelegate))]
        public static void PlaySoundCallback(string soundName)
        {
            // Forwards the sound name given by the native side to the sound engine singleton.
            NoranecoSoundEngine.GetInstance().Play(soundName);
        }

        [MonoPInvokeCallback (typeof (StringParameterDelegate))]
        public static void StopSoundCallback(string soundName)
        {
            NoranecoSoundEngine.GetInstance().Stop(soundName);
        }

        public static void RegisterKeyValueDelegate(Key key, KeyValueDelegate keyValueDelegate)
        {
            // Overwrites any earlier handler for the key. Registering null makes KeyValueCallback
            // fall back to logging.
            keyValueDelegateMap[key] = keyValueDelegate;
        }

        // Singleton property
        public static NoranecoPlugin instance { get; private set; }



        // API functions
        public void CheckVersion()
        {
            // A newer library version than expected only warns. A library whose minimum version is
            // above EXPECTED_MIN_VERSION logs an error instead. For example, version 41 with
            // minimum 40 produces only the warning. Each log line queries the library again for
            // the number it prints.
            if (GetVersion() > EXPECTED_VERSION)
            {
                Debug.LogWarning("NoranecoPlugin version " + NoranecoPlugin.GetVersion() + " (expected=" + EXPECTED_VERSION + ")");
            }
            if (GetMinimumVersion() > EXPECTED_MIN_VERSION)
            {
                Debug.LogError("NoranecoPlugin minimum version " + NoranecoPlugin.GetMinimumVersion() + " is higher than expected. (expected=" + EXPECTED_MIN_VERSION + ")");
            }
        }

        public static int GetVersion()
        {
            return SU_GetVersion();
        }
        public static int GetMinimumVersion()
        {
            return SU_GetMinimumVersion();
        }
        /// <summary>
        /// Gives the native side a 50-byte buffer and decodes it as ASCII. NUL characters are
        /// trimmed from both ends but not from the middle.
        /// </summary>
        public static string GetHash()
        {
            byte[] buffer = new byte[50];
            SU_GetHash(buffer, 50);
            return System.Text.Encoding.ASCII.GetString(buffer).Trim('\0');
        }
        public static int GetFrameRate()
        {
            return SU_GetFrameRate();
        }
        /// <summary>
        /// Returns the native result code unchanged; it is not interpreted here.
        /// </summary>
        public static int LoadMaster(string json)
        {
            return SU_LoadMaster(json);
        }
        public static void SetPassiveSkillMaxLevel(int passiveSkillLevelMax, int weaponSkillLevelMax)
        {
            SU_SetPassiveSkillMaxLevel(passiveSkillLevelMax, weaponSkillLevelMax);
        }
        /// <summary>
        /// Sets instance to null unconditionally, even when this object is not the current
        /// instance.
        /// </summary>
        public void Destroy()
        {
            SU_Destroy();
            isAlive = false;
            instance = null;
        }

        /// <summary>
        /// questId and stageLevel are passed to SU_Init in a different order from this method's own
        /// parameter list. Only -1 counts as failure, so any other return value, including other
        /// negative numbers, marks the battle alive. The visible radius is reset to the normal
        /// value even when initialisation failed.
        /// </summary>
        public int Init(int playerId, int questId,int stageLevel, string serverJson, string stageJson, string groundsJson, int seed1, int seed2, int seed3, int seed4, int bufferSize, IntPtr buffer)
        {
            SU_SetCallbacks(ErrorCallback, WarningCallback, PlaySoundCallback, StopSoundCallback, KeyValueCallback, EventCallBack);
            int ret = SU_Init(playerId, stageLevel, questId, serverJson, stageJson, groundsJson, seed1, seed2, seed3, seed4, bufferSize, buffer);
            isAlive = ret != -1;
            SetVisibleRadius(VISIBLE_RADIUS_OF_NORMAL_BATTLE);
            return ret;
        }

        public string GetResult()
        {
            // Returns "NA" when no battle is alive.
            if (!isAlive) return "NA";
            byte[] buffer = new byte[102400];
            // The array is pinned so the garbage collector cannot move it while the native side
            // writes through the raw pointer. The handle is freed as soon as the call returns.
            GCHandle pinnedBuf = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            NOR_GetResult(pinnedBuf.AddrOfPinnedObject(), 102400);
            pinnedBuf.Free();
            return System.Text.Encoding.ASCII.GetString(buffer).Trim('\0');
        }

        /// <summary>
        /// An override must call base.Update for the native simulation to advance a step.
        /// </summary>
        public virtual void Update()
        {
            if (!isAlive) return;

            SU_Update();
        }

        public void GetStatus(ref Status status)
        {
            // When no battle is alive, status is left as the caller passed it, so it keeps
            // whatever values it held before.
            if (!isAlive) return;
            SU_GetStatus(ref status);
        }

        /// <summary>
        /// Static and runs without an isAlive check.
        /// </summary>
        public static void GetDeck(ref Deck deck)
        {
            SU_GetDeck(ref deck);
        }

        public static bool IsFence(int col, int row)
        {
            // Static, so it checks both that a singleton exists and that its battle is alive. It
            // returns false otherwise.
            if (instance == null || !instance.isAlive) return false;
            return SU_IsFence(col, row);
        }

        public static bool IsFloatingFence(int col, int row)
        {
            return false;
        }

        public void QuitBattle()
        {
            // Only forwards the request while alive. isAlive itself stays true until Destroy or a
            // failed Init.
            if (!isAlive) return;
            SU_QuitBattle();
        }

        // Action-related API

        public int UseSkill(int playerId)
        {
            // Returns -1 without a native call when not alive. The int id is cast to ulong, so a
            // negative id sign-extends; for example, -1 becomes 0xFFFFFFFFFFFFFFFF.
            if (!isAlive) return -1;
            return SU_UseSkill((ulong)playerId);
        }

        public void NormalAttack(int playerId)
        {
            // The native int result is discarded, so the caller cannot see whether the attack was
            // accepted.
            if (!isAlive) return;
            SU_NormalAttack((ulong)playerId);
        }

        public void NormalAttackIMM(int playerId)
        {
            if (!isAlive) return;
            SU_NormalAttackIMM((ulong)playerId);
        }

        public void SpecialAttack(int playerId, int index)
        {
            // Unlike the neighbouring actions, this calls the native function without checking
            // isAlive, and it discards the int result.
            SU_SpecialAttack((ulong)playerId, index);
        }

        public bool Guard(int playerId)
        {
            // false here means no battle is alive, which looks the same as the native side
            // declining the guard.
            if (!isAlive) return false;
            return SU_Guard((ulong)playerId);
        }
        public bool Unguard(int playerId)
        {
            if (!isAlive) return false;
            return SU_Unguard((ulong)playerId);
        }
        public bool Dodge(int playerId, ref Vector3 v)
        {
            // v is passed by ref, so any change the native side makes to it is visible to the
            // caller.
            if (!isAlive) return false;
            return SU_Dodge((ulong)playerId, ref v);
        }

        public int SwitchCharacter(int playerId, int n)
        {
            // Returns -1 without a native call when not alive; otherwise it returns the native
            // code.
            if (!isAlive) return -1;
            return SU_SwitchCharacter((ulong)playerId, n);
        }

        public int SwitchCharacter(int playerId)
        {
            // Delegates to the two-argument overload with n = -1.
            return SwitchCharacter(playerId, -1);
        }

        public static int GetActiveSkillStatus(int id, ref ActiveSkillStatus status)
        {
            return -1;
        }

        public bool UnionUnitsCommitted { get; private set; }

        public static bool IsPaused()
        {
            // Static; gives false when there is no instance or no live battle.
            if (instance == null || !instance.isAlive) return false;
            return SU_IsPaused();
        }


        public void Move(int playerId, Vector3 v)
        {
            if (!isAlive) return;
            // v is a by-value parameter here, so passing it by ref sends the native side the
            // address of this local copy and does not change the caller's vector.
            SU_Move((ulong)playerId, ref v);
        }

        //
        // Debug API
        //
        private DebugOption GetDebugOption()
        {
            // The raw uint is cast to the flags enum, so bits that have no member are kept.
            return (DebugOption)SU_GetDebugOption();
        }
        private void SetDebugOption(DebugOption option)
        {
            SU_SetDebugOption((uint)option);
        }
        public bool IsOn(DebugOption option)
        {
            // True when any bit of option is set. For example, IsOn(Invincible | Automatic) is
            // true when only Automatic is on.
            return (GetDebugOption() & option) != 0;
        }
        public void SetDebugOption(DebugOption option, bool isOn)
        {
            // Reads the current options, changes only the bits in option, and writes the result
            // back. For example, clearing Automatic (0x4) from 0x5 leaves 0x1. There is no isAlive
            // check.
            if (isOn)
            {
                SetDebugOption(GetDebugOption() | option);
            }
            else
            {
                SetDebugOption((DebugOption)((uint)GetDebugOption() & ~(uint)option));
            }
        }
        public int GetStageLevel()
        {
            // Returns 1 when no battle is alive.
            if (!isAlive) return 1;
            return SU_GetStageLevel();
        }
        public void SetStageLevel(int level)
        {
            if (!isAlive) return;
            SU_SetStageLevel(level);
        }
        /// <summary>
        /// Forwards the value in milliseconds to the native NPC attack start-up setting, and only
        /// while alive.
        /// </summary>
        public void SetStartupTimeOfEmemiesAttack(int ms)
        {
            if (!isAlive) return;
            SU_SetNPCAttackStartupTime(ms);
        }
        public void CustomizeCharacter(int id, int weaponCategory, ElementType weaponElement, int skillId, ElementType skillElement, int skillEffectId, int specialAttackId, int specialAttackEffectId, int rarity)
        {
            // weaponCategory goes into the native weaponId parameter, matched by position. There
            // is no isAlive check.
            SU_CustomizeCharacter(id, weaponCategory, weaponElement, skillId, skillElement, skillEffectId, specialAttackId, specialAttackEffectId, rarity);
        }

        public struct BuffInfo
        {
            public readonly int id;
            public readonly int map_object_id;
            public readonly int master_buff_id;
            /// <summary>
            /// An int rather than a bool, so a nonzero value should be read as true.
            /// </summary>
            public readonly int isBeginning;
            public readonly float remainTime;
        }

        /// <summary>
        /// A shared static buffer that holds at most 128 entries. Each GetPassiveSkillInfo call
        /// overwrites it.
        /// </summary>
        static readonly BuffInfo[] buffInfoBuffer = new BuffInfo[128];
        static readonly List<BuffInfo> emptyBuffInfoList = new List<BuffInfo>(0);

        public List<BuffInfo> GetPassiveSkillInfo()
        {
            GCHandle pinnedBuf = GCHandle.Alloc(buffInfoBuffer, GCHandleType.Pinned);
            int numBuffInfo = SU_GetPassiveSkillInfo(pinnedBuf.AddrOfPinnedObject(), buffInfoBuffer.Length);
            pinnedBuf.Free();
            // The shared empty list is returned instead of a new one, so callers must not add to
            // it. A count above the buffer length would make GetRange throw ArgumentException.
            if (numBuffInfo <= 0)
                return emptyBuffInfoList;
            // ToList copies the whole buffer and GetRange copies the leading entries, so the
            // returned list does not change when a later call overwrites the buffer.
            return buffInfoBuffer.ToList().GetRange(0, numBuffInfo);
        }

        /// <summary>
        /// A shared static buffer that holds at most 128 hits. Each GetHitInfo call overwrites it;
        /// the count and copy steps follow the same rule as GetPassiveSkillInfo.
        /// </summary>
        static readonly HitInfo[] hitInfoBuffer = new HitInfo[128];
        static readonly List<HitInfo> emptyHitInfoList = new List<HitInfo>(0);

        public List<HitInfo> GetHitInfo()
        {

            GCHandle pinnedBuf = GCHandle.Alloc(hitInfoBuffer, GCHandleType.Pinned);
            int numHitInfo = SU_GetHitInfo(pinnedBuf.AddrOfPinnedObject(), hitInfoBuffer.Length);
            pinnedBuf.Free();
            if (numHitInfo <= 0)
                return emptyHitInfoList;
            return hitInfoBuffer.ToList().GetRange(0, numHitInfo);
        }

        /// <summary>
        /// Implicit values 0 to 2 must match the native shape type stored in SharedShape._type.
        /// </summary>
        public enum ShapeType
        {
            Circle,
            Pie,
            Rectangle,
        };

        /// <summary>
        /// p1 to p7 are read differently for each shape type: p1 and p2 are the centre, and p3 to
        /// p6 hold radius, angle or half extents plus a direction, as the subclasses below read
        /// them. None of the subclasses reads p7.
        /// </summary>
        public struct SharedShape
        {
            public readonly int _type;
            public readonly float p1;
            public readonly float p2;
            public readonly float p3;
            public readonly float p4;
            public readonly float p5;
            public readonly float p6;
            public readonly float p7;
            public ShapeType type { get { return (ShapeType)_type; } }
        }

        public class Shape
        {
            protected readonly SharedShape data;

            /// <summary>
            /// The constructor is protected, so code outside the Shape hierarchy builds shapes
            /// through Create.
            /// </summary>
            protected Shape(SharedShape data)
            {
                this.data = data;
            }

            public ShapeType Type { get { return data.type; } }
            public float CenterX { get { return data.p1; } }
            public float CenterY { get { return data.p2; } }

            public static Shape Create(SharedShape data)
            {
                // An unknown type value returns null; GetAttackArea skips those entries.
                switch (data.type)
                {
                    case ShapeType.Circle:
                        return new Circle(data);
                    case ShapeType.Pie:
                        return new Pie(data);
                    case ShapeType.Rectangle:
                        return new Rectangle(data);
                    default:
                        return null;
                }
            }
        }

        public class Circle : Shape
        {
            public Circle(SharedShape data) : base(data) { }
            public float Radius { get { return data.p3; } }
            public override string ToString()
            {
                return new StringBuilder().Append("type=").Append(Type).Append(", center=").Append(CenterX).Append(", ").Append(CenterY).Append(", radius=").Append(Radius).ToString();
            }
        }

        public class Pie : Shape
        {
            public Pie(SharedShape data) : base(data) { }
            public float Radius { get { return data.p3; } }
            public float Angle { get { return data.p4; } }
            public float DirectionX { get { return data.p5; } }
            public float DirectionY { get { return data.p6; } }
            public override string ToString()
            {
                return new StringBuilder().Append("type=").Append(Type).Append(", center=").Append(CenterX).Append(", ").Append(CenterY).Append(", radius=").Append(Radius).Append(", angle=").Append(Angle).Append(", direction=").Append(DirectionX).Append(", ").Append(DirectionY).ToString();
            }
        }

        public class Rectangle : Shape
        {
            public Rectangle(SharedShape data) : base(data) { }
            public float HalfWidth { get { return data.p3; } }
            public float HalfHeight { get { return data.p4; } }
            public float DirectionX { get { return data.p5; } }
            public float DirectionY { get { return data.p6; } }
            public override string ToString()
            {
                return new StringBuilder().Append("type=").Append(Type).Append(", center=").Append(CenterX).Append(",").Append(CenterY).Append(", half_extend=").Append(HalfWidth).Append(",").Append(HalfHeight).Append(", direction=").Append(DirectionX).Append(",").Append(DirectionY).ToString();
            }
        }

        /// <summary>
        /// Holds at most 16 shapes and is overwritten on each GetAttackArea call. A native count
        /// above 16 would make the loop index past the end and throw.
        /// </summary>
        static readonly SharedShape[] attackAreaBuffer = new SharedShape[16];
        static readonly List<Shape> emptyShapeList = new List<Shape>(0);

        public List<Shape> GetAttackArea()
        {
            GCHandle pinnedBuf = GCHandle.Alloc(attackAreaBuffer, GCHandleType.Pinned);
            int numShapes = SU_GetAttackArea(pinnedBuf.AddrOfPinnedObject(), attackAreaBuffer.Length);
            pinnedBuf.Free();
            if (numShapes <= 0)
                return emptyShapeList;
            // A new list is built on every call, and null shapes are left out, so the list can be
            // shorter than numShapes.
            List<Shape> list = new List<Shape>(numShapes);
            for (int i = 0; i < numShapes; i++)
            {
                var shape = Shape.Create(attackAreaBuffer[i]);
                if (shape != null) list.Add(shape);
            }
            return list;
        }

        public struct FieldEffectInfo
        {
            public readonly int id;
            public readonly int master_field_effect_id;
            public readonly Vector3 position;
            public readonly Vector3 direction;
        }

        /// <summary>
        /// A shared static buffer that holds at most 128 entries. Each GetFieldEffectInfo call
        /// overwrites it, and the returned list is a copy, as in GetPassiveSkillInfo.
        /// </summary>
        static readonly FieldEffectInfo[] fieldEffectInfoBuffer = new FieldEffectInfo[128];
        static readonly List<FieldEffectInfo> emptyFieldEffectInfoList = new List<FieldEffectInfo>(0);

        public List<FieldEffectInfo> GetFieldEffectInfo()
        {
            GCHandle pinnedBuf = GCHandle.Alloc(fieldEffectInfoBuffer, GCHandleType.Pinned);
            int numFieldEffectInfo = SU_GetFieldEffectInfo(pinnedBuf.AddrOfPinnedObject(), fieldEffectInfoBuffer.Length);
            pinnedBuf.Free();
            if (numFieldEffectInfo <= 0)
                return emptyFieldEffectInfoList;
            return fieldEffectInfoBuffer.ToList().GetRange(0, numFieldEffectInfo);
        }

        public void SetVisibleRadius(float r)
        {
            // There is no isAlive check. The next Init resets the radius to the normal value.
            SU_SetVisibleRadius(r);
        }

        public void RebuildMotions()
        {
            SU_RebuildMotions();
        }

        public static bool TryGetWeaponId(SearchType searchType, out int id)
        {
            // A negative native result means not found and gives false. id still receives that
            // value, while 0 counts as a valid id.
            id = SU_GetWeaponId(searchType);
            return id >= 0;
        }

        public static bool TryGetAssetId(SearchType searchType, out int id)
        {
            id = SU_GetAssetId(searchType);
            return id >= 0;
        }

        public static bool TryGetGateWidth(int mapObjectId, out int width)
        {
            // Unlike the id lookups, a width of 0 counts as failure; only positive widths return
            // true.
            width = SU_GetGateWidth(mapObjectId);
            return width > 0;
        }
    }
}
