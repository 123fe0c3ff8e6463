using System;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Scene masks for UIEvent; each bit is the SceneType bit of the same scene.
	/// </summary>
	[Flags]
	public enum SceneBitFlag
	{
		Battle = (int)SceneType.Battle,
	}
}
