using Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.GameData.Map;
using Jalsato.Service.Noraneco.GameData.Map.Area;
using Jalsato.Service.Noraneco.GameData.Map.Spot;
using Jalsato.Service.Noraneco.GameData.Dungeon;
using Jalsato.Service.Noraneco.GameData.Database;
using Jalsato.Service.Noraneco.GameData.TypeDefinition;
using Jalsato.Service.Noraneco.RequestQuest;
using Jalsato.Service.Noraneco.GameData.Dungeon.RequestQuest;
using Jalsato.Service.Noraneco.GameData.Dungeon.BadStatus;
using Jalsato.Service.Noraneco.GameData.Dungeon.BadStusuActivateCondition;
using Jalsato.Service.Noraneco.GameData.Character;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.GameData.Map.DecorationItem;

namespace Jalsato.Service.Noraneco {
    /// <summary>
    /// Data holder for the quest scene; it only keeps the map part.
    /// </summary>
    public class QuestSceneData {
        // マップ.
        protected Part partData;
    }
}
