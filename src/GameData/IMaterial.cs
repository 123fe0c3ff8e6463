/*
 * Mirrors IItem as a master item and a quantity, with a collection that looks up by master item id
 * and lists enhance and evolve materials.
 */
using Jalsato.Service.Noraneco;
using System.Collections;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco.GameData
{
	public interface IMaterial : IKey<int>
	{
		Jalsato.Service.Noraneco.Master.Item.Element masterItem { get; }
		int quantity { get; }
	}

	public interface IMaterialCollection : IGameDataCollection<int, IMaterial>
	{
		IMaterial TryGetByMasterItemId (int masterItemId);
		IList<IMaterial> GetEnhanceMaterials ();
		IList<IMaterial> GetEvolveMaterials ();
	}
}
