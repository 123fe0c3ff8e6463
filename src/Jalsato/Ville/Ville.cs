/*
 * Declares a handled state interface and a switchable table of named mesh program objects.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalsato.Ville
{
    public interface IState
    {
        object Handle();
        bool Stockable();
    }

    /// <summary>
    /// Copying this struct copies the dictionary reference, so all copies share one dictionary.
    /// </summary>
    public struct MeshProgramObjects {
        public bool enable;
        public Dictionary<string, MeshProgramObject> programObjects;
    }


}
