/*
 * Drags the map with the mouse or a single touch, then animates it back so the upperLeft and
 * lowerRight markers line up with the camera's edges. Update sends a left-button hold or one touch
 * to the drag handlers, which set dirty. A right button or several touches cancel the drag without
 * snapping. Letting go after a drag calls snapback. While snapback's animation runs, snapping
 * blocks all input. BBMapScale posts BBMapPanSnapNotification after its own scale snap so the pan
 * re-aligns to the new size.
 */
using System;
using UnityEngine;

public class BBMapPan : MonoBehaviour
{
	/// <summary>
	/// Set in Start to this component's own GameObject; this is the object every pan and snap
	/// moves.
	/// </summary>
	GameObject movementTarget;

	public GameObject scaleObject;
	public GameObject scaleObject2;

	public GameObject upperLeft;
	public GameObject lowerRight;
	public GameObject textureObj;

	public Camera panCam;

	/// <summary>
	/// True after a frame that handled a drag. A drag's first frame only records downLocation; the
	/// frames after it move the map by the pointer's change.
	/// </summary>
	bool dirty = false;
	/// <summary>
	/// True while snapback's lerp runs; Update and the snap notification do nothing until its
	/// completion callback clears it.
	/// </summary>
	bool snapping = false;

	Vector3 downLocation;
	Vector2 downLocationDifference;

	void Start()
	{
		movementTarget = this.gameObject;

		// BBMapScale posts this notification when its scale snap finishes.
		BBNotificationServer.instance.addObserver( this.gameObject, "BBMapPanSnapNotification" );
	}

	public void BBMapPanSnapNotification()
	{
		if( snapping )
		{
			return;
		}
		snapback();
	}

	public void resetPan()
	{
		movementTarget.transform.localPosition = Vector3.zero;
	}

	void Update()
	{
		if( snapping )
		{
			return;
		}

		if( Input.touchCount == 0 )
		{

			// A right button clears dirty, so releasing it neither pans nor snaps back.
			if( Input.GetMouseButtonDown( 1 ) || Input.GetMouseButton( 1 ) )
			{
				dirty = false;
				return;
			}

			if( Input.GetMouseButtonDown( 0 ) || Input.GetMouseButton( 0 ) )
			{
				handleSingleMouse();
				dirty = true;
				return;
			}

			// Reached only on the first frame with no input after a drag, so the snap fires once
			// per release.
			if( dirty )
			{
				snapback();
			}

			dirty = false;

			return;
		}

		// Several touches are a pinch for BBMapScale. Clearing dirty means that a later single
		// touch starts afresh, from its own position.
		if( Input.touchCount > 1 )
		{
			dirty = false;
			return;
		}

		if( Input.touchCount == 1 )
		{
			handleSingleTouch();
			dirty = true;
			return;
		}


	}

	void handleSingleMouse()
	{

		if( dirty )
		{
			Vector3 currentPointer = Input.mousePosition;
			Vector3 diff = currentPointer - downLocation;

			// Converts screen pixels into the zoomed map's local units. For example, with scales 2
			// and 1.5 a 30 pixel drag moves the map 10 units.
			diff = diff / ( scaleObject.transform.localScale.x * scaleObject2.transform.localScale.x );

			Vector3 pos = movementTarget.transform.localPosition;
			pos.x += diff.x;
			pos.y += diff.y;

			// The mouse keeps the offset within a third of textureObj's scale, while touch allows
			// half. With a texture x scale of 3000 that is ±1000 for the mouse and ±1500 for
			// touch.
			if( pos.x > textureObj.transform.localScale.x / 3.0f )
			{
				pos.x = textureObj.transform.localScale.x / 3.0f;
			}
			else if( pos.x < -textureObj.transform.localScale.x / 3.0f )
			{
				pos.x = -textureObj.transform.localScale.x / 3.0f;
			}

			if( pos.y > textureObj.transform.localScale.y / 3.0f )
			{
				pos.y = textureObj.transform.localScale.y / 3.0f;
			}
			else if( pos.y < -textureObj.transform.localScale.y / 3.0f )
			{
				pos.y = -textureObj.transform.localScale.y / 3.0f;
			}

			movementTarget.transform.localPosition = pos;

			// The reference is reset every frame, so each frame applies only the change since the
			// last one.
			downLocation = Input.mousePosition;
		}
		else
		{
			downLocation = Input.mousePosition;
		}

	}

	void handleSingleTouch()
	{
		Vector2 currentPosition = Input.GetTouch( 0 ).position;
		if( dirty )
		{
			Vector3 currentPointer = new Vector3( currentPosition.x, currentPosition.y, 0 );
			Vector3 diff = currentPointer - downLocation;

			diff = diff / ( scaleObject.transform.localScale.x * scaleObject2.transform.localScale.x );

			Vector3 pos = movementTarget.transform.localPosition;
			pos.x += diff.x;
			pos.y += diff.y;

			if( pos.x > textureObj.transform.localScale.x / 2.0f )
			{
				pos.x = textureObj.transform.localScale.x / 2.0f;
			}
			else if( pos.x < -textureObj.transform.localScale.x / 2.0f )
			{
				pos.x = -textureObj.transform.localScale.x / 2.0f;
			}

			if( pos.y > textureObj.transform.localScale.y / 2.0f )
			{
				pos.y = textureObj.transform.localScale.y / 2.0f;
			}
			else if( pos.y < -textureObj.transform.localScale.y / 2.0f )
			{
				pos.y = -textureObj.transform.localScale.y / 2.0f;
			}

			movementTarget.transform.localPosition = pos;

			// The Vector2 touch position converts to a Vector3 with z set to 0.
			downLocation = Input.GetTouch( 0 ).position;
		}
		else
		{
			downLocation = new Vector3( currentPosition.x, currentPosition.y, 0 );
		}

	}


	/// <summary>
	/// Moves the target so that panToObj's world x and y land on the world origin, then snaps
	/// without animation so the map edges stay in view.
	/// </summary>
	void panToPosition( GameObject panToObj )
	{
		Vector3 targetPosition = panToObj.transform.position;
		Vector3 worldPointPosition = new Vector3( targetPosition.x, targetPosition.y, 0 );
		Vector3 curPos = movementTarget.transform.position;
		curPos.x -= worldPointPosition.x;
		curPos.y -= worldPointPosition.y;
		movementTarget.transform.position = curPos;
		snapbackInstant();
	}

	/// <summary>
	/// Works out the same correction as snapback but applies it at once, without a lerp and without
	/// setting snapping.
	/// </summary>
	public void snapbackInstant()
	{
		Vector3 currPos;

		Vector3 currPosUL = panCam.WorldToViewportPoint( upperLeft.transform.position );
		Vector3 currPosLR = panCam.WorldToViewportPoint( lowerRight.transform.position );

		currPos = panCam.WorldToViewportPoint( upperLeft.transform.position );

		Vector3 moveAmount = Vector3.zero;

		// Viewport (0,1) is the view's top-left corner, which the upperLeft marker is aligned to.
		Vector3 vP = panCam.ViewportToWorldPoint( new Vector3( 0f, 1f, 0f ) );
		bool pushed = false;
		// In viewport units, a map width under 1 means the map is narrower than the view. It is
		// then centred by moving x to 0, and pushed stops the lower-right pass from overriding
		// that.
		if( currPosLR.x - currPosUL.x < 1 )
		{
			pushed = true;
			moveAmount.x = -movementTarget.transform.position.x;
		}
		else
		{
			// If upperLeft lies inside the view, there is a gap at the left or top. For example,
			// UL at viewport x 0.2 gives a negative move that shifts the map left until its edge
			// meets the screen edge.
			if( currPos.x > 0 && currPos.x < 1 )
			{
				moveAmount.x = vP.x - upperLeft.transform.position.x;
			}
			if( currPos.y > 0 && currPos.y < 1 )
			{
				moveAmount.y = vP.y - upperLeft.transform.position.y;
			}
		}
		currPos = panCam.WorldToViewportPoint( lowerRight.transform.position );

		vP = panCam.ViewportToWorldPoint( new Vector3( 1f, 0f, 0f ) );
		// If the map is shorter than the view, it is centred vertically instead.
		if( currPosUL.y - currPosLR.y < 1 )
		{
			moveAmount.y = -movementTarget.transform.position.y;
			if( currPos.x > 0 && currPos.x < 1 )
			{
				if( !pushed )
				{
					moveAmount.x = vP.x - lowerRight.transform.position.x;
				}
			}
		}
		else
		{
			// The lower-right checks run last, so when both markers are inside the view, the right
			// and bottom alignment wins.
			if( currPos.x > 0 && currPos.x < 1 )
			{
				moveAmount.x = vP.x - lowerRight.transform.position.x;
			}
			if( currPos.y > 0 && currPos.y < 1 )
			{
				moveAmount.y = vP.y - lowerRight.transform.position.y;
			}
		}
		Vector3 endMovement = movementTarget.transform.position + moveAmount;
		movementTarget.transform.position = endMovement;
	}


	public void snapback()
	{
		Vector3 currPos;

		Vector3 currPosUL = panCam.WorldToViewportPoint( upperLeft.transform.position );
		Vector3 currPosLR = panCam.WorldToViewportPoint( lowerRight.transform.position );

		currPos = panCam.WorldToViewportPoint( upperLeft.transform.position );

		Vector3 moveAmount = Vector3.zero;

		Vector3 vP = panCam.ViewportToWorldPoint( new Vector3( 0f, 1f, 0f ) );
		bool pushed = false;
		if( currPosLR.x - currPosUL.x < 1 )
		{
			pushed = true;
			moveAmount.x = -movementTarget.transform.position.x;
		}
		else
		{
			if( currPos.x > 0 && currPos.x < 1 )
			{
				moveAmount.x = vP.x - upperLeft.transform.position.x;
			}
			if( currPos.y > 0 && currPos.y < 1 )
			{
				moveAmount.y = vP.y - upperLeft.transform.position.y;
			}
		}
		currPos = panCam.WorldToViewportPoint( lowerRight.transform.position );

		vP = panCam.ViewportToWorldPoint( new Vector3( 1f, 0f, 0f ) );
		if( currPosUL.y - currPosLR.y < 1 )
		{
			moveAmount.y = -movementTarget.transform.position.y;
			if( currPos.x > 0 && currPos.x < 1 )
			{
				if( !pushed )
				{
					moveAmount.x = vP.x - lowerRight.transform.position.x;
				}
			}
		}
		else
		{
			if( currPos.x > 0 && currPos.x < 1 )
			{
				moveAmount.x = vP.x - lowerRight.transform.position.x;
			}
			if( currPos.y > 0 && currPos.y < 1 )
			{
				moveAmount.y = vP.y - lowerRight.transform.position.y;
			}
		}

		Vector3 endMovement = movementTarget.transform.position + moveAmount;

		// Set before the 0.1 s lerp starts and cleared only by its completion callback.
		snapping = true;

		BBAnimationHelper.lerpMe( this, 0.1f, delegate( Single lerpValue )
		{
			// Each step lerps from the current position, not from a saved start point.
			movementTarget.transform.position = Vector3.Lerp( movementTarget.transform.position, endMovement, lerpValue );
		}, delegate
		{
			snapping = false;
		} );
	}
}
