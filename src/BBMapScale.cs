/*
 * Zooms the object uniformly with the scroll wheel or a two-finger pinch. Scale may overshoot
 * minScale and maxScale by bounceFactor while input lasts. On any frame with no touches and no
 * scroll, an out-of-range scale is animated back into range over 0.5 s. Then
 * BBMapPanSnapNotification is posted so BBMapPan re-aligns the map. During that animation,
 * snapping blocks all input.
 */
using UnityEngine;
using System;

public class BBMapScale : MonoBehaviour
{
	/// <summary>
	/// With these defaults, the overshoot range during input is 0.5 (1 × 0.5) to 9 (6 + 6 × 0.5).
	/// </summary>
	public float maxScale = 6.0f;
	public float minScale = 1.0f;
	public float bounceFactor = 0.5f;

	GameObject scaleTarget;

	bool dirty = false;
	bool snapping = false;

	Vector3 downLocation0;
	Vector3 downLocation1;
	Vector2 downLocationDifference;

	void Start()
	{
		scaleTarget = this.gameObject;
	}

	public void resetScale()
	{
		scaleTarget.transform.localScale = Vector3.one * minScale;
	}

	void Update()
	{
		if( snapping )
		{
			return;
		}

		if( Input.touchCount == 0 )
		{
			if( Input.GetAxis( "Mouse ScrollWheel" ) != 0 )
			{
				handleScaleMouse();
				dirty = true;
				return;
			}

			if( Input.GetMouseButtonDown( 0 ) || Input.GetMouseButton( 0 ) )
			{
				dirty = false;
			}

			// Only x is compared, since every path here keeps the three axes equal.
			if( scaleTarget.transform.localScale.x < minScale )
			{
				snapping = true;
				BBAnimationHelper.lerpMe( this, 0.5f, delegate( Single lerpValue )
				{
					scaleTarget.transform.localScale = Vector3.Lerp( scaleTarget.transform.localScale, Vector3.one * minScale, lerpValue );
				}, delegate
				{
					snapping = false;
					BBNotificationServer.instance.postNotification( "BBMapPanSnapNotification" );
				} );
			}

			if( scaleTarget.transform.localScale.x > maxScale )
			{
				snapping = true;
				BBAnimationHelper.lerpMe( this, 0.5f, delegate( Single lerpValue )
				{
					scaleTarget.transform.localScale = Vector3.Lerp( scaleTarget.transform.localScale, Vector3.one * maxScale, lerpValue );
				}, delegate
				{
					snapping = false;
					BBNotificationServer.instance.postNotification( "BBMapPanSnapNotification" );
				} );
			}
		}

		// One touch, or three or more, falls through to clear dirty, and no snap-back happens
		// because that check is only in the no-touch branch.
		if( Input.touchCount == 2 )
		{
			handleDoubleTouch();
			dirty = true;
			return;
		}

		dirty = false;
	}

	void handleScaleMouse()
	{
		Debug.Log( "handleScaleMouse" );

		float scrollAmount = Input.GetAxis( "Mouse ScrollWheel" );

		// Scroll is added straight to the scale and clamped to the overshoot limits. For example,
		// with min 1 and bounce 0.5, a scale of 0.6 scrolled by -0.2 would be 0.4 and is held at
		// 0.5.
		if( scaleTarget.transform.localScale.x + scrollAmount < minScale * bounceFactor )
		{
			scaleTarget.transform.localScale = new  Vector3( minScale * bounceFactor, minScale * bounceFactor, minScale * bounceFactor );
		}
		else if( scaleTarget.transform.localScale.x + scrollAmount > maxScale + ( maxScale * bounceFactor ) )
		{
			scaleTarget.transform.localScale = new  Vector3( maxScale + ( maxScale * bounceFactor ), maxScale + ( maxScale * bounceFactor ), maxScale + ( maxScale * bounceFactor ) );
		}
		else
		{
			scaleTarget.transform.localScale = new  Vector3( scaleTarget.transform.localScale.x + scrollAmount, scaleTarget.transform.localScale.y + scrollAmount, scaleTarget.transform.localScale.z + scrollAmount );
		}
	}

	void handleDoubleTouch()
	{
		Debug.Log( "handleDoubleTouch" );

		Vector2 position0 = Input.GetTouch( 0 ).position;
		Vector2 position1 = Input.GetTouch( 1 ).position;

		// A pinch's first frame only records the finger positions; later frames scale by the ratio
		// of the current to the previous finger distance.
		if( !dirty )
		{
			downLocation0 = new Vector3( position0.x, position0.y, 0 );
			downLocation1 = new Vector3( position1.x, position1.y, 0 );
		}
		else
		{
			Vector3 downLocationvector3 = downLocation0 - downLocation1;
			float downLocationdistance = downLocationvector3.magnitude;

			// The Vector2 difference converts to a Vector3 with z set to 0.
			Vector3 fingerDistance = position0 - position1;

			float finalDist = fingerDistance.magnitude;

			// For example, fingers moving from 200 px apart to 220 px give 1.1, turning a scale of
			// 2 into 2.2.
			float scale = finalDist / downLocationdistance;

			if( scaleTarget.transform.localScale.x * scale < minScale * bounceFactor )
			{
				scaleTarget.transform.localScale = new  Vector3( minScale * bounceFactor, minScale * bounceFactor, minScale * bounceFactor );
			}
			else if( scaleTarget.transform.localScale.x * scale > maxScale + ( maxScale * bounceFactor ) )
			{
				scaleTarget.transform.localScale = new  Vector3( maxScale + ( maxScale * bounceFactor ), maxScale + ( maxScale * bounceFactor ), maxScale + ( maxScale * bounceFactor ) );
			}
			else
			{
				scaleTarget.transform.localScale *= scale;
			}

			// Stored every frame, so each ratio is against the previous frame, not against the
			// pinch's start.
			downLocation0 = new Vector3( position0.x, position0.y, 0 );
			downLocation1 = new Vector3( position1.x, position1.y, 0 );



		}
	}
}
