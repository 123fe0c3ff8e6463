/*
 * Each physics step, maps a source object's local position onto this material: x and y to texture
 * offset, z to _TintColor alpha.
 */
using UnityEngine;

public class Connector_Tint : MonoBehaviour
{
	public GameObject sourceObj;
    
	void FixedUpdate()
	{
		GetComponent<Renderer>().material.SetColor("_TintColor", new Color32(255,255,255, (byte)sourceObj.transform.localPosition[2]));//0~255
		GetComponent<Renderer>().material.SetTextureOffset ("_MainTex", new Vector2(sourceObj.transform.localPosition[0], sourceObj.transform.localPosition[1]));
	} 
}
