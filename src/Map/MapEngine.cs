/*
 * Mirrors the native plugin's per-frame map snapshot into scene objects. MapEngine is a lazily
 * created singleton that keeps FieldObject and Bullet instances in fixed arrays, where slot i
 * always belongs to element i of the map or projectile array passed to Init and Update.
 * StoreParameter gathers animation triggers, effect triggers and HP diffs between Updates, and
 * UpdateObjects hands them to each object just before that object updates. GetFieldObject builds
 * each object and registers it in the lookup tables that the query methods read and that Trash
 * clears. MapRootObject and MapRootObject3D are lazily created GameObject roots that persist
 * across scenes, and the 3D root turns grid coordinates into world coordinates by swapping y and
 * z.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map { // start: Jalsato.Service.Noraneco.Map

public class MapEngine
{
    /// <summary>
    /// Null until the first SharedInstance call, and null again after DestroyInstance, so the next
    /// SharedInstance builds a fresh engine.
    /// </summary>
    private static MapEngine instance;
    public const string FTMESH_OBJECT_NAME = "MeshObject";

    /// <summary>
    /// Slot i holds the object built from element i of the map object array. A slot is null when
    /// its entry has a negative id, was never created, or was trashed.
    /// </summary>
    public FieldObject[] FieldObjects = new FieldObject[ 1500 ];
    /// <summary>
    /// The player character whose map object id matched playerId in the latest
    /// UpdatePlayerCharacter call, or null when none matched. Every ControlCharacter query reads
    /// this field.
    /// </summary>
    private FieldObject controlCharacter;
    /// <summary>
    /// Set by GetFieldObject to the most recently created boss-flagged character or huge boss, so a
    /// later boss replaces an earlier one.
    /// </summary>
    private FieldObject targetBoss;
    /// <summary>
    /// The most recently created object whose snapshot reported IsDefenseTarget.
    /// TryGetDefenseTargetPosition reads its head position.
    /// </summary>
    private FieldObject defenseTarget;
    public Bullet[] Projectiles = new Bullet[ 50 ];
    private EffectArea effectArea = new EffectArea();
    public SpBonusPlayer spBonusPlayer = new SpBonusPlayer();
    public AutoCollectItemPlayer autoCollectItemPlayer = new AutoCollectItemPlayer();
    public bool IsBillboardSoldier;
    /// <summary>
    /// Keyed by map object id. UpdatePlayerCharacter walks this table to pick the control character
    /// and to hide every other player character.
    /// </summary>
    private Dictionary< int, FieldObject > playerCharacters = new Dictionary< int, FieldObject >();
    /// <summary>
    /// Keyed by deck index, as taken from the plugin deck when the character was created. The
    /// status, count and asset-name queries by deck slot all read this table.
    /// </summary>
    private Dictionary< int, FieldObject > playerCharactersWithDeckIndex = new Dictionary< int, FieldObject >();
    private Dictionary< int, int > playerDeckIndexToMapObjectIdTable = new Dictionary< int, int >();
    /// <summary>
    /// Objects whose animation speed SetGameSpeed and ResetGameSpeed change: enemies, huge bosses
    /// and all characters, including player characters.
    /// </summary>
    private List< FieldObject > adjustMotionSpeedObjects = new List< FieldObject >();
    /// <summary>
    /// Objects polled by HasFindPlayingAdjustMotionObject. It holds the same kinds as
    /// adjustMotionSpeedObjects except player characters, which are never added here.
    /// </summary>
    private List< FieldObject > checkMotionObjects = new List< FieldObject >();

    /// <summary>
    /// These three per-slot buffers are filled by StoreParameter between frames and passed to
    /// FieldObjects[i] by UpdateObjects. Update then clears the range it consumed.
    /// </summary>
    private uint[] storedAnimationTriggers = new uint[ 1500 ];
    private ulong[] storedEffectTriggers = new ulong[ 1500 ];
    private uint[] storedHpDiffs = new uint[ 1500 ];

    public HitManager   hitManager  = new HitManager();
    public FieldEffectManager   fieldEffectManager   = new FieldEffectManager();
    public BuffManager  buffManager = new BuffManager();
    /// <summary>
    /// Last ratio applied by SetGameSpeed. While it is 1, ResetGameSpeed skips the loop over
    /// objects.
    /// </summary>
    public float adjustRatio = 1f;

    public MapEngine()
    {
    }

    /// <summary>
    /// Creates the engine on first use and returns the same instance until DestroyInstance runs.
    /// </summary>
    public static MapEngine SharedInstance()
    {
        if ( instance == null ) {
            instance = new MapEngine();
        }
        return instance;
    }

    public static void DestroyInstance()
    {
        if ( instance != null ) {
            instance.Destroy();
            instance = null;
        }
    }

    /// <summary>
    /// Value snapshot filled from FieldObject getters. Each status call returns a new instance, so
    /// later changes to the object do not appear in an earlier status.
    /// </summary>
    public class FieldObjectStatus
    {
        public int id;
        public int hp;
        public int maxHp;
        public int hpPercent;
        public int spPercent;
        public int masterWeaponId;
        public int element;
        public uint cureHp;
        public ulong condition;
    }

    public int StageId { get; private set; }
    public int StageLoadingQueueId { get; private set; }
    public int PerformanceStageLoadingQueueId { get; private set; }

    /// <summary>
    /// Must run before the first Update. It resets the camera and clears every slot and stored
    /// buffer, so the first UpdateObjects creates each valid object through GetFieldObject. It then
    /// replaces the effect area, bonus players and the hit, field-effect and buff managers with
    /// fresh instances.
    /// </summary>
    public void Init( ref NoranecoPlugin.MapObject[] mapObject, int mapObjectSize, ref NoranecoPlugin.ProjectileObject[] projectileObjects, int projectileObjectSize, int playerId, List< NoranecoPlugin.Shape > area )
    {
        MapCamera.Instance.InitParent();
        MapCamera.Instance.SetDefaultValues();
        MapCamera.Instance.InitCameraEffect();
        // The captured texture is used only when energy saving is off and the device memory is not
        // small. Heat haze, distortion and the teardown in Destroy check the same two conditions.
        if( !Settings.SharedInstance().AllowedEnegySave() && !Jalsato.Ville.ClientCapability.IsMemorySizeSmall() ) {
            MapCamera.Instance.UseCapturedTexture();
        }

        System.Array.Clear( storedAnimationTriggers, 0, 1500 );
        System.Array.Clear( storedEffectTriggers, 0, 1500 );
        System.Array.Clear( storedHpDiffs, 0, 1500 );

        System.Array.Clear( FieldObjects, 0, 1500 );
        System.Array.Clear( Projectiles, 0, 50 );

        // FieldObjects was just cleared, so this call builds an object for every entry with a
        // non-negative id that passes the soldier and asset checks.
        UpdateObjects( ref mapObject, mapObjectSize, playerId );
        UpdateProjectiles( ref projectileObjects, projectileObjectSize );

        effectArea = new EffectArea();
        // Reading MapRootObject3D.Instance creates the 3D root if it does not exist yet, so the
        // effect area always gets a parent transform.
        effectArea.Init( MapRootObject3D.Instance.transform );
        effectArea.Update( area );

        spBonusPlayer = new SpBonusPlayer();
        autoCollectItemPlayer = new AutoCollectItemPlayer();

        hitManager = new HitManager();
        hitManager.Init();

        fieldEffectManager = new FieldEffectManager();
        fieldEffectManager.Init();

        buffManager = new BuffManager();
        buffManager.Init();

        // Called only to make sure the global effect player exists; the result is not used.
        GlobalEffectPlayer.SharedInstance();

        IsBillboardSoldier = false;

        adjustRatio = 1f;
    }

    /// <summary>
    /// True while either queued stage load is still running. Callers poll this after CreateStage
    /// until both loads finish.
    /// </summary>
    public bool IsWaittingSetup()
    {
        return SingletonMonoBehaviour<AssetLoader>.Instance.IsLoadingScene(this.StageLoadingQueueId) ||
               SingletonMonoBehaviour<AssetLoader>.Instance.IsLoadingScene(this.PerformanceStageLoadingQueueId);
    }

    /// <summary>
    /// A null info logs an error and loads nothing. A missing assetInfo logs an error and falls
    /// back to a fixed stage name, so a stage still loads.
    /// </summary>
    public void CreateStage( BattleInfo info )
    {
        if( info == null ) {
            Debug.LogError("Cannot load stage asset.");
            return;
        }

        string stage;
        if( info.assetInfo == null ) {
            Debug.LogError("Not found asset info. stage id : " + info.GetStageId());
            stage = "field_001001_001_0";
        } else {
            stage = info.assetInfo.mapName;
        }

        CreateStage( info.GetStageId(), stage, info.stageTimeZone, info.stageWeather, info.stageHeatHaze, info.IsGuildBattle() );
    }

    /// <summary>
    /// Stores the stage id and both loader queue ids. A guild battle never queues the performance
    /// stage, so its queue id stays -1.
    /// </summary>
    public void CreateStage(int id, string stageName, int timeZone, int weather, int heatHaze, bool isGuildBattle)
    {
        StageId = id;
        StageLoadingQueueId = Stage.Create(stageName, timeZone);
        PerformanceStageLoadingQueueId = -1;

        if( !isGuildBattle ) {
            PerformanceStageLoadingQueueId = Stage.CreatePerformanceStage(stageName, timeZone);
        }

        OverallEffect.SharedInstance().ChangeFilter( timeZone );
        OverallEffect.SharedInstance().SetWeather( weather );
        // The rain sound plays without looping at volume 0.5. DestroyStage stops it by the same
        // name.
        if( weather == (int)Noraneco.Master.Enum.BattleStageData.Weather.Rain ) {
            NoranecoSoundEngine.GetInstance().Play( "se_battle_weather_rain", false, 0.5f );
        }
        if( !Settings.SharedInstance().AllowedEnegySave() && !Jalsato.Ville.ClientCapability.IsMemorySizeSmall() ) {
            OverallEffect.SharedInstance().SetHeatHaze( heatHaze );
        }
    }

    /// <summary>
    /// Destroys both stages and undoes the filter, heat haze and rain sound set up by CreateStage.
    /// Heat haze is reset only under the same energy and memory check used to enable it.
    /// </summary>
    public void DestroyStage()
    {
        Stage.StageDestroy();
        Stage.PerformanceStageDestroy();

        OverallEffect.SharedInstance().ResetFilter();
        if( !Settings.SharedInstance().AllowedEnegySave() && !Jalsato.Ville.ClientCapability.IsMemorySizeSmall() ) {
            OverallEffect.SharedInstance().ResetHeatHaze();
        }
        NoranecoSoundEngine.GetInstance().Stop( "se_battle_weather_rain", false, -1f );
    }

    /// <summary>
    /// Called only through DestroyInstance. It does nothing when the game is quitting. Otherwise it
    /// releases every field object, clears both slot arrays, tears down the stage, effects and
    /// camera state, and finally destroys both scene roots.
    /// </summary>
    void Destroy()
    {
        if( GameMain.IsQuit ) { return; }

        effectArea.Destroy();
        spBonusPlayer.Destroy();
        autoCollectItemPlayer.Destroy();
        controlCharacter = null;
        foreach( FieldObject e in FieldObjects ) {
            if( e != null ) {
                // A pooled object goes back to its pool through Push instead of being destroyed.
                // Every other object is destroyed directly, without the lookup-table cleanup that
                // Trash performs.
                IPoolObject poolObject = e as IPoolObject;
                if( poolObject != null ) {
                    poolObject.Push();
                } else {
                    e.Destroy();
                }
            }
        }
        HasColorMeshModel.DestoryMeshes();
        System.Array.Clear( FieldObjects, 0, 1500 );
        System.Array.Clear( Projectiles, 0, 50 );

        DestroyStage();

        GlobalEffectPlayer.SharedInstance().Destroy();

        OverallEffect.SharedInstance().Refresh();

        // The camera may already be gone during scene teardown, so the reset runs only when an
        // instance exists.
        if( MapCamera.Instance != null ) {
            if( !Settings.SharedInstance().AllowedEnegySave() && !Jalsato.Ville.ClientCapability.IsMemorySizeSmall() ) {
                MapCamera.Instance.NotUseCapturedTexture();
            }
            MapCamera.Instance.InitParent();
            MapCamera.Instance.SetDefaultValues();
            MapCamera.Instance.InitCameraEffect();
        }

        // The roots are destroyed last because the effect area and field objects above were
        // parented under them. The next Instance access creates a new root.
        MapRootObject.DestroyInstance();
        MapRootObject3D.DestroyInstance();
    }

    /// <summary>
    /// If mapObjects is null, the whole frame is skipped, including projectiles and managers, and
    /// the stored buffers are kept for the next call. Objects update first, so controlCharacter is
    /// current before spBonusPlayer receives it.
    /// </summary>
    public void Update( ref NoranecoPlugin.MapObject[] mapObjects, int mapObjectSize, ref NoranecoPlugin.ProjectileObject[] projectileObjects, int projectileObjectSize, int playerId, List< NoranecoPlugin.HitInfo > hitInfo, List< NoranecoPlugin.FieldEffectInfo > fieldEffectInfo, List< NoranecoPlugin.BuffInfo > passiveSkillInfo, List< NoranecoPlugin.Shape > area )
    {
        if( mapObjects == null ) { return; }

        UpdateObjects( ref mapObjects, mapObjectSize, playerId );
        UpdateProjectiles( ref projectileObjects, projectileObjectSize );
        effectArea.Update( area );
        spBonusPlayer.Update( this.controlCharacter );
        autoCollectItemPlayer.Update();

        hitManager.Update( hitInfo );
        fieldEffectManager.Update( fieldEffectInfo );
        buffManager.Update( passiveSkillInfo );

        // Only the first mapObjectSize entries are cleared, because those are the slots
        // UpdateObjects consumed this frame. Slots beyond that keep their values until Init clears
        // them.
        System.Array.Clear( storedAnimationTriggers, 0, mapObjectSize );
        System.Array.Clear( storedEffectTriggers, 0, mapObjectSize );
        System.Array.Clear( storedHpDiffs, 0, mapObjectSize );
    }

    /// <summary>
    /// Syncs each slot with its snapshot entry. A negative id trashes the slot, the soldier flag
    /// check may skip or trash it, an empty slot is created from its asset type, and each surviving
    /// object receives its stored parameters and then its new data.
    /// </summary>
    private void UpdateObjects( ref NoranecoPlugin.MapObject[] objects, int objectSize, int playerId )
    {
        if( objects == null ) { return; }

        for( int i = 0; i < objectSize; ++i ) {
            // A negative id marks an empty snapshot slot, so any object left in that slot is
            // released.
            if( objects[i].id < 0 ) {
                if( FieldObjects[i] != null ) {
                    Trash( FieldObjects[i] );
                    FieldObjects[i] = null;
                }
                continue;
            }

            // When bit 0 of typeSpecific is clear, a live soldier is trashed and an uncreated
            // soldier is skipped; other types fall through unchanged. For example, 0x02 removes a
            // soldier, while 0x03 keeps it.
            if( (objects[i].typeSpecific & 0x01) == 0 ) {
                if( FieldObjects[i] != null ) {
                    if( FieldObjects[i].GetFieldObjectType() == Noraneco.Master.Asset.Type.SOLDIER ) {
                        Trash( FieldObjects[i] );
                        FieldObjects[i] = null;
                        continue;
                    }
                } else {
                    if( Noraneco.Master.MasterAsset.GetObjectTypeById( objects[i].assetId ) == Noraneco.Master.Asset.Type.SOLDIER ) {
                        continue;
                    }
                }
            }

            Noraneco.Master.Asset.Type objectType = Noraneco.Master.MasterAsset.GetObjectTypeById(objects[i].assetId);
            if( FieldObjects[i] == null ) {
                // An unknown asset id leaves the slot null and logs a warning. The same entry is
                // tried again on every later frame.
                if( objectType == Noraneco.Master.Asset.Type.NON_FIELD_OBJECT ) {
                    Debug.LogWarning( "Not found asset id. AssetID is " + objects[i].assetId + ". id is " + objects[i].id );
                    continue;
                }

                // GetFieldObject returns null only for types without a case, and it registers the
                // new object in the lookup tables. It must therefore run once per slot creation.
                FieldObject obj = GetFieldObject( objectType, ref objects[i] );
                if( obj == null ) {
                    Debug.LogError( "No ObjectType. ID = " + objects[i].id + ". FieldObjectId " + objects[i].assetId + ". type " + objectType );
                    continue;
                }
                obj.Init( ref objects[i] );
                FieldObjects[i] = obj;
                if( objects[i].IsDefenseTarget() ) {
                    defenseTarget = obj;
                }
            }
            // The stored values must be set before Update so that this frame's Update sees every
            // trigger gathered since the last frame.
            FieldObjects[i].SetStoredParameters( storedHpDiffs[i], storedAnimationTriggers[i], storedEffectTriggers[i] );
            FieldObjects[i].Update(ref objects[i]);
        }
        // Runs after every slot is processed, so characters created this frame can already become
        // the control character.
        UpdatePlayerCharacter(playerId);
    }

    /// <summary>
    /// Factory that maps each asset type to its FieldObject subclass. As a side effect it adds
    /// enemies, huge bosses and characters to the motion lists, and it records bosses and player
    /// characters in the lookup fields.
    /// </summary>
    private FieldObject GetFieldObject( Noraneco.Master.Asset.Type type, ref NoranecoPlugin.MapObject obj )
    {
        FieldObject field;
        switch( type ) {

        case Noraneco.Master.Asset.Type.ITEM:
            field = new Item();
            break;

        case Noraneco.Master.Asset.Type.AUTO_COLLECT_ITEM:
        case Noraneco.Master.Asset.Type.AUTO_COLLECT_ITEM2:
            field = new AutoCollectItem();
            break;

        case Noraneco.Master.Asset.Type.OBSTACLE:
            field = new Obstacle();
            break;

        case Noraneco.Master.Asset.Type.ITEM_BOX:
            field = new ItemBox();
            break;

        case Noraneco.Master.Asset.Type.PIPE_TRAP:
            field = new PipeTrap();
            break;

        case Noraneco.Master.Asset.Type.WIRE_TRAP:
            field = new WireTrap();
            break;

        case Noraneco.Master.Asset.Type.BOMB_TRAP:
            field = new Bomb();
            break;

        case Noraneco.Master.Asset.Type.SPIKE_TRAP:
            field = new SpikeTrap();
            break;

        case Noraneco.Master.Asset.Type.GATE:
            field = new Gate();
            break;

        case Noraneco.Master.Asset.Type.SPAWN_POINT:
            field = new SpawnPoint();
            break;

        case Noraneco.Master.Asset.Type.TURRET:
            field = new Turret();
            break;

        case Noraneco.Master.Asset.Type.ARTILLERY:
            field = new Artillery();
            break;

        case Noraneco.Master.Asset.Type.ENEMY_POWER:
        case Noraneco.Master.Asset.Type.ENEMY_ARMOR:
        case Noraneco.Master.Asset.Type.ENEMY_SPEED:
        case Noraneco.Master.Asset.Type.ENEMY_RANGE:
        case Noraneco.Master.Asset.Type.ENEMY_SUPPORT:
        case Noraneco.Master.Asset.Type.ENEMY_DEBUFF:
            // The six enemy kinds share one class, and the asset type passed here tells them
            // apart.
            field = new StrongEnemy(type);
            adjustMotionSpeedObjects.Add(field);
            checkMotionObjects.Add(field);
            break;

        case Noraneco.Master.Asset.Type.SOLDIER:
            field = new Soldier();
            break;

        // Player characters are also indexed by deck slot for the interface; registering the
        // same deck index again replaces the earlier entry in the index table.
        case Noraneco.Master.Asset.Type.CHARACTER:
            field = null;
            if( obj.IsPlayersCharacter() ) {
                field = new PlayerCharacter();
                playerCharacters[ obj.id ] = field;
                NoranecoPlugin.Deck deck = new NoranecoPlugin.Deck();
                NoranecoPlugin.GetDeck( ref deck );
                int deckIndex = deck.IndexOf( obj.id );
                playerDeckIndexToMapObjectIdTable[ deckIndex ] = obj.id;
                playerCharactersWithDeckIndex[ deckIndex ] = field;
            } else {
                field = new Character3D();
                // Only boss-flagged non-player characters become targetBoss. Ordinary non-player
                // characters are added only to the motion lists.
                if( obj.IsBoss() ) {
                    targetBoss = field;
                }
                checkMotionObjects.Add( field );
            }
            adjustMotionSpeedObjects.Add( field );
            break;

        case Noraneco.Master.Asset.Type.HUGE_BOSS_BIRD:
        case Noraneco.Master.Asset.Type.HUGE_BOSS_GORILLA:
        case Noraneco.Master.Asset.Type.HUGE_BOSS_TURTLE:
        case Noraneco.Master.Asset.Type.HUGE_BOSS_SPIDER:
            field = new HugeBossBase();
            targetBoss = field;
            adjustMotionSpeedObjects.Add(field);
            checkMotionObjects.Add(field);
            break;

        default:
            // A null result makes UpdateObjects log an error and skip the slot for this frame.
            field = null;
            break;
        }

        return field;
    }

    /// <summary>
    /// Shows the player character keyed by playerId and calls Disappear on every other one on each
    /// call. Appear runs only when the control character changes, and then the screen distortion
    /// follows that character's confuse state.
    /// </summary>
    private void UpdatePlayerCharacter( int playerId )
    {
        bool hasControlCharacter = false;
        foreach( KeyValuePair< int,FieldObject > player in playerCharacters ) {
            if( player.Key == playerId ) {
                if( controlCharacter != player.Value ) {
                    (player.Value as Character3D).Appear();
                    controlCharacter = player.Value;
                }
                hasControlCharacter = true;
            } else {
                (player.Value as Character3D).Disappear();
            }
        }

        // When playerId matches no registered character, the control character is cleared, and
        // every ControlCharacter query then reports none.
        if( !hasControlCharacter ) {
            controlCharacter = null;
        }

        // Distortion is left untouched while energy saving is on, memory is small, no
        // OverallEffect exists, or a battle performance is playing.
        if( !Settings.SharedInstance().AllowedEnegySave() &&
            !Jalsato.Ville.ClientCapability.IsMemorySizeSmall() &&
            OverallEffect.ExistsInstance() &&
            !OverallEffect.SharedInstance().IsPlayingBattlePerformance ) {
            if( this.controlCharacter != null && this.controlCharacter.EnableConfuse() ) {
                OverallEffect.SharedInstance().PlayDistortion();
            } else {
                OverallEffect.SharedInstance().StopDistortion();
            }
        }
    }

    /// <summary>
    /// Keeps Projectiles in step with the snapshot slot by slot. A negative id only drops the
    /// reference, and an empty slot gets a new Bullet, which is initialised once and then updated
    /// every frame.
    /// </summary>
    private void UpdateProjectiles( ref NoranecoPlugin.ProjectileObject[] objects, int objectSize )
    {
        if( objects == null ) { return; }

        for( int i = 0; i < objectSize; ++i ) {
            if( objects[i].id < 0 ) {
                Projectiles[i] = null;
                continue;
            }
            if( Projectiles[i] == null ) {
                Bullet bullet = new Bullet();
                bullet.Init(ref objects[i]);
                Projectiles[i] = bullet;
            }
            Projectiles[i].Update(ref objects[i]);
        }
    }

    /// <summary>
    /// Called between Updates, possibly several times, to gather per-slot data. Triggers are ORed,
    /// so a trigger from any call survives until Update clears it. For example, 0x1 then 0x4 gives
    /// 0x5. Returns true if any player character with a nonzero typeSpecific is in WaitSkill.
    /// </summary>
    public bool StoreParameter( ref NoranecoPlugin.MapObject[] objects, int objectSize )
    {
        if( objects == null ) { return false; }

        bool playedSkill = false;
        for (int i = 0; i < objectSize; ++i) {
            // An empty slot drops whatever was gathered for it, so a new object in that slot
            // starts with nothing stored.
            if( objects[i].id < 0 ) {
                storedAnimationTriggers[i] = 0;
                storedEffectTriggers[i] = 0;
                storedHpDiffs[i] = 0;
                continue;
            }
            if( !playedSkill && objects[i].IsPlayersCharacter() && objects[i].typeSpecific != 0 ) {
                playedSkill = objects[i].animation == NoranecoPlugin.Animation.WaitSkill;
            }
            storedAnimationTriggers[i] |= objects[i].animationTrigger;
            storedEffectTriggers[i] |= objects[i].effectTrigger;
            // Only the first HP diff entry is kept, and a later call overwrites an earlier one
            // rather than adding to it.
            if( objects[i].typeSpecific != 0 && objects[i].hpDiffNum > 0 ) {
                storedHpDiffs[i] = objects[i].HpDiffAt( 0 );
            }
        }

        return playedSkill;
    }

    /// <summary>
    /// Releases one object. A pooled object is only pushed back, and all its references stay as
    /// they are. Any other object is cleared from the control and boss fields, the player table and
    /// both motion lists, and is then destroyed.
    /// </summary>
    protected void Trash(FieldObject garbage)
    {
        IPoolObject poolObject = garbage as IPoolObject;
        if( poolObject != null )
        {
            poolObject.Push();
        }
        else
        {
            if ( playerCharacters.ContainsValue(garbage) &&
                (controlCharacter == garbage) )
            {
                controlCharacter = null;
            }
            else if( targetBoss == garbage ) {
                targetBoss = null;
            }
            // The matching keys are copied with ToList first, because removing from a Dictionary
            // while enumerating it throws.
            foreach( int key in playerCharacters.Where( p => p.Value == garbage ).Select( p => p.Key ).ToList() ) {
                playerCharacters.Remove( key );
            }
            if( adjustMotionSpeedObjects.Contains(garbage) ) {
                adjustMotionSpeedObjects.Remove(garbage);
            }
            if( checkMotionObjects.Contains( garbage ) ) {
                checkMotionObjects.Remove( garbage );
            }
            garbage.Destroy();
        }
    }

    public bool GetControlCharacterPosition( ref Vector3 position )
    {
        bool result = false;
        if( controlCharacter != null ) {
            position = controlCharacter.GetGameObject().transform.position;
            result = true;
        }
        return result;
    }

    public bool GetControlCharacterDirection( ref Vector3 direction )
    {
        bool result = false;
        if( controlCharacter != null ) {
            // Returns the character's previous direction, not its transform rotation.
            direction = (controlCharacter as Character3D).prevDirection;
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Turns the control character's previous direction into a rotation with LookRotation. When
    /// there is no control character, q is left unchanged and the method returns false.
    /// </summary>
    public bool GetControlCharacterQuaternion( ref Quaternion q )
    {
        Vector3 direction = Vector3.left;
        if ( !GetControlCharacterDirection( ref direction ) ) { return false; }
        q = Quaternion.LookRotation( direction );
        return true;
    }

    public bool IsControlCharacter( FieldObject obj )
    {
        return ( obj == controlCharacter );
    }

    public bool TryGetControlCharacter( out FieldObject chara )
    {
        chara = controlCharacter;
        return chara != null;
    }

    /// <summary>
    /// Also returns false when the control character exists but has no GameObject.
    /// </summary>
    public bool TryGetControlCharacter( out GameObject chara )
    {
        chara = null;
        if( controlCharacter != null ) {
            chara = controlCharacter.GetGameObject();
        }
        return chara != null;
    }

    /// <summary>
    /// mapObjectId is the slot index, the same index the snapshot array uses. Out-of-range and
    /// negative ids return false instead of throwing.
    /// </summary>
    public bool TryGetFieldGameObject( int mapObjectId, out GameObject obj)
    {
        obj = null;
        if( FieldObjects != null && mapObjectId >= 0 && FieldObjects.Length > mapObjectId && FieldObjects[ mapObjectId ] != null ) {
            obj = FieldObjects[ mapObjectId ].GetGameObject();
            if( obj != null ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// An empty asset name counts as not found.
    /// </summary>
    public bool TryGetAssetNameByMapObjectId( int mapObjectId, out string assetName )
    {
        assetName = null;
        if( FieldObjects != null && mapObjectId >= 0 && FieldObjects.Length > mapObjectId && FieldObjects[ mapObjectId ] != null ) {
            assetName = FieldObjects[ mapObjectId ].GetAssetName();
            if( !string.IsNullOrEmpty( assetName ) ) {
                return true;
            }
        }
        return false;
    }

    public bool TryGetAssetNameByDeckIndex( int deckIndex, out string assetName )
    {
        assetName = null;
        FieldObject obj;
        if( playerCharactersWithDeckIndex.TryGetValue( deckIndex, out obj ) && obj != null ) {
            assetName = obj.GetAssetName();
            if( !string.IsNullOrEmpty( assetName ) ) {
                return true;
            }
        }
        return false;
    }

    public bool IsControlCharacterFear()
    {
        if( controlCharacter == null ) {
            return false;
        }
        return controlCharacter.IsFear();
    }

    public int GetCoolDownTimeOfControlCharacter( int index )
    {
        if( controlCharacter == null ) {
            return -1;
        }

        return controlCharacter.GetCoolDownTime( index );
    }

    public bool HasControlCharacterSpecialAttack( int index )
    {
        if( controlCharacter == null ) {
            return false;
        }

        return controlCharacter.HasSpecialAttack( index );
    }

    /// <summary>
    /// Ready means an SP percent of 100 or more. Without a control character the result is false.
    /// </summary>
    public bool IsControlCharactersSkillReady()
    {
        int skillPercent = 0;
        if( TryGetSpPercentOfControlCharacter( out skillPercent ) ) {
            if( skillPercent >= 100 ) {
                return true;
            }
        }
        return false;
    }

    public bool TryGetSpPercentOfControlCharacter( out int spPercent )
    {
        spPercent = 0;

        bool ret = false;
        if( controlCharacter != null ) {
            spPercent = controlCharacter.GetSpPercent();
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Looks the character up by deck slot and copies its current values into a new status object.
    /// Returns false with a null status when the slot has no character.
    /// </summary>
    public bool TryGetPlayerCharacterStatusByDeckIndex( int deckIndex, out FieldObjectStatus status )
    {
        status = null;

        bool ret = false;
        FieldObject character;
        if( playerCharactersWithDeckIndex.TryGetValue( deckIndex, out character ) && character != null ) {
            status = new FieldObjectStatus();
            status.id               = character.GetAssetId();
            status.hp               = character.GetHp();
            status.cureHp           = character.GetCureHp();
            status.maxHp            = character.GetMaxHp();
            status.hpPercent        = character.GetHpPercent();
            status.spPercent        = character.GetSpPercent();
            status.masterWeaponId   = character.GetMasterWeaponId();
            status.element          = character.GetElement();
            status.condition        = character.GetConditionState();
            ret = true;
        }
        return ret;
    }

    public bool TryGetBossStatus( out FieldObjectStatus status )
    {
        status = null;
        bool ret = false;
        if( targetBoss != null ) {
            status = new FieldObjectStatus();
            status.id               = targetBoss.GetAssetId();
            status.hp               = targetBoss.GetHp();
            status.maxHp            = targetBoss.GetMaxHp();
            status.cureHp           = targetBoss.GetCureHp();
            status.hpPercent        = targetBoss.GetHpPercent();
            status.spPercent        = targetBoss.GetSpPercent();
            status.masterWeaponId   = targetBoss.GetMasterWeaponId();
            status.element          = targetBoss.GetElement();
            status.condition        = targetBoss.GetConditionState();
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// The check is negated. It returns true when the deck slot has no entry, a null entry, or an
    /// HP percent of 0 or less. For example, a character at 35% gives false.
    /// </summary>
    public bool ExistsPlayerCharacterByDeckIndex( int deckIndex )
    {
        FieldObject character;
        return !( playerCharactersWithDeckIndex.TryGetValue( deckIndex, out character ) && character != null && (character.GetHpPercent() > 0) );
    }

    public bool TryGetBossHpPercent( out int percent )
    {
        // The out value stays at 100 when there is no boss, and the return value is false.
        percent = 100; // default;
        bool ret = false;
        if( targetBoss != null ) {
            percent = targetBoss.GetHpPercent();
            ret = true;
        }
        return ret;
    }

    /// <summary>
    /// Starts from the number of deck slots and subtracts each character at 0% HP or less. Null
    /// entries still count. For example, 3 slots with one character at 0% gives 2.
    /// </summary>
    public int GetPlayerCharacterCount()
    {
        int count = playerCharactersWithDeckIndex.Count;
        FieldObject character;
        foreach( int key in playerCharactersWithDeckIndex.Keys ) {
            if( playerCharactersWithDeckIndex.TryGetValue( key, out character ) && character != null && character.GetHpPercent() <= 0 ) {
                count--;
            }
        }
        return count;
    }

    /// <summary>
    /// True when every other registered player character has HP 0 or less; the HP of the given
    /// character is not checked. It is also true when no other player character is registered.
    /// </summary>
    public bool IsLastDeadPlayer( int mapObjectId )
    {
        if( playerCharacters == null ) {
            return false;
        }

        foreach ( KeyValuePair< int, FieldObject > player in playerCharacters ) {

            if( player.Key == mapObjectId ) {
                continue;
            }

            if ( player.Value.GetHp() > 0 ) {
                return false;
            }
        }

        return true;
    }

    public bool IsPlayerCharacter( int mapObjectId )
    {
        if ( playerCharacters == null ) {
            return false;
        }
        return playerCharacters.ContainsKey( mapObjectId );
    }

    /// <summary>
    /// Two lookups: deck index to map object id, then map object id to the buff manager's list.
    /// Failing either one returns false with a null list.
    /// </summary>
    public bool TryGetPlayerCharactersBuffListByDeckIndex( int deckIndex, out HashSet< int > buffList )
    {
        buffList = null;
        int mapObjectId = 0;
        if( buffManager == null ||
            !playerDeckIndexToMapObjectIdTable.TryGetValue( deckIndex, out mapObjectId ) ||
            !buffManager.TryGetPlayerBuffList( mapObjectId, out buffList ) ) {
            return false;
        }

        return true;
    }

    public Color GetBuffUITextColor( int key )
    {
        return ( buffManager != null ? buffManager.GetUITextColor( key ) : Color.white );
    }

    /// <summary>
    /// Fails when there is no defense target, no model, or no head part. On success, pos is the
    /// head's world position.
    /// </summary>
    public bool TryGetDefenseTargetPosition( out UnityEngine.Vector3 pos )
    {
        pos = UnityEngine.Vector3.zero;
        if ( defenseTarget == null ||
             defenseTarget.GetModel() == null ||
             defenseTarget.GetModel().GetPartsObject( EffectParameter.PlayPartsId.Head ) == null ) {
            return false;
        }
        pos = defenseTarget.GetModel().GetPartsObject( EffectParameter.PlayPartsId.Head ).transform.position;
        return true;
    }

    public bool IsPlayerAttacking()
    {
        if( controlCharacter == null ) {
            return false;
        }

        return controlCharacter.IsPlayAttackMotion();
    }

    public bool IsPlayerDodging()
    {
        if( controlCharacter == null ) {
            return false;
        }

        return controlCharacter.IsPlayDodgeMotion();
    }

    /// <summary>
    /// Player characters are never in checkMotionObjects, so their motions do not affect this
    /// result.
    /// </summary>
    public bool HasFindPlayingAdjustMotionObject()
    {
        if( checkMotionObjects == null || checkMotionObjects.Count <= 0 ) {
            return false;
        }

        foreach( FieldObject obj in checkMotionObjects ) {
            if( obj.IsPlayAdjustMotion() ) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With no registered objects, the method returns before storing ratio, so adjustRatio keeps
    /// its previous value.
    /// </summary>
    public void SetGameSpeed( float ratio )
    {
        if( adjustMotionSpeedObjects == null || adjustMotionSpeedObjects.Count <= 0 ) {
            return;
        }

        foreach( FieldObject obj in adjustMotionSpeedObjects ) {
            obj.ChangeMotionSpeedRatio( ratio );
        }
        this.adjustRatio = ratio;
    }

    /// <summary>
    /// Skipped when nothing is registered or the ratio is already 1. Otherwise every object is
    /// reset and the ratio returns to 1.
    /// </summary>
    public void ResetGameSpeed()
    {
        if( adjustMotionSpeedObjects == null || adjustMotionSpeedObjects.Count <= 0 || adjustRatio == 1f ) {
            return;
        }

        foreach( FieldObject obj in adjustMotionSpeedObjects ) {
            obj.ResetMotionSpeedRatio();
        }
        this.adjustRatio = 1f;
    }

    /// <summary>
    /// Uses the same slot-index bounds check as TryGetFieldGameObject, and returns false when the
    /// object has no voice player.
    /// </summary>
    public bool TryGetVoicePlayer( int mapObjectId, out Jalsato.Service.Noraneco.Sound.VoicePlayer vPlayer )
    {
        vPlayer = null;
        if( mapObjectId >=0 && FieldObjects != null && FieldObjects.Length > mapObjectId && FieldObjects[ mapObjectId ] != null ) {
            vPlayer = FieldObjects[ mapObjectId ].GetVoicePlayer();
            return ( vPlayer != null );
        }
        return false;
    }
}

} // end: Jalsato.Service.Noraneco.Map


namespace Jalsato.Service.Noraneco.Map {

// it is singleton class
public class MapRootObject : MonoBehaviour
{
    private static MapRootObject sInst = null;
    /// <summary>
    /// Creates the "MapRoot" GameObject with a fixed rotation, position and uniform scale.
    /// AddComponent runs Awake immediately, which makes the root persistent and active.
    /// </summary>
    public static MapRootObject    Instance
    {
        get
        {
            // sInst == null is possible even if inst has instanciated, because when reinit activity(game scene, result scene) inst destoryed
            if( sInst == null ) {
                GameObject obj = new GameObject( "MapRoot" );

                obj.transform.localEulerAngles = new Vector3( 28f, 45f, 0f );
                obj.transform.localPosition    = new Vector3( 0f, -0.225f, 0f );
                obj.transform.localScale       = new Vector3( 3.6985626f, 3.6985626f, 3.6985626f );
                sInst = obj.AddComponent<MapRootObject>();
            }

            return sInst;
        }
    }

    /// <summary>
    /// Destroys the root's GameObject and clears the reference, so the next Instance access builds
    /// a new root.
    /// </summary>
    public static void DestroyInstance()
    {
        if( sInst != null ) {
            Destroy( sInst.gameObject );
            sInst = null;
        }
    }

    /// <summary>
    /// DontDestroyOnLoad keeps the root across scene loads, so only DestroyInstance removes it.
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad( gameObject );
        Init();
    }

    void Init()
    {
        Appear();
    }

    /// <summary>
    /// Changes the active state only when it differs, so repeated calls have no effect.
    /// </summary>
    public void Appear()
    {
        if( gameObject != null && !gameObject.activeSelf ) {
            gameObject.SetActive( true );
        }
    }

    public void Disapper()
    {
        if( gameObject != null && gameObject.activeSelf ) {
            gameObject.SetActive( false );
        }
    }

    public bool IsActive()
    {
        return ( gameObject == null ? false : gameObject.activeSelf );
    }
}


// it is singleton class
public class MapRootObject3D : MonoBehaviour
{
    /// <summary>
    /// Render queue values for map objects. Unity draws materials with a lower queue earlier, and
    /// FTMesh and GateEffect share the same value.
    /// </summary>
    public enum RenderQueueMaster
    {
        SpawnPoint      = 1008,
        GroundBuilding  = 1009,
        SpawnPointCircle = 1010,

        AmbientColor    = 2300,
        Building        = 2410,
        Turret          = 2411,
        Artillery       = 2412,
        Pipe            = 2413,
        Bomb            = 2414,
        WireTrap        = 2415,
        ItemBox         = 2416,
        Obstacle        = 2417,
        Gate            = 2418,
        Normal          = 2500,
        FTMesh          = 3050,
        GateEffect      = 3050,
        Fadeout         = 3051,
        PostEffect      = 3500,
    }

    private static MapRootObject3D sInst = null;
    /// <summary>
    /// Creates the "MapRoot3D" GameObject and sets its uniform scale from GetGridToWorldRatio.
    /// Awake then makes it persistent.
    /// </summary>
    public static MapRootObject3D    Instance
    {
        get
        {
            // sInst == null is possible even if inst has instanciated,
            // because when reinit activity(game scene, result scene) inst destoryed
            if( sInst == null ) {
                GameObject obj = new GameObject( "MapRoot3D" );
                sInst = obj.AddComponent<MapRootObject3D>();
                float scale = GetGridToWorldRatio();
                sInst.transform.localScale = new UnityEngine.Vector3( scale,scale,scale );
            }
            return sInst;
        }
    }

    /// <summary>
    /// The object is deactivated before Destroy because Unity removes destroyed objects only at the
    /// end of the frame, and deactivating hides it at once.
    /// </summary>
    public static void DestroyInstance()
    {
        if( sInst != null && sInst.gameObject != null ) { // this 3d objects children are managered by pool
            sInst.gameObject.SetActive(false);
            Destroy( sInst.gameObject );
            sInst = null;
        }
    }

    /// <summary>
    /// With a ratio of 1, the conversions below only swap the y and z axes.
    /// </summary>
    public static float GetGridToWorldRatio()
    {
        return 1.0f;
    }

    /// <summary>
    /// Unlike GridToWorldPosition, this sets the local position and does not apply the
    /// grid-to-world ratio.
    /// </summary>
    public void PlaceObject( GameObject gameObject, Vector3 gridPos )
    {
        // gird coordinate(x, y, z) -> world coordinate(x, z, y)
        gameObject.transform.localPosition = new Vector3( gridPos.x, gridPos.z, gridPos.y );
    }

    public static UnityEngine.Vector3    GridToWorldPosition( UnityEngine.Vector3 grid )
    {
        return GridToWorldPosition( grid.x, grid.y, grid.z );
    }

    /// <summary>
    /// Grid y becomes world z and grid z becomes world y. For example, grid (2, 5, 7) maps to world
    /// (2, 7, 5).
    /// </summary>
    public static UnityEngine.Vector3    GridToWorldPosition( float gridX, float gridY, float gridZ )
    {
        return new UnityEngine.Vector3( gridX, gridZ, gridY ) * MapRootObject3D.GetGridToWorldRatio();
    }

    /// <summary>
    /// Inverse of GridToWorldPosition, because the swap undoes itself. For example, world (2, 7, 5)
    /// maps back to grid (2, 5, 7).
    /// </summary>
    public static UnityEngine.Vector3    WorldToGridPosition( float x, float y, float z )
    {
        return new UnityEngine.Vector3( x, z, y ) / MapRootObject3D.GetGridToWorldRatio();
    }

    void Awake()
    {
        DontDestroyOnLoad( gameObject );
    }

    /// <summary>
    /// Acts on the GameObject passed in, not on the root, and changes its state only when it
    /// differs.
    /// </summary>
    public void Appear( GameObject gameObject )
    {
        if( gameObject != null && !gameObject.activeSelf ) {
            gameObject.SetActive( true );
        }
    }

    public void Disappear( GameObject gameObject )
    {
        if( gameObject != null && gameObject.activeSelf ) {
            gameObject.SetActive( false );
        }
    }
}

} // end: Jalsato.Service.Noraneco.Map
