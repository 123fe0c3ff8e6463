/*
 * Each filter is its own power of two, so filters combine with bitwise or; All, 16777215, sets the
 * low 24 bits.
 */
namespace Jalsato.Service.Noraneco
{
	public enum WeaponFilter
	{
		None = 0,
		LargeSword = 1,
		DoubleSword = 2,
		Hummer = 4,
		Knuckle = 8,
		Fire = 16,
		Water = 32,
		Thunder = 64,
		Plant = 128,
		Evolvable = 256,
		Part = 512,
		All = 16777215
	}
}
