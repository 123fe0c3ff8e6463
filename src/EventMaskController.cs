/*
 * Holds one UIImage field, mask, on a NoranecoViewController and adds no behavior.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// イベントマスクプレハブ制御用クラス.
    /// </summary>
    public class EventMaskController : NoranecoViewController
    {
        public UIImage mask;
    }
    
}
