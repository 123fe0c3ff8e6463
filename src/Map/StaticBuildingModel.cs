/*
 * Building that only sets up its renderers on Init and does nothing each frame.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class StaticBuildingModel : BuildingModel
    {
        public StaticBuildingModel() : base() { }

        public override void Init()
        {
            InitRenderers();
        }

        public override void Update() { }
    }
}
