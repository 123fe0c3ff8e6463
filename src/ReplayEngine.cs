/*
 * Holds only a settable Pause flag; its constructor does nothing.
 */
using UnityEngine;
using LitJson;

namespace Jalsato.Service.Noraneco {
    public class ReplayEngine
    {
        public ReplayEngine()
        {
        }

        public bool Pause { get; set; }
    }
}
