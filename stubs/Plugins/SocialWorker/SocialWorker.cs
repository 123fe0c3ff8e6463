// Stand-in for the SocialWorker share-sheet plug-in: no share sheet here, so a chooser answers NotAvailable.
using System;
using System.Collections.Generic;

namespace SWorker
{
    public static class SocialWorker
    {
        /// <summary>The messages a chooser was opened with.</summary>
        public static readonly List<string> sharedMessages = new List<string>();

        // TResult is the game's SocialWorkerResult (src/SWorker), which this project cannot reference.
        public static void CreateChooser<TResult>(string message, string imagePath, Action<TResult> onResult) where TResult : struct, Enum
        {
            sharedMessages.Add(message);
            if (onResult != null) onResult((TResult)Enum.Parse(typeof(TResult), "NotAvailable"));
        }
    }
}
