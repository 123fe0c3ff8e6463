/*
 * Pairs a master item record with a held quantity, and gives a collection that checks and performs
 * consumption by master item id.
 */
using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco.GameData
{
	public interface IItem : IKey<int>
	{
		Jalsato.Service.Noraneco.Master.Item.Element masterItem { get; }
		int quantity { get; }
	}

	public interface IItemCollection : IGameDataCollection<int, IItem>
	{
		bool CanConsume (int masterItemId, int quantity);
		int Consume (int masterItemId, int quantity);
	}
}
