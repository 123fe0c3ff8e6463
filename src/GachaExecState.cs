/*
 * Names the stages of a gacha run, numbered 0 to 6 in the order they are declared.
 */
using System;

namespace Jalsato.Service.Noraneco {
  [Flags]
  public enum GachaExecState {
    OnInitialize = 0,
    OnStart = 1,
    OnPerformance = 2,
    OnAppearance = 3,
    OnWaitForEnd = 4,
    OnEnd = 5,
    Done = 6
  }
}
