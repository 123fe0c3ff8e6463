using UnityEngine;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Holds no state; the constructor does nothing.
    /// </summary>
    public class RtsClient
    {
        public RtsClient()
        {
        }
    }
}
