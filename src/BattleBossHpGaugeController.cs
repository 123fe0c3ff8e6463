using UnityEngine;

namespace Jalsato.Service.Noraneco
{
/// <summary>
/// ボスＨＰゲージを挿げるコントローラ
/// </summary>
public class BattleBossHpGaugeController : NoranecoViewController
{
}
}
