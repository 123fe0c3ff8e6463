/*
 * Lets an element fill its own state from parsed LitJson data.
 */
using LitJson;

namespace Jalsato.Service.Noraneco.GameData
{
	public interface GameDataCollectionElementBase
	{
		void LoadData (JsonData data);
	}
}
