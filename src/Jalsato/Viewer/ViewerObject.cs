/*
 * Drives one previewable object in an asset viewer. It loads candidate prefabs and weapons from
 * the asset bundle folders, then builds one of five kinds of object from the selected entry: a 2D
 * mesh character, or a 3D character, strong enemy, building or huge boss. Motion, attack, skill
 * and damage commands are forwarded to whichever model was built. SetupAssets must run before Init
 * for 3D assets, because Init indexes the lists it fills. Update compares the public settings with
 * the values copied at the last Init and rebuilds the object when they differ or when a Change
 * method requests it. Each frame it also places the object on the grid, shows the attack area
 * marker and turns the object toward its target.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

using Jalsato.Service;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Map;
using static Jalsato.Service.Noraneco.NoranecoPlugin;
using static Jalsato.Service.Noraneco.Sound.SoundUtility;
using System.IO;

namespace Jalsato.Viewer
{
  /// <summary>
  /// Init leaves exactly one of meshCharacter, charaModel, buildingModel and superBoss non-null,
  /// and the command methods pick their branch by testing those fields in turn. The model property
  /// points at that same instance through the shared effect interface.
  /// </summary>
  public class ViewerObject : MonoBehaviour
  {
    #region public

    /// <summary>
    /// Root built by Init: a new empty parent under MapRootObject3D for 3D assets, or the mesh
    /// character's own object for 2D assets. Its name is the prefab name, which the prefix checks
    /// in this class read.
    /// </summary>
    public GameObject playGameObject { get; private set; }
    public IHasEffectModel model { get; private set; }
    /// <summary>
    /// Position in grid units. Update places the object at this point each frame, and MoveOffset
    /// shifts its x and y.
    /// </summary>
    public Vector3 GridPosition;

    public ViewerObject Target;
    /// <summary>
    /// Copied from Target.GridPosition every frame while Target is set, so it only needs to be set
    /// by hand when there is no target.
    /// </summary>
    public Vector3 TargetGridPosition;
    public GameObject AttackHitEffect;
    /// <summary>
    /// Per-attack delays in seconds before Hit runs, indexed by attack number minus one. An attack
    /// whose index falls outside the list gets no delay.
    /// </summary>
    public List<float> HitEffectDelayList;

    public float MotionEffectRadius = 1f;
    public bool IsRangeAttack = false;
    public Weapon.Category WeaponCategory = Weapon.Category.LargeSword;
    /// <summary>
    /// Whenever a weapon is chosen, SkillEffectId and SpecialEffectId are rebuilt from these motion
    /// ids: the skill effect is the skill motion times 10, and the special effect is the special
    /// motion times 100.
    /// </summary>
    public int SkillMotionId = 10000;
    public int SkillEffectId = 100000;
    public int SpecialMotionId = 12000;
    public int SpecialEffectId = 120000;
    public float ChargeDuration = 0.5f;
    public bool isPlayerCharacter = true;
    public float HitEffectRadius = 1f;
    public float BulletSpeed = 1f;
    public int BulletOrbit = 0;
    public bool BulletIsHoming = false;
    public float BombWaveDuration = 3f;

    public bool Is2DAsset = false;
    /// <summary>
    /// is2DAsset, hasWeapon and playLwfName hold the Is2DAsset, HasWeapon and LwfName values used
    /// by the last Init. Update rebuilds the object when the public fields drift from them.
    /// </summary>
    private bool is2DAsset;
    public FieldObjectLwfNames LwfName = FieldObjectLwfNames.eny_0_001_001;
    private FieldObjectLwfNames playLwfName;

    public bool HasWeapon = true;
    private bool hasWeapon;
    /// <summary>
    /// Prefab and weapon to select first. SetupAssets matches them by name against the loaded
    /// lists.
    /// </summary>
    public GameObject DefaultObject = null;
    public GameObject DefaultWeapon = null;
    /// <summary>
    /// Passed to GateModel.InitGateLength when the selected building is a gate. It is read only
    /// during Init.
    /// </summary>
    public float gateLength = 6f;

    /// <summary>
    /// Category tags used by GetAssets and AddAssets. All weapon categories share the Weapons
    /// folder.
    /// </summary>
    public enum AssetCategory
    {
      Character,
      StrongEnemy,
      Building,
      Weapon,
      Stage,
      SuperBoss,
      LargeSword,
      Hammer,
      DoubleSword,
      Knuckle,
    }
    /// <summary>
    /// Element values are cast to int for SetElementType. None is used when equipping weapons so
    /// that the weapon does not change the model's element.
    /// </summary>
    public enum ElementType
    {
      None,
      Fire,
      Water,
      Thunder,
      Plant,
      Light,
      Dark,
    }
    /// <summary>
    /// Current 8-way facing, passed as an int to every directional motion. For 2D assets Update
    /// recomputes it from the target angle, and prevDirection keeps the last value so a change can
    /// be detected.
    /// </summary>
    private MeshFieldObject.DirectionType direction = MeshFieldObject.DirectionType.FFL;
    private MeshFieldObject.DirectionType prevDirection = MeshFieldObject.DirectionType.FFL;


    #endregion public

    #region private

    private List<GameObject> allWeapons;
    /// <summary>
    /// Prefabs from all four model folders in a fixed order: characters, strong enemies, buildings,
    /// then huge bosses. playPrefabNumber indexes this list.
    /// </summary>
    private List<Tuple<AssetCategory, GameObject>> allPrefabs;
    /// <summary>
    /// Index into allWeapons of the equipped weapon. The weapon Change methods wrap it around at
    /// both ends.
    /// </summary>
    private int playWeaponPrefabNumber;
    private int playPrefabNumber;

    /// <summary>
    /// CharacterModelParameter assets, keyed by the character prefab name with the _param suffix
    /// removed. This lets Init and ChangeDynamicBone look them up by object name.
    /// </summary>
    private Dictionary<string, CharacterModelParameter> charaModelParams = new Dictionary<string, CharacterModelParameter>();
    private EffectAreaObject effectAreaObject;
    public ShapeType attackAreaShape = ShapeType.Rectangle;
    public float attackAreaHalfWidth = 2f;
    public float attackAreaHalfHeight = 2f;
    public float attackAreaRadius = 2f;
    public float attackAreaAngle = 180f;
    /// <summary>
    /// Per-frame grid offsets, each consumed one per Update. movePositionInfo shifts the object and
    /// attackAreaInfo places the attack range marker. Both are cleared when a skill or special
    /// attack starts, and again by ResetState.
    /// </summary>
    private Queue<Vector3> movePositionInfo = new Queue<Vector3>();
    private Queue<Vector3> attackAreaInfo = new Queue<Vector3>();

    public GameObject object3D;
    private MeshFieldObject meshCharacter;
    private BuildingModel buildingModel;
    private HumanModel charaModel;
    /// <summary>
    /// 大型ボスモデル
    /// </summary>
    private HugeBossModel superBoss;

    /// <summary>
    /// isPlay stays false until the first Init, so Update does nothing before then. isUpdate is a
    /// one-shot request from ChangeModel and ChangeModelCategory to rebuild on the next Update.
    /// </summary>
    private bool isPlay = false;
    private bool isUpdate = false;
    private IEnumerator coroutine;
    /// <summary>
    /// Sentinel direction that a real aim vector is not expected to equal. It makes sure the first
    /// cannon or turret turn after Init is never skipped by the unchanged-direction check.
    /// </summary>
    private Vector3 prevBuildingDirection = new Vector3(999f, 999f, 999f);

    /// <summary>
    /// Seconds left in which a cannon keeps its firing pose. AttackCommon sets it to 1 and Update
    /// subtracts deltaTime; while it is above zero, rotateCannon does not call Rotation.
    /// </summary>
    private float buildingAttackDuration = 0f;

    /// <summary>
    /// フィールドオブジェクトのタイプ
    /// </summary>
    public enum FieldObjectLwfNames
    {
      /// <summary>
      /// MIN and MAX bracket the usable values 0 to 9, so ChangeModel can detect stepping past
      /// either end.
      /// </summary>
      MIN = -1,
      /// <summary>
      /// 敵 炎_短剣 通常
      /// </summary>
      eny_0_001_001,
      /// <summary>
      /// 敵 水_ロープ 通常
      /// </summary>
      eny_1_001_001,
      /// <summary>
      /// 敵 雷_剣 通常
      /// </summary>
      eny_2_001_001,
      /// <summary>
      /// 敵 緑_弓 通常
      /// </summary>
      eny_3_001_001,
      /// <summary>
      /// 敵 ナルギス 通常
      /// </summary>
      eny_4_001_001,
      /// <summary>
      /// 飛行形態
      /// </summary>
      eny_0_002_001,
      /// <summary>
      /// ロープ
      /// </summary>
      eny_1_002_001,
      /// <summary>
      /// 剣
      /// </summary>
      eny_2_002_001,
      /// <summary>
      /// 弓
      /// </summary>
      eny_3_002_001,
      /// <summary>
      /// ナルギス
      /// </summary>
      eny_4_002_001,
      MAX,
    }

    #endregion private

    #region settings

    // 自分が装備している武器名を取得する
    public string GetEquipWeaponName()
    {
      // Returns a name only when a character model exists and the weapon index is in range. Strong
      // enemies also pass the model test, because they are stored in charaModel.
      if (HasWeapon == true)
      {
        if ((this.charaModel != null) && (this.allWeapons != null))
        {
          if ((this.allWeapons.Count > playWeaponPrefabNumber) && (this.allWeapons[playWeaponPrefabNumber] != null))
          {
            // GetAssetNameWithoutPartsSuffix trims the hand suffix that loaded weapon names keep,
            // such as _right.
            return WeaponModel.GetAssetNameWithoutPartsSuffix(this.allWeapons[playWeaponPrefabNumber].name);
          }
        }
      }
      return string.Empty;
    }

    /// <summary>
    /// Fills allPrefabs and allWeapons from the asset bundle folders, then chooses the starting
    /// prefab, weapon and weapon-derived ids. Must run before the first 3D Init.
    /// </summary>
    public void SetupAssets()
    {
      // The prefab list and the weapon list are each built once. Later calls keep them, together
      // with the current indices.
      if (allPrefabs == null)
      {
        List<Tuple<AssetCategory, GameObject>> charaPrefabs = GetAssets(AssetCategory.Character);
        // Loads the dynamic bone parameters together with the character prefabs. Because this
        // branch runs only once, the dictionary is filled only once.
        CreateCharaModelParamList();
        List<Tuple<AssetCategory, GameObject>> enemyPrefabs = GetAssets(AssetCategory.StrongEnemy);
        List<Tuple<AssetCategory, GameObject>> buildingPrefabs = GetAssets(AssetCategory.Building);
        List<Tuple<AssetCategory, GameObject>> superBossPrefabs = GetAssets(AssetCategory.SuperBoss);

        allPrefabs = new List<Tuple<AssetCategory, GameObject>>();
        allPrefabs.AddRange(charaPrefabs);
        allPrefabs.AddRange(enemyPrefabs);
        allPrefabs.AddRange(buildingPrefabs);
        allPrefabs.AddRange(superBossPrefabs);

        // Finds DefaultObject's index in the concatenated list by adding the counts of the earlier
        // categories. Later matches win, both within a category and across categories. Example:
        // with 5 characters and 3 strong enemies, a match at enemy index 1 gives 6, and a match at
        // building index 2 gives 10. With no match at all the index becomes 0, the first
        // character.
        if (DefaultObject != null)
        {
          int showCharaNumber = 0;
          for (int i = 0; i < charaPrefabs.Count; i++)
          {
            if (charaPrefabs[i].Item2.name == DefaultObject.name)
            {
              showCharaNumber = i;
            }
          }
          for (int i = 0; i < enemyPrefabs.Count; i++)
          {
            if (enemyPrefabs[i].Item2.name == DefaultObject.name)
            {
              showCharaNumber = i + charaPrefabs.Count;
            }
          }
          for (int i = 0; i < buildingPrefabs.Count; i++)
          {
            if (buildingPrefabs[i].Item2.name == DefaultObject.name)
            {
              showCharaNumber = i + charaPrefabs.Count + enemyPrefabs.Count;
            }
          }
          for (int i = 0; i < superBossPrefabs.Count; i++)
          {
            if (superBossPrefabs[i].Item2.name == DefaultObject.name)
            {
              showCharaNumber = i + charaPrefabs.Count + enemyPrefabs.Count +
                  buildingPrefabs.Count;
            }
          }
          playPrefabNumber = showCharaNumber;
        }
      }

      if (allWeapons == null)
      {
        List<Tuple<AssetCategory, GameObject>> allWeaponsAssets = GetAssets(AssetCategory.Weapon);
        this.allWeapons = new List<GameObject>();
        foreach (Tuple<AssetCategory, GameObject> item in allWeaponsAssets)
        {
          GameObject assetGameObject = item.Item2;

          if (assetGameObject.name.EndsWith("_left") == true)
          {
            // _leftで終わるプレファブは左手用なので弾く（_leftで終わるプレファブは一発のモーションが右手持武器と比べて長いモーションになっています。）
            continue;
          }

          this.allWeapons.Add(assetGameObject);
        }
        // The weapon index defaults to 0 and follows DefaultWeapon when the names agree after the
        // part suffix is removed; the last match wins. The list must hold at least one weapon,
        // since the lookup below reads element playWeaponPrefabNumber directly.
        playWeaponPrefabNumber = 0;
        if (DefaultWeapon != null)
        {
          for (int i = 0; i < allWeapons.Count; i++) {
            if (WeaponModel.GetAssetNameWithoutPartsSuffix(DefaultWeapon.name) == WeaponModel.GetAssetNameWithoutPartsSuffix(allWeapons[i].name))
            {
              playWeaponPrefabNumber = i;
            }
          }
        }
        GameObject weapon = allWeapons[playWeaponPrefabNumber];
        WeaponCategory = WeaponModel.GetCategoryByAssetName(weapon.name);
        SkillMotionId = WeaponModel.GetSkillMotionIdByAssetName(weapon.name);
        // Example: a skill motion id of 10003 gives skill effect id 100030, and a special motion
        // id of 12003 gives special effect id 1200300. The lowest effect digits therefore start at
        // 0.
        SkillEffectId = SkillMotionId * 10;
        SpecialMotionId = WeaponModel.GetSpecialMotionIdByAssetName(weapon.name);
        SpecialEffectId = SpecialMotionId * 100;
      }
    }
    /// <summary>
    /// Builds the displayed object from the current settings. Update calls it again, after
    /// destroying the old root, whenever a rebuild is due.
    /// </summary>
    public void Init()
    {
      // The 2D path builds a mesh character from the LwfName enum name and needs no loaded
      // prefabs.
      if (Is2DAsset == true)
      {
        playLwfName = LwfName;
        string name = LwfName.ToString();
        meshCharacter = Factory<MeshFieldObject>.Create(name, MapRootObject.Instance.gameObject);
        meshCharacter.InitForViewer(name);
        // The element is the first character after eny_. For eny_3_001_001 the string becomes
        // 3_001_001, and the digit 3 is parsed.
        meshCharacter.SetElementType(int.Parse(name.Replace("eny_", string.Empty).Substring(0, 1)));
        buildingModel = null;
        charaModel = null;

        superBoss = null;

        this.model = meshCharacter;
        playGameObject = meshCharacter.gameObject;
        object3D = null;

        // Idle starts the first animation in the current direction.
        Idle();
      }
      else
      {
        // The 3D path needs SetupAssets to have filled allPrefabs, and playPrefabNumber must be a
        // valid index.
        Tuple<AssetCategory, GameObject> passPrefab = allPrefabs[playPrefabNumber];

        // The prefab instance sits at zero local offset under a fresh parent. Update can then
        // place and rotate the parent while the model keeps its own local transform.
        playGameObject = new GameObject();
        playGameObject.transform.SetParent(MapRootObject3D.Instance.transform);
        playGameObject.transform.localScale = Vector3.one;
        object3D = Instantiate(passPrefab.Item2);
        object3D.transform.SetParent(playGameObject.transform);
        object3D.transform.localPosition = Vector3.zero;
        object3D.transform.localRotation = Quaternion.identity;
        object3D.transform.localScale = Vector3.one;
        // Strips the suffix Unity adds to instantiated copies, so the names match the prefab names
        // used by the prefix checks and by the charaModelParams lookup.
        object3D.name = object3D.name.Replace("(Clone)", string.Empty);
        playGameObject.name = object3D.name;

        if (passPrefab.Item1 == AssetCategory.Character)
        {
          GameObject weapon = null;
          if (HasWeapon == true)
          {
            // Weapon-derived ids are refreshed only when the weapon category differs from the
            // current one. Ids chosen through the Change methods therefore survive a rebuild that
            // keeps the same weapon type.
            weapon = allWeapons[playWeaponPrefabNumber];

            Weapon.Category weaponType = WeaponModel.GetCategoryByAssetName(weapon.name);
            if (this.WeaponCategory != weaponType)
            {
              this.WeaponCategory = weaponType;
              SkillMotionId = WeaponModel.GetSkillMotionIdByAssetName(weapon.name);
              SkillEffectId = SkillMotionId * 10;
              SpecialMotionId = WeaponModel.GetSpecialMotionIdByAssetName(weapon.name);
              SpecialEffectId = SpecialMotionId * 100;
            }
          }

          charaModel = object3D.AddComponent<CharacterModel>();
          charaModel.Init();
          charaModel.AddVoicePlayer(string.Empty);
          // Throws KeyNotFoundException if no parameter asset named after this prefab with _param
          // was loaded.
          charaModel.CreateDynamicBones(charaModelParams[object3D.name], false);
          charaModel.SetPlayerModelFlag(true);
          this.model = charaModel;
          if (weapon != null)
          {
            charaModel.SetElementType((int)ElementType.None);//武器の属性に影響は受けない
            charaModel.EquipWeapon(weapon.name);
          }
          charaModel.CreateAfterimages(3);
          charaModel.SetShadow();
          buildingModel = null;
          superBoss = null;
          meshCharacter = null;
        }
        else if (passPrefab.Item1 == AssetCategory.StrongEnemy)
        {
          // Strong enemies are stored in charaModel too, which is why the weapon methods also test
          // for the str_ prefix.
          charaModel = object3D.AddComponent<StrongEnemyModel>();
          charaModel.Init();
          charaModel.AddVoicePlayer(string.Empty);
          model = charaModel;
          charaModel.SetShadow();
          charaModel.SetShadowScale(StrongEnemyModel.GetStrongEnemyShadowScale(object3D.name));
          // Resets the special motion to the enemy's base category plus the current last digit,
          // and plays it at once through the ChangeSpecialMotion chain. This relies on
          // playGameObject already being named.
          ChangeSpecialMotion(0);
          buildingModel = null;
          superBoss = null;
          meshCharacter = null;
        }
        else if (passPrefab.Item1 == AssetCategory.Building)
        {
          // The building subtype is chosen by name prefix: gat_ and spa_ get their own model
          // classes, and every other building uses the plain BuildingModel.
          if (object3D.name.StartsWith("gat_") == true)
          {
            // ゲート
            GateModel gateModel = object3D.AddComponent<GateModel>();
            buildingModel = gateModel;
            model = gateModel;
            gateModel.Init();
            gateModel.InitGateLength(gateLength);
          }
          else if (object3D.name.StartsWith("spa_") == true)
          {
            // スポーン
            SpawnPointModel spawnPointModel = object3D.AddComponent<SpawnPointModel>();
            buildingModel = spawnPointModel;
            model = spawnPointModel;
            spawnPointModel.Init();
          }
          else
          {
            // その他
            buildingModel = object3D.AddComponent<BuildingModel>();
            model = buildingModel;
            buildingModel.Init();
          }

          buildingModel.CreateSharedMaterial();
          if (object3D.name.StartsWith("fen_") == true || object3D.name.StartsWith("sen_") == true)
          {
            buildingModel.UseVetertexColor(false);//戦車と柵はテクスチャだけで問題ないので、頂点カラーをオフ
          }
          // Resets the turn cache and the attack lock so the new building aims right away.
          prevBuildingDirection = new Vector3(999f, 999f, 999f);
          buildingAttackDuration = 0f;

          charaModel = null;
          superBoss = null;
          meshCharacter = null;
        }
        else if (passPrefab.Item1 == AssetCategory.SuperBoss)
        {
          superBoss = object3D.AddComponent<HugeBossModel>();
          model = superBoss;
          superBoss.Init();
          // The element is the last character of the object name, parsed as a digit. int.Parse
          // throws FormatException if the name ends in anything else.
          superBoss.SetElementType(int.Parse(superBoss.name.Substring(superBoss.name.Length - 1, 1)));
          superBoss.SetShadow();
          ChangeSpecialMotion(0);
          buildingModel = null;
          charaModel = null;
          meshCharacter = null;
        }
      }
      // Recording the public settings here is what lets Update notice later edits and rebuild.
      isPlay = true;
      is2DAsset = Is2DAsset;
      hasWeapon = HasWeapon;
    }
    public void SetTarget(ViewerObject target)
    {
      Target = target;
    }

    /// <summary>
    /// Scans only the top level of the Characters folder for .asset files and keeps those that
    /// load. Example: Assets/AssetBundle/Characters/abc_param.asset splits so that element 3 is
    /// abc_param.asset. That gives asset name abc_param and key abc, and the bundle path is derived
    /// from abc.
    /// </summary>
    public void CreateCharaModelParamList()
    {
      var category = "Assets/AssetBundle/Characters/";
      category = ToPath(category);
      foreach (string file in Directory.GetFiles(category)) {
        if (Path.GetExtension(file) == ".asset") {
          string file2 = ToSlash (file);
          string assetName = (file2.Split ('/'))[3].Replace (".asset", string.Empty);
          string charaSuffix = assetName.Replace ("_param", string.Empty);
          string assetBundlePath = CharacterModel.GetAssetBundlePath(charaSuffix);
          CharacterModelParameter asset = AssetLoader.GetLoadedAsset<CharacterModelParameter>(assetBundlePath, assetName);
          if (asset != null) {
            // Dictionary.Add throws on a key that is already present, so this method runs once per
            // component, from SetupAssets.
            charaModelParams.Add(charaSuffix, asset);
          }
        }
      }
    }

    /// <summary>
    /// Maps a category to its folder and collects every loadable prefab beneath it, subfolders
    /// included. An unmapped category returns null rather than an empty list.
    /// </summary>
    public static List<Tuple<AssetCategory, GameObject>> GetAssets(AssetCategory category)
    {
      string assetPath;
      switch (category)
      {
        case AssetCategory.Character:
          assetPath = "Assets/AssetBundle/Characters/";
          break;
        case AssetCategory.StrongEnemy:
          assetPath = "Assets/AssetBundle/StrongEnemies/";
          break;
        case AssetCategory.Building:
          assetPath = "Assets/AssetBundle/Buildings/";
          break;
        case AssetCategory.SuperBoss:
          assetPath = "Assets/AssetBundle/Bosses/";
          break;
        case AssetCategory.Weapon:
        case AssetCategory.LargeSword:
        case AssetCategory.Hammer:
        case AssetCategory.DoubleSword:
        case AssetCategory.Knuckle:
          assetPath = "Assets/AssetBundle/Weapons/";
          break;
        case AssetCategory.Stage:
          assetPath = "Assets/AssetBundle/Stages/";
          break;
        default:
          return null;
      }

      List<Tuple<AssetCategory, GameObject>> prefabs = new List<Tuple<AssetCategory, GameObject>>();
      GetAssets(assetPath, category, ref prefabs);
      return prefabs;
    }
    /// <summary>
    /// Depth-first walk: prefabs directly in path come first, then each subdirectory recursively,
    /// all appended to the same list.
    /// </summary>
    public static void GetAssets(string path, AssetCategory category, ref List<Tuple<AssetCategory, GameObject>> prefabs)
    {
      path = ToPath(path);
      foreach (string file in Directory.GetFiles(path))
      {
        if (Path.GetExtension(file) == ".prefab")
        {
          AddAssets(category, prefabs, file);
        }
      }

      foreach (string directory in Directory.GetDirectories(path))
      {
        GetAssets(directory, category, ref prefabs);
      }
    }
    /// <summary>
    /// Converts a file path into an asset name and a bundle path, and appends the prefab only if it
    /// loads, so entries that fail to load are skipped without error. The name comes from the
    /// fourth slash-separated segment, which is the file name for files directly under
    /// Assets/AssetBundle/&lt;folder&gt;/.
    /// </summary>
    public static void AddAssets(AssetCategory category, List<Tuple<AssetCategory, GameObject>> prefabs, string file)
    {
      file = ToSlash(file);
      string assetName = file.Split('/')[3];
      string weaponHandSuffix = string.Empty;
      string assetBundlePath = string.Empty;

      switch (category)
      {
        case AssetCategory.Character:
          assetName = assetName.Replace(".prefab", string.Empty);
          assetBundlePath = CharacterModel.GetAssetBundlePath(assetName);
          break;
        case AssetCategory.Building:
          assetName = assetName.Replace(".prefab", string.Empty);
          assetBundlePath = BuildingModel.GetAssetBundlePath(assetName);
          break;
        case AssetCategory.SuperBoss:
          assetName = assetName.Replace(".prefab", string.Empty);
          assetBundlePath = HugeBossModel.GetAssetBundlePath(assetName);
          break;
        case AssetCategory.Weapon:
        case AssetCategory.LargeSword:
        case AssetCategory.Hammer:
        case AssetCategory.DoubleSword:
        case AssetCategory.Knuckle:
          // Weapon hand suffixes are removed for the bundle path but added back for the load.
          // Example: sword_left.prefab takes its bundle path from sword and loads sword_left, so
          // the loaded prefab keeps its _left name.
          if (assetName.Contains("_left.prefab") == true)
          {
            assetName = assetName.Replace("_left.prefab", ".prefab");
            weaponHandSuffix = "_left";
          }
          else if (assetName.Contains("_right.prefab") == true)
          {
            assetName = assetName.Replace("_right.prefab", ".prefab");
            weaponHandSuffix = "_right";
          }
          assetName = assetName.Replace(".prefab", string.Empty);
          assetBundlePath = WeaponModel.GetAssetBundlePath(assetName);
          break;
        case AssetCategory.Stage:
          assetName = assetName.Replace(".prefab", string.Empty);
          assetBundlePath = Stage.GetAssetBundlePath(assetName, false);
          break;
        default:
          return;
      }

      GameObject prefab = AssetLoader.GetLoadedAsset<GameObject>(assetBundlePath, assetName + weaponHandSuffix);
      if (prefab != null)
      {
        prefabs.Add(new Tuple<AssetCategory, GameObject>(category, prefab));
      }
    }
    #endregion settings

    #region Unity

    /// <summary>
    /// Per-frame order: copy the target position, rebuild if the settings changed, place the
    /// object, update the attack area marker, then face the target.
    /// </summary>
    public void Update()
    {
      if (isPlay == false)
      {
        return;
      }

      if (Target != null)
      {
        TargetGridPosition = Target.GridPosition;
      }

      bool update = false;
      // Any of these triggers a rebuild: switching between 2D and 3D, a different LwfName on a 2D
      // asset, toggling HasWeapon on a 3D asset, or a pending isUpdate request. The flag is
      // cleared before Init, so one request causes exactly one rebuild.
      update = update || (Is2DAsset != is2DAsset);
      update = update || (Is2DAsset == true && LwfName != playLwfName);
      update = update || (Is2DAsset == false && HasWeapon != hasWeapon);
      update = update || (isUpdate == true);
      isUpdate = false;
      if (update == true)
      {
        // The old root is destroyed before Init makes a new one. Unity carries out Destroy after
        // the current update loop, not immediately.
        Destroy(playGameObject);
        Init();
      }

      // While movement offsets are queued, one is added per frame. The object follows the motion
      // path for as many frames as there are entries, then returns to GridPosition.
      if (ViewerMain.IsNotUpdateCharacterPosition == false)
      {
        if (movePositionInfo.Count > 0)
        {
          MapRootObject3D.Instance.PlaceObject(playGameObject, GridPosition + movePositionInfo.Dequeue());
        }
        else
        {
          MapRootObject3D.Instance.PlaceObject(playGameObject, GridPosition);
        }
      }

      // 攻撃範囲表示
      if (attackAreaInfo.Count > 0)
      {
        // The range marker is created on first use, shaped once from the attack area fields, and
        // parented beside the object. Changing the shape fields afterwards has no effect until it
        // is created again. A circle is a pie of 360 degrees.
        if (effectAreaObject == null)
        {
          // エフェクトの範囲エフェクト
          GameObject prefab = Resources.Load<GameObject>("Assets3D/Others/AttackRange");
          GameObject gameObject = Instantiate<GameObject>(prefab);
          gameObject.name = gameObject.name.Replace("(Clone)", string.Empty);
          effectAreaObject = gameObject.AddComponent<EffectAreaObject>();
          gameObject.transform.SetParent(playGameObject.transform.parent);
          gameObject.transform.localScale = Vector3.one;
          switch (attackAreaShape)
          {
            case ShapeType.Rectangle:
              {
                effectAreaObject.SettingRect(attackAreaHalfWidth, attackAreaHalfHeight);
              }
              break;
            case ShapeType.Circle:
              {
                effectAreaObject.SettingCircle(360, attackAreaRadius);
              }
              break;
            case ShapeType.Pie:
              {
                effectAreaObject.SettingCircle(attackAreaAngle, attackAreaRadius);
              }
              break;
          }
          effectAreaObject.transform.rotation = Quaternion.identity;
        }
        // One attack area offset is consumed per frame. Once the queue is empty, the branch below
        // destroys the EffectAreaObject component and clears the field, so the next attack creates
        // a new one.
        MapRootObject3D.Instance.PlaceObject(effectAreaObject.gameObject, GridPosition + attackAreaInfo.Dequeue());
      }
      else
      {
        Destroy(effectAreaObject);
        effectAreaObject = null;
      }

      if (Is2DAsset == true)
      {
        // 2D assets turn by switching sprite direction instead of rotating. The angle to the
        // target, or to TargetGridPosition when the target has no object, is bucketed into eight
        // directions, and prevDirection is also passed to GetDirection8Way.
        float angle;
        if (Target != null && Target.playGameObject != null)
        {
          angle = FieldObject.GetAngleByGridPosition(GridPosition, Target.GridPosition);
        }
        else
        {
          angle = FieldObject.GetAngleByGridPosition(GridPosition, TargetGridPosition);
        }
        direction = MeshFieldObject.GetDirection8Way(angle, prevDirection);
        if (direction != prevDirection)
        {
          // Idle is replayed only when the bucket changes. The animation then restarts in the new
          // direction instead of restarting every frame.
          Idle();
          prevDirection = direction;
        }
      }
      else
      {
        if (Target != null && Target.playGameObject != null)
        {
          // ターゲットがいる
          if (buildingModel != null)
          {
            // Buildings count down the attack lock here and aim through TurnBuilding before
            // running their trigger actions.
            buildingAttackDuration -= Time.deltaTime;
            this.TurnBuilding(Target.GridPosition, (buildingAttackDuration > 0f));

            buildingModel.UpdateTriggerAction();
          }
          else if (meshCharacter != null)
          {
            // Grid y maps to world z in every LookRotation in this method. A zero direction is
            // skipped, so the object keeps its last rotation instead of receiving a zero vector.
            var dir = (Target.GridPosition - GridPosition);
            if (dir != Vector3.zero)
            {
              playGameObject.transform.localRotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.y));
            }
            meshCharacter.UpdateEnd();
          }
          else if (charaModel != null)
          {
            var dir = (Target.GridPosition - GridPosition);
            if (dir != Vector3.zero)
            {
              playGameObject.transform.localRotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.y));
            }
            charaModel.UpdateTriggerAction();
            charaModel.UpdateEnd();
          }
          else if (superBoss != null)
          {
            var dir = (Target.GridPosition - GridPosition);
            if (dir != Vector3.zero)
            {
              playGameObject.transform.localRotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.y));
            }
            superBoss.UpdateTriggerAction();
          }
        }
        else
        {
          // ターゲットがいない
          if (buildingModel != null)
          {
            // Without a target, buildings still aim at TargetGridPosition but do not call
            // UpdateTriggerAction. The character branch here also covers mesh characters.
            buildingAttackDuration -= Time.deltaTime;
            this.TurnBuilding(TargetGridPosition, (buildingAttackDuration > 0f));
          }
          else if (charaModel != null || meshCharacter != null)
          {
            var dir = (TargetGridPosition - GridPosition);
            if (dir != Vector3.zero)
            {
              playGameObject.transform.localRotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.y));
            }
          }
          else if (superBoss != null)
          {
            var dir = (TargetGridPosition - GridPosition);
            if (dir != Vector3.zero)
            {
              playGameObject.transform.localRotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.y));
            }
          }
        }
      }
    }
    #endregion Unity

    /// <summary>
    /// Cannons (can_) aim with a firing angle and turrets (tur_) only turn. Any other building
    /// rotates its whole root, as a character does.
    /// </summary>
    private void TurnBuilding(Vector3 targetGrid, bool isAnimationLock)
    {
      if (playGameObject.name.StartsWith("can_"))
      {
        this.rotateCannon(targetGrid, isAnimationLock);
      }
      else if (playGameObject.name.StartsWith("tur_"))
      {
        this.rotateTurret(targetGrid);
      }
      else
      {
        var dir = (targetGrid - GridPosition);
        if (dir != Vector3.zero)
        {
          playGameObject.transform.localRotation = Quaternion.LookRotation(new Vector3(dir.x, 0, dir.y));
        }
      }
    }

    /// <summary>
    /// Computes the direction and firing angle, and skips the turn when the direction matches the
    /// last one. Rotation is called only once the attack lock has run out. Because the raw
    /// direction is compared, a moving target triggers a turn every frame.
    /// </summary>
    private void rotateCannon(Vector3 targetGrid, bool isAnimationLock)
    {
      Vector3 dir;
      float fireAngle;
      this.GetFireParam(targetGrid, out dir, out fireAngle);

      if (dir == prevBuildingDirection)
      {
        return;
      }

      buildingModel.Turning(dir, fireAngle, 0.02f);

      if (!isAnimationLock)
      {
        buildingModel.Rotation();
      }
      prevBuildingDirection = dir;
    }

    /// <summary>
    /// Turrets get a zero angle and a zero third argument. The same unchanged-direction cache used
    /// for cannons prevents repeated turns.
    /// </summary>
    private void rotateTurret(Vector3 targetGrid)
    {
      var dir = (targetGrid - GridPosition);
      if (dir == prevBuildingDirection)
      {
        return;
      }
      buildingModel.Turning(dir, 0f, 0f);
      prevBuildingDirection = dir;
    }

    /// <summary>
    /// dir is the grid offset to the target. Both distances are measured from the target's world
    /// position, one to this model's Muzzle part and one to its Root part.
    /// BulletModel.CalculateBulletParam combines them with BulletSpeed and BulletOrbit into a
    /// firing angle; its velocity and offset outputs are discarded here. The model must expose both
    /// parts.
    /// </summary>
    public void GetFireParam(Vector3 targetGrid, out Vector3 dir, out float fireAngle)
    {
      dir = targetGrid - GridPosition;

      float bulletSpeedTmp = this.BulletSpeed;
      int bulletOrbitTmp = this.BulletOrbit;

      Vector3 muzzlePos = MapRootObject3D.GridToWorldPosition(targetGrid.x, targetGrid.y, targetGrid.z);
      Vector3 rootPos = muzzlePos;
      float muzzleDistance = Vector3.Distance(muzzlePos, model.GetPartsObject(EffectParameter.PlayPartsId.Muzzle).transform.position);
      float rootDistance = Vector3.Distance(rootPos, model.GetPartsObject(EffectParameter.PlayPartsId.Root).transform.position);

      float bulletCastVelocity, bulletCastOffsetX, bulletCastOffsetY, bulletCastOffsetZ;

      BulletModel.CalculateBulletParam(
          muzzleDistance, rootDistance, bulletSpeedTmp, bulletOrbitTmp,
          out bulletCastVelocity, out bulletCastOffsetX, out bulletCastOffsetY, out bulletCastOffsetZ,
          out fireAngle);
    }

    /// <summary>
    /// Jumps to the next prefab whose name prefix differs from the current one, so a group of
    /// related prefabs is skipped as a unit. The compared prefix is 3 characters, widened to 5 for
    /// cha and 7 for str and bos. Example: from a prefab starting bos_001, stepping forward passes
    /// every following bos_001 prefab and stops at the first with a different 7-character prefix,
    /// wrapping past either end. If every prefab shares the prefix, the loop stops when it returns
    /// to the start.
    /// </summary>
    public void ChangeModelCategory(bool countUp)
    {
      if (Is2DAsset == true)
      {
        // 2D assets have no groups, so this is a single step.
        ChangeModel(countUp);
      }
      else
      {
        int endCount = 3;
        switch (allPrefabs[playPrefabNumber].Item2.name.Substring(0, endCount))
        {
          case "cha":
            {
              endCount = 5;
              break;
            }
          case "str":
          case "bos":
            {
              endCount = 7;
              break;
            }
        }
        string lastModelPrefabName = allPrefabs[playPrefabNumber].Item2.name.Substring(0, endCount);
        int lastPlayNum = playPrefabNumber;
        while (true)
        {
          if (countUp == true)
          {
            playPrefabNumber = (allPrefabs.Count <= playPrefabNumber + 1) ? 0 : playPrefabNumber + 1;
          }
          else
          {
            playPrefabNumber = (0 > playPrefabNumber - 1) ? allPrefabs.Count - 1 : playPrefabNumber - 1;
          }
          if (allPrefabs[playPrefabNumber].Item2.name.Substring(0, endCount) != lastModelPrefabName)
          {
            break;
          }
          else if (lastPlayNum == playPrefabNumber)
          {
            break;
          }
        }
      }
      // Only requests the rebuild; Update performs it on the next frame.
      isUpdate = true;
    }
    /// <summary>
    /// Steps the selection by one and wraps. For 2D, stepping up from value 9 reaches MAX and wraps
    /// to 0, and stepping down from 0 reaches MIN and wraps to 9. It starts from playLwfName, the
    /// value actually shown, not from LwfName.
    /// </summary>
    public void ChangeModel(bool countUp)
    {
      if (Is2DAsset == true)
      {
        if (countUp == true)
        {
          FieldObjectLwfNames lwfName = playLwfName + 1;
          LwfName = (FieldObjectLwfNames)((lwfName == FieldObjectLwfNames.MAX) ? 0 : (int)lwfName);
        }
        else
        {
          FieldObjectLwfNames lwfName = playLwfName - 1;
          LwfName = (FieldObjectLwfNames)((lwfName == FieldObjectLwfNames.MIN) ? 9 : (int)lwfName);
        }
      }
      else
      {
        if (countUp == true)
        {
          playPrefabNumber = (allPrefabs.Count <= playPrefabNumber + 1) ? 0 : playPrefabNumber + 1;
        }
        else
        {
          playPrefabNumber = (0 > playPrefabNumber - 1) ? allPrefabs.Count - 1 : playPrefabNumber - 1;
        }
      }
      isUpdate = true;
    }
    /// <summary>
    /// Works like ChangeModelCategory but for weapons: it steps until the first three characters of
    /// the name change, or until a full cycle returns to the start. It then equips the result at
    /// once, without a rebuild. Nothing happens for 2D assets, buildings, bosses or strong enemies.
    /// </summary>
    public void ChangeWeaponCategory(bool countUp)
    {
      if ((this.HasWeapon == true) && (this.charaModel != null) && (playGameObject.name.StartsWith("str_") == false))
      {
        string lastWeaponPrefabName = this.allWeapons[playWeaponPrefabNumber].name.Substring(0, 3);//武器タイプは同じタイプの武器一覧のみ
        int lastPlayNum = playWeaponPrefabNumber;
        while (true)
        {
          if (countUp == true)
          {
            playWeaponPrefabNumber = (this.allWeapons.Count <= playWeaponPrefabNumber + 1) ? 0 : playWeaponPrefabNumber + 1;
          }
          else
          {
            playWeaponPrefabNumber = (0 > playWeaponPrefabNumber - 1) ? this.allWeapons.Count - 1 : playWeaponPrefabNumber - 1;
          }
          if (this.allWeapons[playWeaponPrefabNumber].name.Substring(0, 3) != lastWeaponPrefabName)
          {
            break;
          }
          else if (lastPlayNum == playWeaponPrefabNumber)
          {
            break;
          }
        }
        this.SwitchWeapon();
      }

    }
    /// <summary>
    /// Steps to the adjacent weapon, wrapping at both ends, and equips it. The same guard as in
    /// ChangeWeaponCategory applies.
    /// </summary>
    public void ChangeWeapon(bool countUp)
    {
      if ((this.HasWeapon == true) && (this.charaModel != null) && (playGameObject.name.StartsWith("str_") == false))
      {
        if (countUp == true)
        {
          playWeaponPrefabNumber = (this.allWeapons.Count <= playWeaponPrefabNumber + 1) ? 0 : playWeaponPrefabNumber + 1;
        }
        else
        {
          playWeaponPrefabNumber = (0 > playWeaponPrefabNumber - 1) ? this.allWeapons.Count - 1 : playWeaponPrefabNumber - 1;
        }

        this.SwitchWeapon();
      }
    }

    // 武器の変更
    private void SwitchWeapon()
    {
      // Recomputes every motion and effect id from the new weapon, discarding ids picked with the
      // motion Change methods. It then re-equips, rebuilds the afterimages and plays Switch to
      // show the change.
      GameObject weapon = this.allWeapons[playWeaponPrefabNumber];

      this.WeaponCategory = WeaponModel.GetCategoryByAssetName(weapon.name);

      this.SkillMotionId = WeaponModel.GetSkillMotionIdByAssetName(weapon.name);
      this.SkillEffectId = this.SkillMotionId * 10;
      this.SpecialMotionId = WeaponModel.GetSpecialMotionIdByAssetName(weapon.name);
      this.SpecialEffectId = this.SpecialMotionId * 100;

      this.charaModel.SetElementType((int)ElementType.None);//武器の属性に影響は受けない
      this.charaModel.EquipWeapon(weapon.name);
      this.charaModel.CreateAfterimages(3);

      this.Switch();
    }
    // 必殺技モーション毎に再生されるエフェクトを選択
    public void ChangeSpecialMotion(int add)
    {
      // Keeps the current last digit, adds add, wraps within 0 to 9 and places the result on the
      // base from GetSpecialMotionCategory. Example: SpecialMotionId 12345 with a weapon base of
      // 12000 and add 1 gives digit 6, so the id becomes 12006; from digit 9 it wraps to 12000. It
      // then refreshes the effect id and plays the attack.
      if (this.Is2DAsset == false)
      {
        int specialMotionCategory;

        specialMotionCategory = this.GetSpecialMotionCategory();
        int specialMotionId = SpecialMotionId % 10;

        int minSpecialMotionNumber = 0;
        int maxSpecialMotionNumber = 9;
        specialMotionId = specialMotionId + add;
        if (specialMotionId < minSpecialMotionNumber)
        {
          specialMotionId = maxSpecialMotionNumber;
        }
        if (specialMotionId > maxSpecialMotionNumber)
        {
          specialMotionId = minSpecialMotionNumber;
        }

        SpecialMotionId = specialMotionCategory + specialMotionId;
        Debug.Log("SpecialMotionId : " + SpecialMotionId);
        this.ChangeSpecialEffect(0);
      }
    }

    /// <summary>
    /// Keeps the last two digits of SpecialEffectId, adds add, wraps within 0 to 99 and rebuilds
    /// the id on the current SpecialMotionId. Example: SpecialMotionId 12006 with a previous effect
    /// ending in 99 and add 1 gives 1200600. Each call plays SpecialAttack(1) so the change is seen
    /// immediately.
    /// </summary>
    public void ChangeSpecialEffect(int add)
    {
      if (this.Is2DAsset == false)
      {
        int specialEffectId = SpecialEffectId % 100;

        int minSpecialEffectNumber = 0;
        int maxSpecialEffectNumber = 99;
        specialEffectId = specialEffectId + add;
        if (specialEffectId < minSpecialEffectNumber)
        {
          specialEffectId = maxSpecialEffectNumber;
        }
        if (specialEffectId > maxSpecialEffectNumber)
        {
          specialEffectId = minSpecialEffectNumber;
        }

        SpecialEffectId = SpecialMotionId * 100 + specialEffectId;
        Debug.Log("SpecialEffectId : " + SpecialEffectId);
        this.SpecialAttack(1);
      }
    }

    /// <summary>
    /// Returns the base for special motions. Strong enemies and huge bosses get a fixed value per
    /// name prefix; everything else gets the equipped weapon's special motion id rounded down to
    /// thousands, so 12345 becomes 12000. A str_ name or huge boss name not listed here returns 0.
    /// </summary>
    public int GetSpecialMotionCategory()
    {
      int specialMotionCategory = 0;

      if (playGameObject.name.StartsWith("str_") == true)
      {
        if (playGameObject.name.StartsWith("str_000") == true)
        {
          specialMotionCategory = 302000;
        }
        else if (playGameObject.name.StartsWith("str_001") == true)
        {
          specialMotionCategory = 312000;
        }
        else if (playGameObject.name.StartsWith("str_002") == true)
        {
          specialMotionCategory = 322000;
        }
        else if (playGameObject.name.StartsWith("str_003") == true)
        {
          specialMotionCategory = 332000;
        }
        else if (playGameObject.name.StartsWith("str_004") == true)
        {
          specialMotionCategory = 352000;
        }
        else if (playGameObject.name.StartsWith("str_005") == true)
        {
          specialMotionCategory = 352000;
        }
      }
      else if (this.superBoss != null)
      {
        if (playGameObject.name.StartsWith("bos_001") == true)
        {
          specialMotionCategory = 602000;
        }
        else if (playGameObject.name.StartsWith("bos_002") == true)
        {
          specialMotionCategory = 612000;
        }
        else if (playGameObject.name.StartsWith("bos_003") == true)
        {
          specialMotionCategory = 622000;
        }
        else if (playGameObject.name.StartsWith("bos_004") == true)
        {
          specialMotionCategory = 632000;
        }
        else if (playGameObject.name.StartsWith("bos_005") == true)
        {
          specialMotionCategory = 642000;
        }
        else if (playGameObject.name.StartsWith("bos_006") == true)
        {
          specialMotionCategory = 652000;
        }
      }
      else
      {
        specialMotionCategory = WeaponModel.GetSpecialMotionIdByAssetName(this.allWeapons[playWeaponPrefabNumber].name);
        specialMotionCategory = (specialMotionCategory / 1000) * 1000;
      }

      return specialMotionCategory;
    }

    // スキルモーション毎に再生されるエフェクトを選択
    public void ChangeSkillMotion(int add)
    {
      // Works like ChangeSpecialMotion but keeps two digits. The base is the weapon's skill motion
      // id rounded down to thousands, and the last two digits of SkillMotionId plus add wrap
      // within 0 to 99. Example: base 10000, SkillMotionId 10003 and add -4 give -1, which wraps
      // to 99 and makes the id 10099. The check uses hasWeapon, the value from the last Init.
      if (Is2DAsset == false && hasWeapon == true)
      {
        int skillMotionCategory;

        skillMotionCategory = WeaponModel.GetSkillMotionIdByAssetName(this.allWeapons[playWeaponPrefabNumber].name);
        skillMotionCategory = (skillMotionCategory / 1000) * 1000;
        int skillMotionId = SkillMotionId % 100;

        int minSkillMotionNumber = 0;
        int maxSkillMotionNumber = 99;
        skillMotionId = skillMotionId + add;
        if (skillMotionId < minSkillMotionNumber)
        {
          skillMotionId = maxSkillMotionNumber;
        }
        if (skillMotionId > maxSkillMotionNumber)
        {
          skillMotionId = minSkillMotionNumber;
        }

        SkillMotionId = skillMotionCategory + skillMotionId;
        Debug.Log("SkillMotionID : " + SkillMotionId);
        this.ChangeSkillEffect(0);
      }
    }

    // スキルエフェクトを選択
    public void ChangeSkillEffect(int add)
    {
      // Places a single digit on top of SkillMotionId times 10, wrapping within 0 to 9. Example:
      // SkillMotionId 10099 with effect digit 9 and add 1 wraps to 0, giving 100990. It plays
      // Skill(1) afterwards.
      if (Is2DAsset == false && hasWeapon == true)
      {
        int skillEffectId = SkillEffectId % 10;

        int minSkillEffectNumber = 0;
        int maxSkillEffectNumber = 9;
        skillEffectId = skillEffectId + add;
        if (skillEffectId < minSkillEffectNumber)
        {
          skillEffectId = maxSkillEffectNumber;
        }
        if (skillEffectId > maxSkillEffectNumber)
        {
          skillEffectId = minSkillEffectNumber;
        }

        SkillEffectId = SkillMotionId * 10 + skillEffectId;
        Debug.Log("SkillEffectId : " + SkillEffectId);
        this.Skill(1);
      }
    }

    /// <summary>
    /// Directional motions pass the current 8-way direction as an int; huge bosses take no
    /// direction.
    /// </summary>
    public void Walk()
    {
      if (charaModel != null)
      {
        charaModel.Walk((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.Walk((int)direction);
      }
      else if (superBoss != null)
      {
        superBoss.Walk();
      }
    }
    public void Run()
    {
      if (charaModel != null)
      {
        charaModel.Run((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.Run((int)direction);
      }
      else if (superBoss != null)
      {
        superBoss.Run();
      }
    }
    public void Idle()
    {
      if (buildingModel != null)
      {
        buildingModel.Idle();
      }
      else if (charaModel != null)
      {
        charaModel.Idle((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.Idle((int)direction);
      }
      else if (superBoss != null)
      {
        superBoss.Idle();
      }
    }

    /// <summary>
    /// Before an attack, hands the effect player this model, the target's model and the bullet
    /// settings so that effects can aim at the target. Does nothing without a target model or an
    /// effect player.
    /// </summary>
    private void SetTargetInfo()
    {
      IHasEffectModel targetModel = null;
      if (Target != null)
      {
        targetModel = Target.model;
      }
      if ((targetModel != null) && (this.model != null) && (this.model.GetEffectPlayer() != null))
      {
        this.model.GetEffectPlayer().SetEffectInfo(
            this.model, targetModel, this.TargetGridPosition, this.MotionEffectRadius,
            this.BulletSpeed, this.BulletOrbit, this.BulletIsHoming);
      }
    }
    public void Attack(int num)
    {
      AttackCommon(num);
    }
    /// <summary>
    /// Death depends on the building prefix. sen_ and fen_ burn and disappear; can_, tur_ and gas_
    /// burn and collapse; every other building breaks, with a sound for box_.
    /// </summary>
    public void Dead()
    {
      if (buildingModel != null)
      {
        if (playGameObject.name.StartsWith("sen_") == true || playGameObject.name.StartsWith("fen_") == true)
        {
          this.model.GetEffectPlayer().PlayEffect("eff_a_burn_s", -1f, 1f, false);
          buildingModel.Disappear();
        }
        else if (playGameObject.name.StartsWith("can_") == true || playGameObject.name.StartsWith("tur_") == true || playGameObject.name.StartsWith("gas_") == true)
        {
          this.model.GetEffectPlayer().PlayEffect("eff_a_burn01", -1f, 1f, false);
          buildingModel.Collapse();
        }
        else
        {
          if (playGameObject.name.StartsWith("box_") == true)
          {
            NoranecoSoundEngine.GetInstance().Play("se_battle_box_destroy", false, 0.5f);
          }
          buildingModel.Break();
        }
      }
      else if (meshCharacter != null)
      {
        SoldierSound.PlayDead(this.playGameObject.name);
        meshCharacter.Dead((int)direction);
      }
      else if (charaModel != null)
      {
        charaModel.GetVoicePlayer().PlayDead();
        charaModel.Dead((int)direction);
      }
      else if (superBoss != null)
      {
        superBoss.Dead();
      }

    }
    public void Damage()
    {
      if (charaModel != null)
      {
        charaModel.GetVoicePlayer().PlayDamage();
        charaModel.Damage((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.Damage((int)direction);
      }
      else if (superBoss != null)
      {
        superBoss.Damage();
      }
    }
    /// <summary>
    /// Uses separate ifs rather than else-if, but since Init leaves only one model set, at most one
    /// of them runs.
    /// </summary>
    public void DamageTwist()
    {
      if (charaModel != null)
      {
        charaModel.DamageTwist((int)direction);
      }
      if (meshCharacter != null)
      {
        meshCharacter.DamageTwist((int)direction);
      }
    }
    public void DamageBack()
    {
      if (charaModel != null)
      {
        charaModel.GetVoicePlayer().PlayDamage();
        charaModel.DamageBack((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.DamageBack((int)direction);
      }
      else if (superBoss != null)
      {
        superBoss.Damage();
      }
    }
    public void LargeDamage()
    {
      if (charaModel != null)
      {
        charaModel.GetVoicePlayer().PlayDamage();
        charaModel.DamageLarge((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.DamageLarge((int)direction);
      }
      else if (superBoss != null)
      {
        superBoss.Damage();
      }
    }
    public void LargeDamageBack()
    {
      if (charaModel != null)
      {
        charaModel.GetVoicePlayer().PlayDamage();
        charaModel.DamageBackLarge((int)direction);
      }
      else if (superBoss != null)
      {
        superBoss.Damage();
      }
    }
    public void Stan()
    {
      if (charaModel != null)
      {
        charaModel.Stan((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.Stan((int)direction);
      }
    }
    /// <summary>
    /// Buildings open as their dodge response.
    /// </summary>
    public void Dodge()
    {
      if (charaModel != null)
      {
        charaModel.GetVoicePlayer().PlayAvoid();
        charaModel.Dodge((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.Dodge((int)direction);
      }
      else if (buildingModel != null)
      {
        buildingModel.Open();
      }
    }
    public void BlowStart()
    {
      if (charaModel != null)
      {
        charaModel.GetVoicePlayer().PlayBlowing();
        charaModel.BlowStart((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.BlowStart((int)direction);
      }
    }
    public void BlowingUp()
    {
      if (charaModel != null)
      {
        charaModel.BlowingUp((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.BlowingUp((int)direction);
      }
    }
    public void BlowingDown()
    {
      if (charaModel != null)
      {
        charaModel.BlowingDown((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.BlowingDown((int)direction);
      }
    }
    public void BlowingRotation()
    {
      if (charaModel != null)
      {
        charaModel.BlowingRotation((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.BlowingRotation((int)direction);
      }
    }
    public void BlowingTwist1()
    {
      if (charaModel != null)
      {
        charaModel.BlowingTwist1((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.BlowingTwist1((int)direction);
      }
    }
    public void BlowingTwist2()
    {
      if (charaModel != null)
      {
        charaModel.BlowingTwist2((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.BlowingTwist2((int)direction);
      }
    }
    public void BlowingPin()
    {
      if (charaModel != null)
      {
        charaModel.BlowingPin((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.BlowingPin((int)direction);
      }
    }
    public void BlowEnd()
    {
      if (charaModel != null)
      {
        charaModel.BlowEnd((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.BlowEnd((int)direction);
      }
    }
    public void Stand()
    {
      if (charaModel != null)
      {
        charaModel.Stand((int)direction);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.Stand((int)direction);
      }
      else if (superBoss != null)
      {
        superBoss.Stand();
      }
    }
    public void Standby()
    {
      if (charaModel != null)
      {
        charaModel.Standby();
      }
      else if (meshCharacter != null)
      {
        meshCharacter.Standby();
      }
    }
    /// <summary>
    /// Codes 1 to 4 select fly, bark, landing and down. Any other value, or any non-boss model,
    /// does nothing.
    /// </summary>
    public void HugeBossMotion(int num)
    {
      if (superBoss != null)
      {
        switch (num)
        {
          case 1:
            superBoss.Fly();
            break;
          case 2:
            superBoss.Bark();
            break;
          case 3:
            superBoss.Landing();
            break;
          case 4:
            superBoss.Down();
            break;
        }
      }
    }
    public void Emotion()
    {
      if (charaModel != null)
      {
        charaModel.Emotion();
      }
      if (meshCharacter != null)
      {
        meshCharacter.Emotion();
      }
    }
    public void Switch()
    {
      if (charaModel != null)
      {
        charaModel.GetVoicePlayer().PlaySwitch();
        charaModel.Switch();
      }
      else if (meshCharacter != null)
      {
        meshCharacter.Switch();
      }
    }
    /// <summary>
    /// Characters charge for ChargeDuration, while buildings close instead.
    /// </summary>
    public void WaitAttack()
    {
      if (charaModel != null)
      {
        charaModel.WaitAttack(ChargeDuration);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.WaitAttack(ChargeDuration);
      }
      else if (buildingModel != null)
      {
        buildingModel.Close();
      }
    }
    public void WaitSpAttack()
    {
      if (charaModel != null)
      {
        charaModel.WaitSpAttack(SpecialMotionId, SpecialEffectId, ChargeDuration);
      }
      else if (meshCharacter != null)
      {
        meshCharacter.WaitSpAttack(SpecialMotionId, SpecialEffectId, ChargeDuration);
      }
      else if (buildingModel != null)
      {
        buildingModel.Close();
      }
    }
    /// <summary>
    /// The voice and the stop effect play before the charge. The stop effect is centered on the
    /// model's Root part and is used only for player characters.
    /// </summary>
    public void WaitSkill()
    {
      if (charaModel != null)
      {
        charaModel.GetVoicePlayer().PlayActiveSkill();
        if (this.isPlayerCharacter == true)
        {
          Transform playerObject = this.model.GetPartsObject(EffectParameter.PlayPartsId.Root).transform;
          OverallEffect.SharedInstance().PlayerSkillStop(true, playerObject.position);
        }
        charaModel.WaitSkill(SkillMotionId, SkillEffectId, ChargeDuration);
      }
    }
    /// <summary>
    /// Resets the per-frame movement and attack area queues for the motion, passes the target info,
    /// then fires. For characters the firing angle is first computed toward Target or
    /// TargetGridPosition, so ranged motions can aim. Strong enemies also take this character path,
    /// because they are held in charaModel.
    /// </summary>
    public void SpecialAttack(int num)
    {
      if (charaModel != null)
      {
        CreateMovePositionInfo(SpecialMotionId);
        CreateAttackAreaInfo(SpecialMotionId);
        SetTargetInfo();
        Vector3 dir;
        float fireAngle;
        Vector3 targetGrid;
        if (Target == null)
        {
          targetGrid = TargetGridPosition;
        }
        else
        {
          targetGrid = Target.GridPosition;
        }
        GetFireParam(targetGrid, out dir, out fireAngle);
        charaModel.SetFireAngle(fireAngle);
        charaModel.SpAttack(SpecialMotionId, SpecialEffectId, num);
      }
      else if (superBoss != null)
      {
        CreateMovePositionInfo(SpecialMotionId);
        CreateAttackAreaInfo(SpecialMotionId);
        SetTargetInfo();
        superBoss.SpecialAttack(SpecialMotionId, num);
      }
    }
    public void Skill(int num)
    {
      if (charaModel != null)
      {
        CreateMovePositionInfo(SkillMotionId);
        CreateAttackAreaInfo(SkillMotionId);
        SetTargetInfo();
        charaModel.Skill(SkillMotionId, SkillEffectId, num, (int)direction);
      }
    }
    #region Move/Area Info

    /// <summary>
    /// Clears any offsets left over from the previous motion so Update stops applying them. The CSV
    /// path is named after the motion id.
    /// </summary>
    private void CreateMovePositionInfo(int motionId)
    {
      movePositionInfo.Clear();
      string path = ToPath("Assets/Assets3D/CSV/Movement/" + motionId.ToString() + ".csv");
      if (File.Exists(path) == true)
      {
      }
    }
    /// <summary>
    /// Clears the marker offsets left from the previous motion, so the marker is removed on the
    /// next Update.
    /// </summary>
    private void CreateAttackAreaInfo(int motionId)
    {
      attackAreaInfo.Clear();
      string path = ToPath("Assets/Assets3D/CSV/AttackArea/" + motionId.ToString() + ".csv");
      if (File.Exists(path) == true)
      {
      }
    }

    #endregion Move/Area Info

    /// <summary>
    /// Changes only the grid x and y; Update applies the new position on its next frame.
    /// </summary>
    public void MoveOffset(float x, float y)
    {
      GridPosition.x += x;
      GridPosition.y += y;
    }

    /// <summary>
    /// Sets the target info, plays the attack on whichever model exists, then schedules the hit
    /// effect for melee attacks. Buildings map 2 and 3 to Attack2 and Attack3, and any other number
    /// to Attack1.
    /// </summary>
    private void AttackCommon(int attackNumber)
    {
      SetTargetInfo();
      if (buildingModel != null)
      {
        switch (attackNumber)
        {
          case 2:
            {
              buildingModel.Attack2();
            }
            break;
          case 3:
            {
              buildingModel.Attack3();
            }
            break;
          default:
            {
              buildingModel.Attack1();
            }
            break;
        }
        // sen_ buildings vanish as soon as they attack.
        if (buildingModel.name.StartsWith("sen_") == true)
        {
          buildingModel.Disappear();
        }

        this.buildingAttackDuration = 1f;  // ビルドガトリング1.5発分発射状態を保ちたいので
      }
      else if (this.meshCharacter != null)
      {
        SoldierSound.PlayAttack(playGameObject.name);
        meshCharacter.Attack(attackNumber, (int)direction);
      }
      else if (charaModel != null)
      {
        charaModel.Attack(attackNumber, (int)direction);
      }
      if (IsRangeAttack == false && AttackHitEffect != null)
      {
        // Attack number n uses delay entry n - 1. The handle is kept only in coroutine and is
        // replaced on each attack.
        coroutine = DelayAction(attackNumber - 1);
        StartCoroutine(coroutine);
      }
    }
    /// <summary>
    /// Example: attack 2 with delays {0.1, 0.3} waits 0.3 seconds before Hit, while attack 3 is out
    /// of range and hits without delay.
    /// </summary>
    IEnumerator DelayAction(int actionNumber)
    {
      float delay = 0f;
      if (HitEffectDelayList != null)
      {
        if (0 <= actionNumber && actionNumber < HitEffectDelayList.Count)
        {
          delay = HitEffectDelayList[actionNumber];
        }
      }
      yield return new WaitForSeconds(delay);
      this.Hit();
      yield return null;
    }
    /// <summary>
    /// With a target, the hit effect plays on the target's model; otherwise it plays at
    /// TargetGridPosition through the global player. AttackHitEffect must be set.
    /// </summary>
    public void Hit()
    {
      if (Target != null)
      {
        Target.model.GetEffectPlayer().PlayEffect(AttackHitEffect.name, this.HitEffectRadius);
      }
      else
      {
        GlobalEffectPlayer.SharedInstance().PlayEffect(AttackHitEffect.name, TargetGridPosition, this.HitEffectRadius, true);
      }
    }
    /// <summary>
    /// All four model fields are tested, so this works whichever kind of object is shown.
    /// </summary>
    public void PauseMotion()
    {
      if (this.charaModel != null)
      {
        charaModel.PauseAnimation();
      }
      if (this.meshCharacter != null)
      {
        this.meshCharacter.PauseAnimation();
      }
      if (this.buildingModel != null)
      {
        this.buildingModel.PauseAnimation();
      }
      if (this.superBoss != null)
      {
        this.superBoss.PauseAnimation();
      }
    }
    public void ResumeMotion()
    {
      if (this.charaModel != null)
      {
        charaModel.ResumeAnimation();
      }
      if (this.meshCharacter != null)
      {
        this.meshCharacter.ResumeAnimation();
      }
      if (this.buildingModel != null)
      {
        this.buildingModel.ResumeAnimation();
      }
      if (this.superBoss != null)
      {
        this.superBoss.ResumeAnimation();
      }
    }
    /// <summary>
    /// Needs model to have been built by Init.
    /// </summary>
    public void PauseEffect()
    {
      this.model.GetEffectPlayer().PauseAllEffects();
    }
    public void ResumeEffect()
    {
      this.model.GetEffectPlayer().ResumeAllEffects();
    }
    /// <summary>
    /// Drops queued offsets so the position and the marker return to normal, then makes the model
    /// visible again with its default color.
    /// </summary>
    public void ResetState()
    {
      movePositionInfo.Clear();
      attackAreaInfo.Clear();
      if (charaModel != null)
      {
        charaModel.Appear();
        charaModel.ResetColor();
      }
      else if (meshCharacter != null)
      {
        meshCharacter.Appear();
        meshCharacter.ResetColor();
      }
      else if (buildingModel != null)
      {
        buildingModel.Appear();
        buildingModel.ResetColor();
      }
      else if (superBoss != null)
      {
        superBoss.Appear();
        superBoss.ResetColor();
      }
    }
    /// <summary>
    /// Swaps the dynamic bone settings between the home set and the normal set stored in the
    /// character's parameter asset. Does nothing when the object is not a character or has no
    /// parameter asset.
    /// </summary>
    public void ChangeDynamicBone(bool forHome)
    {
      CharacterModelParameter charaModelParam;
      if (this.playGameObject != null && this.charaModel != null && this.charaModelParams.TryGetValue(this.playGameObject.name, out charaModelParam))
      {
        this.charaModel.ClearDynamicBones();
        if (forHome == true)
        {
          this.charaModel.SetDynamicBones(ref charaModelParam.dynamicBoneForHome, ref charaModelParam.dynamicBoneColliderForHome);
        }
        else
        {
          this.charaModel.SetDynamicBones(ref charaModelParam.dynamicBone, ref charaModelParam.dynamicBoneCollider);
        }
      }
    }

    /// <summary>
    /// ToPath converts forward slashes to the platform separator for file APIs, and ToSlash
    /// converts back so that paths can be split on '/'.
    /// </summary>
    public static string ToPath(string path)
    {
      return path.Replace('/', Path.DirectorySeparatorChar);
    }
    public static string ToSlash(string path)
    {
      return path.Replace(Path.DirectorySeparatorChar, '/');
    }
  }
}
