/*
 * Wraps one master table: it takes ScriptableObject data, reports its type and handles the end of
 * loading.
 */
using System;
using UnityEngine;

namespace Jalsato.Master
{
    public interface IMasterWrapper
    {
        void SetData(ScriptableObject data);
        Type GetMasterType();
        void OnFinishMasterLoad();
        void Destroy();
    }
}
