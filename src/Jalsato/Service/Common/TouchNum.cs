/*
 * Counts the pointers that are not over UI, through a lazily created shared instance, and gives a
 * speed factor scaled to screen width.
 */
using UnityEngine;
using UnityEngine.EventSystems;
namespace Jalsato.Service.Common
{
	public class TouchNum
	{
		private static TouchNum instance_;

		public TouchNum()
		{
				
		}

		public static TouchNum instance
		{
			get {
				if( instance_ == null ){
					instance_ = new TouchNum ();
				}
				return instance_;
			}
		}

		public int Num
		{
			get {
	
				// Touches take priority; mouse button 0 counts as a single pointer only when no
				// touches exist.
				if( Input.touchCount > 0 )
				{
					int num = 0;
					foreach(var touch in Input.touches)
					{
						// Touches over an EventSystem object and touches in the Ended phase are
						// left out of the count.
						if (EventSystem.current.IsPointerOverGameObject(touch.fingerId))
							continue;

						if( touch.phase != TouchPhase.Ended )
							num++;
					}
					return num;
				}
				if( Input.GetMouseButton(0) && !EventSystem.current.IsPointerOverGameObject() )
				{
					return 1;
				}
				return 0;
			}	
		}
	
		//端末が持つ速さの調整値
		public static float VelocityScale {
			get {
				// At 960 pixels wide the factor is 1; at 1920 pixels wide it is 0.5.
				return (960.0f / (float)Screen.width);
			}
		}
	}
}
