/*
 * A component holding inspector-set data for a mock battle performance: motion event lists for
 * players, enemies, super bosses, fixed objects and special objects, asset name lists, flash and
 * game speed patterns, and effect and sound name prefixes. MockBattlePerformanceBase hands it to
 * FetchMockParameter.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
  public class MockBattlePerformanceParam : MonoBehaviour
  {
    public List <Map.BattlePerformanceParameter.MotionEventStatus> PlayerMotionEventStatus;
    public List <Map.BattlePerformanceParameter.MotionEventStatus> EnemyMotionEventStatus;
    public List <Map.BattlePerformanceParameter.MotionEventStatus> SuperBossMotionEventStatus;
    public List <Map.BattlePerformanceParameter.MotionEventStatus> FixedObjectMotionEventStatus;
    public List <Map.BattlePerformanceParameter.MotionEventStatus> SpecialObjectMotionEventStatus;

    public List <Map.BattlePerformanceParameter.SpecifiedObjectNames> FixedObjectAssetNames;
    public List <Map.BattlePerformanceParameter.SpecifiedObjectNames> SpecialObjectAssetNames;
    public List <Map.BattlePerformanceParameter.FlashParameter> FlashPattern;
    public List <Map.BattlePerformanceParameter.GameSpeedParameter> GameSpeedPattern;

    public string EffectNamePrefix;
    public string SoundNamePrefix;
  }
}
