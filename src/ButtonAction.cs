/*
 * Names the choices a button can trigger: retry, reboot or pass.
 */
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    [Serializable]
    public enum ButtonAction
    {
        Retry,
        Reboot,
        Pass,
    }
}
