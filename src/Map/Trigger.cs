using System;

namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// Bits of a field object's effect trigger (NoranecoPlugin.MapObject.effectTrigger).
	/// </summary>
	[Flags]
	public enum Trigger : ulong
	{
		SpBonusDefeat = 1UL << 13,
	}
}
