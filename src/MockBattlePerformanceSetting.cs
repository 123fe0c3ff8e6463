/*
 * Sets up a mock battle scene. Start runs the base Start and then Init, and afterwards asks
 * battlePerformance to create each listed player, enemy, super boss and gate. Each actor is
 * created from its GameObject's name, with its list position as the index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
  public class MockBattlePerformanceSetting : MockBattlePerformanceBase
  {
    public List<GameObject> PlayerList;
    public List<GameObject> PlayerWeaponList;
    public List<GameObject> EnemyList;
    public List<GameObject> EnemyWeaponList;
    public List<GameObject> SuperBossList;
    public List<GameObject> GateList;

    public override void Start()
    {
      base.Start();
      this.Init();
      for (int i = 0; i < PlayerList.Count; ++i)
      {
        // PlayerWeaponList must hold at least as many entries as PlayerList, because it is read at
        // the same index.
        battlePerformance.TryCreatePlayer(PlayerList[i].name, PlayerWeaponList[i].name, i, string.Empty);
      }
      for (int i = 0; i < EnemyList.Count; ++i)
      {
        // Enemies past the end of EnemyWeaponList get a null weapon, so that list may be shorter.
        string weapon = null;
        if (i < EnemyWeaponList.Count)
        {
          weapon = EnemyWeaponList[i].name;
        }
        battlePerformance.TryCreateEnemy(EnemyList[i].name, weapon, i);
      }
      for (int i = 0; i < SuperBossList.Count; ++i)
      {
        battlePerformance.TryCreateSuperBoss(SuperBossList[i].name, i);
      }
      for (int i = 0; i < GateList.Count; ++i)
      {
        battlePerformance.TryCreateGate(GateList[i].name, i);
      }
    }
  }
}
