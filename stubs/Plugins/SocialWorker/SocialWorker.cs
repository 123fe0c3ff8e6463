// Stand-in for the SocialWorker share-sheet plug-in: no share sheet here, so a chooser answers NotAvailable.
using System;

namespace SWorker
{
    public static class SocialWorker
    {
        // TResult is the game's SocialWorkerResult (src/SWorker), which this project cannot reference.
        public static void CreateChooser<TResult>(string message, string imagePath, Action<TResult> onResult) where TResult : struct, Enum
        {
            if (onResult != null) onResult((TResult)Enum.Parse(typeof(TResult), "NotAvailable"));
        }
    }
}
