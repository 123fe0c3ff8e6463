using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco.GameData
{
	/// <summary>
	/// The player's owned characters, keyed by id.
	/// </summary>
	public interface ICharacterCollection : IGameDataCollection<int, IMyCharacter>
	{
	}
}
