/*
 * Reads the first touch each frame, shows a trail prefab while it moves, and on release turns the
 * drag into one of four swipe directions, which is passed to every registered handler. A Began
 * phase records the start point and destroys any earlier trail; Ended or Canceled compares the end
 * point with that start. Handlers are added and removed through the two public methods, and while
 * none are registered Update returns at once.
 */
using UnityEngine;
using UnityEngine.Events;
using BBGamelib;
using XftWeapon;

namespace VALVIDOR.Shared
{
	public class SwipeController : MonoBehaviour
	{
		public enum kSwipeDirection
		{
			left,
			right,
			up,
			down,
		}

		private Vector2 _startPosition;
		private bool _isDragging;
		private Vector2 _trailPrePosition;
		private XWeaponTrail _trail;

		/// <summary>
		/// Screen-space distance in pixels that the drag from start to end must exceed; shorter
		/// drags reset without notifying handlers.
		/// </summary>
		public float triggerMinDistance = 125f;

		private utList<UnityAction<kSwipeDirection>> _handleSwipeDelegates = new utList<UnityAction<kSwipeDirection>>();

		public SwipeController()
		{
		}

		void Start()
		{
			reset();
		}

		void Update()
		{
			if (_handleSwipeDelegates.head == null)
			{
				return;
			}

			Vector2 currentPosition = Vector2.zero;
			bool is_end = false;
			if (Input.touchCount > 0)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Began)
				{
					_startPosition = Input.GetTouch(0).position;
					_isDragging = true;

					currentPosition = _startPosition;

					if (_trail != null)
					{
						Destroy(_trail.gameObject);
						_trail = null;
					}
				}
				else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
				{
					currentPosition = Input.GetTouch(0).position;
					is_end = true;
				}
				else if (Input.GetTouch(0).phase == TouchPhase.Moved)
				{
					if (_trail == null)
					{
						float distance = Vector2.Distance(Input.mousePosition, _startPosition);
						// The trail is only created once the pointer is more than 15 pixels from
						// the start point.
						if (distance > 15f)
						{
							_trailPrePosition = _startPosition;

							_trail = GameObject.Instantiate(Resources.Load<XWeaponTrail>("Prefabs/SwipeTrail"));
							_trail.transform.SetParent(transform);
							_trail.transform.position = Camera.main.ScreenToWorldPoint(_startPosition);
						}
					}

					if (_trail != null)
					{
						Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

						_trailPrePosition = pos;

						_trail.transform.LookAt(pos, Vector3.right);
						_trail.transform.position = pos;
					}
				}
			}

			if (_isDragging && is_end)
			{
				if (_handleSwipeDelegates.head != null)
				{
					Vector2 diff = currentPosition - _startPosition;

					// Example: start (100,100) and end (300,150) give a magnitude of about 206,
					// above 125, so a direction is chosen.
					if (diff.magnitude > triggerMinDistance)
					{
						float diffX = diff.x;
						float diffY = diff.y;

						kSwipeDirection direction;

						// The larger axis decides; equal magnitudes fall to the vertical branch,
						// so a difference of (130,-130) gives down.
						if (Mathf.Abs(diffX) > (Mathf.Abs(diffY)))
						{
							if (diffX < 0)
							{
								direction = kSwipeDirection.left;
							}
							else
							{
								direction = kSwipeDirection.right;
							}
						}
						else
						{
							if (diffY < 0)
							{
								direction = kSwipeDirection.down;
							}
							else
							{
								direction = kSwipeDirection.up;
							}
						}

						for (utNode<UnityAction<kSwipeDirection>> node = _handleSwipeDelegates.head; node != null; node = node.next)
						{
							node.obj(direction);
						}
					}

					// Reset runs whether or not the drag was long enough, so the next Began starts
					// fresh.
					reset();
				}
				else
				{
					reset();
				}
			}
		}

		private void reset()
		{
			_startPosition = Vector2.zero;
			_isDragging = false;

			if (_trail != null)
			{
				// The trail fades out here rather than being destroyed; it is destroyed at the
				// next touch's Began.
				_trail.StopSmoothly(0.15f);
			}
		}

		public void addHandleSwipeDelegate(UnityAction<kSwipeDirection> del)
		{
			_handleSwipeDelegates.DL_APPEND(del);
		}

		public void removeHandleSwipeDelegate(UnityAction<kSwipeDirection> del)
		{
			_handleSwipeDelegates.DL_DELETE(del);
		}
	}
}
