/*
 * Holds one protected map Part field, reachable only from subclasses, and declares no methods.
 */
using static Jalsato.Service.Noraneco.GameData.Player;
using static Jalsato.Service.Noraneco.GameData.Character;
using Jalsato.Service.Noraneco.Map;

namespace Jalsato.Service.Noraneco {
    public class QuestSceneData {
        // マップ.
        protected Part partData;
    }
}
