// Stand-in for the maker's weather-effect component on the weather prefabs: keeps whether it is shown; nothing is drawn.
using UnityEngine;

namespace Jalsato.Unity.Noraneco.Presentation
{
    public class WeatherController : MonoBehaviour
    {
        public bool isShown;

        /// <summary>Attaches the weather object under the given effect root and shows it.</summary>
        public void Init(Transform parent)
        {
            transform.SetParent(parent, false);
            isShown = true;
        }

        public void Shown() { isShown = true; }
        public void Hidden() { isShown = false; }

        /// <summary>Removes the weather object (the name is spelt as the callers spell it).</summary>
        public void Destory() { Destroy(gameObject); }
    }
}
