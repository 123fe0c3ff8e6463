using UnityEngine;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace RtsClient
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

    /// <summary>
    /// The reply an IRtsCommand hands to onReceiveRts; the receiver only needs to know it arrived.
    /// </summary>
    public class RtsResponse
    {
    }
}
