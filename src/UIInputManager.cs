/*
 * Turns raw touch and mouse input into one gesture state per frame (tap, hold, swipe or pinch) and
 * lets callers query it. Update must run once per frame before the query methods, because it
 * resets the state to None at the start and sets it again only on the frame a gesture is
 * recognised. With one touch it reads the mouse position and button API, with two it reads both
 * touches, and with none or more than two it clears everything. Swipe and pinch are suppressed
 * when the gesture began over an EventSystem UI object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalsato.Service.Noraneco
{
    public class UIInputManager : Singleton<UIInputManager>
    {
        /// <summary>
        /// INERTIA is the share of momentum kept per step, INERTIA_THRESHOLD the magnitude below
        /// which momentum stops, and SWIPE_SCALE multiplies the per-frame swipe delta.
        /// </summary>
        const float INERTIA = 0.25f;
        const float INERTIA_THRESHOLD = 0.1f;
        const float SWIPE_SCALE = 1.3f;

        float holdTimeThreshold = 1.0f;
        float swipeDistanceThreshold = 10f;
        float pinchDistanceThreshold = 10f;
        Vector2 startPosition;
        Vector2 currentPosition;
        Vector2 diffPosition;
        float startPinchDistance;
        float prevPinchDistance;
        float pinchDistance;
        float touchStartTime;
        State currentState;
        /// <summary>
        /// Set when a touch begins over UI and kept true only while the pointer stays over UI; once
        /// false it stays false until the next touch starts.
        /// </summary>
        bool onTouchUI;

        public Vector3 GetInertia(Vector3 inertia)
        {
            // Below the threshold the result is zero, so repeated damping ends rather than
            // shrinking forever.
            if (inertia.magnitude < INERTIA_THRESHOLD)
                return Vector3.zero;
            // Returns the part of the input that remains after damping; with deltaTime 0 the power
            // is 0.25 and the result is 75 percent of the input.
            return inertia - inertia * Mathf.Pow(INERTIA, 1f - Time.deltaTime);
        }

        public bool IsLocked()
        {
            // True only on frames where Update recognised a swipe or pinch, whether or not it
            // started over UI.
            return currentState == State.Swipe || currentState == State.Pinch;
        }

        /// <summary>
        /// ドラッグ、ホールドの時間と移動距離が閾値以下ならタップ判定になる前に、値をあらかじめ設定しておくメソッド、デフォルト値はhold = 1.0f, swipe = 10.0f, pinch = 10.0f
        /// </summary>
        /// <param name="hold"></param>
        /// <param name="swipe"></param>
        /// <param name="pinch"></param>
        public void SetThreshold(float hold, float swipe, float pinch)
        {
            this.holdTimeThreshold = hold;
            this.swipeDistanceThreshold = swipe;
            this.pinchDistanceThreshold = pinch;
        }

        public bool Tap(out Vector2 tapPos)
        {
            tapPos = startPosition;
            return currentState == State.Tap;
        }

        public bool Hold(out Vector2 tapPos, out float time)
        {
            tapPos = startPosition;
            time = Time.time - touchStartTime;
            return currentState == State.Hold;
        }

        public bool Swipe(out Vector2 diff)
        {
            // diffPosition is only the movement since the previous frame, so a 10-pixel move
            // reports a diff of 13.
            diff = SWIPE_SCALE * diffPosition;
            return currentState == State.Swipe && !onTouchUI;
        }

        public bool Pinch(out Vector2 center, out float prevDistance, out float distance)
        {
            // The center is the midpoint recorded when the second finger went down and does not
            // follow the fingers afterwards.
            center = startPosition;
            distance = pinchDistance;
            prevDistance = prevPinchDistance;

            return currentState == State.Pinch && !onTouchUI;
        }

        public void Update()
        {
            currentState = State.None;

            int touchCount = Input.touchCount;

            // With exactly one touch the mouse API is read, which relies on Unity's mouse
            // simulation from the first touch.
            if (touchCount == 1)
            {
                var touchPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

                if (Input.GetMouseButtonDown(0))
                {
                    touchStartTime = Time.time;
                    currentPosition = startPosition = touchPos;
                    onTouchUI = IsPointerOverEventUI();
                }
                else if (Input.GetMouseButton(0))
                {
                    diffPosition = touchPos - currentPosition;

                    currentPosition = touchPos;
                    // A touch that has left UI once is never treated as over UI again during this
                    // press.
                    onTouchUI = onTouchUI ? IsPointerOverEventUI() : false;

                    // Swipe is reported on every held frame while the distance from the start
                    // point stays above the threshold, not only on the first.
                    if (Vector2.Distance(startPosition, currentPosition) > swipeDistanceThreshold)
                    {
                        currentState = State.Swipe;
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    currentPosition = touchPos;

                    // Tap or Hold is decided only on release, and only when the total movement is
                    // below the swipe threshold; a distance exactly equal to the threshold gives
                    // neither. With the default 1.0-second threshold, a 0.4-second press is a tap
                    // and a 1.5-second press is a hold.
                    if (Vector2.Distance(startPosition, currentPosition) < swipeDistanceThreshold)
                        currentState = (Time.time - touchStartTime < holdTimeThreshold) ? State.Tap : State.Hold;

                    onTouchUI = false;
                }
                else
                {
                    onTouchUI = false;
                }

                return;
            }
            else if (touchCount == 2)
            {
                var touch0 = Input.GetTouch(0);
                var touch1 = Input.GetTouch(1);

                // When either finger has just touched down, the midpoint and starting distance are
                // recorded and no gesture is reported for that frame.
                if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)
                {
                    touchStartTime = Time.time;
                    startPosition = (touch0.position + touch1.position) * 0.5f;
                    startPinchDistance = Vector2.Distance(touch0.position, touch1.position);
                    pinchDistance = startPinchDistance;
                    onTouchUI = IsPointerOverEventUI();

                    return;
                }

                if ((touch0.phase == TouchPhase.Moved || touch0.phase == TouchPhase.Stationary) &&
                 (touch1.phase == TouchPhase.Moved || touch1.phase == TouchPhase.Stationary))
                {
                    // The previous distance is kept so Pinch can report how the spread changed
                    // since the last frame.
                    prevPinchDistance = pinchDistance;
                    pinchDistance = Vector2.Distance(touch0.position, touch1.position);

                    // Pinch is judged against the starting distance; starting at 200 with
                    // threshold 10, a distance of 215 counts as a pinch.
                    if (Mathf.Abs(pinchDistance - startPinchDistance) > pinchDistanceThreshold)
                    {
                        currentState = State.Pinch;
                    }

                    onTouchUI = onTouchUI ? IsPointerOverEventUI() : false;
                }
                else if (touch0.phase == TouchPhase.Ended || touch0.phase == TouchPhase.Canceled)
                {
                    // When one finger lifts, the state is cleared and the remaining finger becomes
                    // the new start point, so any gesture after that starts afresh.
                    Clear();

                    startPosition = touch1.position;
                    touchStartTime = Time.time;
                    currentPosition = startPosition;
                    onTouchUI = false;
                }
                else if (touch1.phase == TouchPhase.Ended || touch1.phase == TouchPhase.Canceled)
                {
                    Clear();

                    startPosition = touch0.position;
                    touchStartTime = Time.time;
                    currentPosition = startPosition;
                    onTouchUI = false;
                }
                else
                {
                    onTouchUI = false;
                }

                return;
            }

            // Reached with zero or more than two touches, which also stops any gesture in
            // progress.
            Clear();
            onTouchUI = false;
        }

        private void Clear()
        {
            startPosition = Vector2.zero;
            currentPosition = Vector2.zero;
            pinchDistance = 0f;
            startPinchDistance = 0f;
            touchStartTime = 0f;
            currentState = State.None;
        }

        private bool IsPointerOverEventUI()
        {
            EventSystem eventSystem = EventSystem.current;
            // Checks the pointer only when an event system exists; otherwise it reports false.
            if (eventSystem != null)
            {
                // The parameterless check covers the mouse pointer; each active touch is then
                // checked by its finger id.
                if (eventSystem.IsPointerOverGameObject())
                {
                    return true;
                }

                foreach (Touch touch in Input.touches)
                {
                    if (eventSystem.IsPointerOverGameObject(touch.fingerId))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private enum State
        {
            None,
            Tap,
            Hold,
            Swipe,
            Pinch,
        }
    }
}
