/*
 * Holds references for one mission entry: value text, star image, reward icon and reward name; no
 * behavior.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using UnityEngine;

    public class UIEventQuestMission : MonoBehaviour
    {
        public UIText missionValue;
        public UIImage starOn;
        public CommonIconWidget rewardIcon;
        public UIText rewardName;
    }
}
