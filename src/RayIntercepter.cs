/*
 * A Graphic that builds an empty mesh, so it draws nothing but can still take part in UI raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
/// <summary>
/// NoraneGUIのマスク用
/// </summary>
public class RayIntercepter : Graphic
{
protected override void OnPopulateMesh(VertexHelper vh)
{
    vh.Clear();
    return;
}
}
}
