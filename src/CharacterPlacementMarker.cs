/*
 * Gathers twenty individually assigned marker transforms into the markers array during Awake, in
 * order, so index 0 is marker1 and index 19 is marker20; any unassigned marker becomes a null
 * entry.
 */
using UnityEngine;

public class CharacterPlacementMarker : MonoBehaviour
{
	public Camera characterCamera;
	public Transform marker1;
	public Transform marker2;
	public Transform marker3;
	public Transform marker4;
	public Transform marker5;
	public Transform marker6;
	public Transform marker7;
	public Transform marker8;
	public Transform marker9;
	public Transform marker10;
	public Transform marker11;
	public Transform marker12;
	public Transform marker13;
	public Transform marker14;
	public Transform marker15;
	public Transform marker16;
	public Transform marker17;
	public Transform marker18;
	public Transform marker19;
	public Transform marker20;

	public Transform[] markers;

	void Awake()
	{
		// Replaces whatever array was assigned to markers in the Inspector.
		markers = new Transform[]{
			marker1, marker2, marker3, marker4, marker5,
			marker6, marker7, marker8, marker9, marker10,
			marker11, marker12, marker13, marker14, marker15,
			marker16, marker17, marker18, marker19, marker20
		};
	}
}
