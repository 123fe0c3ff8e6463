/*
 * On each left click, spawns an orb under the effect wrapper at the clicked point and starts its
 * animator. It then lifts the orb, moves it along a curve to the wrapper's local origin and plays
 * the player flash animation on arrival.
 */
using UnityEngine;

public class SkillBonusPerformanceTest : MonoBehaviour {
	public GameObject OrbOrigin;
	public GameObject effectWrapper;
	public Animator Animator;

	private Animator orbAnimator;

	public void Update()
	{
		if( Input.GetMouseButtonDown( 0 ) ) {
			CreateOrb( Input.mousePosition );
		}
	}

	private void CreateOrb( Vector3 mousePosition )
	{
		// deeper than effect wrapper
		mousePosition.z = -28.5f;

		Vector3 worldPosition = Camera.main.ScreenToWorldPoint( mousePosition );
		GameObject orb = (GameObject)Instantiate( OrbOrigin, worldPosition, Quaternion.identity );
		orb.transform.SetParent( effectWrapper.transform );

		orb.transform.localRotation = Quaternion.Euler( Vector3.zero );

		Vector3 pos =  orb.transform.localPosition;
		pos.z = -8;
		orb.transform.localPosition = pos;
		
		orbAnimator = orb.GetComponentInChildren<Animator>();

		if( orbAnimator != null ) {
			orbAnimator.SetBool( "play", true );
		}

		Vector3 middlePos = ( pos + Vector3.zero ) * 0.5f;
		middlePos.y -= 2;
		// This raises y by 2, so v1, equal to pos, is 2 units above the spawn point, and the first
		// tween lifts the orb there.
		pos.y -= -2;

		Vector3 v1 = Vector3.Slerp( pos, Vector3.zero, 0f );
		Vector3 v2 = Vector3.Slerp( pos, Vector3.zero, 0.333f );
		Vector3 v3 = Vector3.Slerp( pos, Vector3.zero, 0.666f );
		Vector3 v4 = Vector3.Slerp( pos, Vector3.zero, 1.0f );

		Vector3[] path = { v1, v2, v3, v4 };

		LeanTween.moveLocalY( orb, v1.y, 0.333f ).setEase( LeanTweenType.easeOutExpo )
			.setOnComplete( () => {
				LeanTween.moveLocal( orb, path, 0.5f ).setOnComplete( onPlayerFlash ).setEase( LeanTweenType.easeInExpo );
			}
			);
	}

	void onPlayerFlash()
	{
		Animator.Play( "playerFlash", 0, 0.0f );
	}
}
