/*
 * Pairs a material with the callback that takes that material to release it.
 */
using UnityEngine;

using System;

namespace Jalsato.Ville
{
public class TextureContext2 {
    public Material material;
    public Action<Material> unloader;
    public TextureContext2(Material m, Action<Material> u)
    {
        this.material = m;
        this.unloader = u;
    }
}
}
