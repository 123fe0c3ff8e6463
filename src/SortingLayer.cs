/*
 * Applies a sorting layer name and order to every Renderer on the same GameObject, in edit mode
 * too. Awake pushes the serialized values through the property setters, and OnValidate does the
 * same whenever they change in the Inspector. SortingLayerAttribute is an empty marker placed on
 * the name field.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class SortingLayer : MonoBehaviour
{
[SerializeField, SortingLayer]
private string layerName = "Default";
[SerializeField]
private int orderInLayer = 0;

private Renderer _renderer;

void Awake()
{
    LayerName = layerName;
    OrderInLayer = orderInLayer;
}

public string LayerName
{
    get { return layerName; }
    set
    {
        layerName = value;
        // 同じGameObjectのRendererを配列として取得
        foreach (Renderer renderer in GetComponents<Renderer>())
        {
            // Setting the property both stores the value and pushes it to each renderer, so the
            // field and the renderers stay in step.
            renderer.sortingLayerName = layerName;
        }
    }
}

public int OrderInLayer
{
    get { return orderInLayer; }
    set
    {
        orderInLayer = value;
        foreach (Renderer renderer in GetComponents<Renderer>())
        {
            renderer.sortingOrder = orderInLayer;
        }
    }
}

void OnValidate()
{
    LayerName = layerName;
    OrderInLayer = orderInLayer;
}
}

class SortingLayerAttribute : PropertyAttribute
{
}
