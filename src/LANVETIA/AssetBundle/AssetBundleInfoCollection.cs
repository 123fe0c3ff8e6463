using System;
using System.Collections.Generic;
using UnityEngine;

namespace LANVETIA.AssetBundle
{
    /// <summary>
    /// The catalogue shipped in assetbundlesinfo.unity3d as "&lt;target&gt;_info": one entry per bundle with
    /// its hash, CRC, estimated size and the assets it holds.
    /// </summary>
    public class AssetBundleInfoCollection : ScriptableObject
    {
        public List<Info> assetBundles = new List<Info>();

        [Serializable]
        public class Info
        {
            public string assetBundleName;
            /// <summary>The bundle's Hash128 as 32 hex digits.</summary>
            public string hash;
            /// <summary>CRC-32 of the bundle file; 0 skips the check.</summary>
            public uint crc;
            /// <summary>Size in bytes, used for the download budget.</summary>
            public long size;
            public List<AssetInfo> assetsInfo = new List<AssetInfo>();
        }

        [Serializable]
        public class AssetInfo
        {
            public string assetName;
            /// <summary>Null when the asset has no sub-assets.</summary>
            public List<string> subAssetNames;
        }
    }
}
