/*
 * Fetches the player's present count from the server and caches it in presentNum before passing
 * the error and count on to the optional callback.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

namespace Jalsato.Service.Noraneco
{
    public class PresentManager : Singleton<PresentManager>
    {
        public int presentNum { get; private set; }

        public void GetPresentCount(System.Action<GameData.ErrorCode, int> onFinish)
        {
            GameDataManager.Instance.player.GetPresentCount((error, count) =>
            {
                // The count is stored even when the error code reports a failure.
                presentNum = count;
                if (onFinish != null)
                {
                    onFinish(error, count);
                }
            });
        }
    }
}
