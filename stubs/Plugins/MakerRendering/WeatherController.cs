// Stand-in for the maker's weather-effect component on the weather prefabs: placed under its effect root; nothing is drawn.
using UnityEngine;

namespace Jalsato.Unity.Noraneco.Presentation
{
    public class WeatherController : MonoBehaviour
    {
        /// <summary>Attaches the weather object under the given effect root.</summary>
        public void Init(Transform parent)
        {
            transform.SetParent(parent, false);
        }

        public void Shown() { }
        public void Hidden() { }

        /// <summary>Removes the weather object (the name is spelt as the callers spell it).</summary>
        public void Destory() { Destroy(gameObject); }
    }
}
