/*
 * Ranks battle enemies into four kinds, from Boss at zero to Normal at three.
 */
namespace Jalsato.Service.Noraneco.GameData.Battle
{
	public enum BossType
	{
		Boss = 0,
		SubBoss = 1,
		DefenseTarget = 2,
		Normal = 3
	}
}
