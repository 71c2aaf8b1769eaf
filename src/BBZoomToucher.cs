/*
 * Drags and pinch-scales this object from touch or mouse input, then eases it back so its first
 * zoom tile keeps covering the camera viewport. Update routes input each frame: two or more
 * touches go to handleMultiTouch, one touch to handleSingleTouch, and the mouse button to
 * handleSingleMouse, while any release triggers needToRecenter. The fields touchDown, touchDown1,
 * touchDown2 and mouseDown carry the previous frame's positions between calls. The BBDisableZoomer
 * and BBEnableZoomer notifications pause and resume all of this, and zoomIn and zoomOut tween the
 * scale in steps of 1.5x.
 */
using UnityEngine;
using System.Collections;

public class BBZoomToucher : MonoBehaviour
{
	public bool singleTouch;
	public bool multiTouch;
	/// <summary>
	/// Set after a pinch applies a scale. The next frame with no touches clears it through
	/// needToRezoom, and that frame skips the mouse and reset branches.
	/// </summary>
	public bool zoomDone;
	private Vector2 touchDown1;
	private Vector2 touchDown2;
	private Vector3 mouseDown;
	public float touchScaleFactor = 0.01f;
	public float scaleMoveFactor = 0.1f;
	public float minViewScale 	= 1.5f;
	public float minScale 	= 2.0f;
	public float maxScale 	= 102.0f;
	/// <summary>
	/// When true, the next handler call only records a start point and does not move anything. It
	/// returns to true when no input is active.
	/// </summary>
	public bool touchDown = true;
	
	private bool doZoom = true;
	
	
	/// <summary>
	/// This is the fraction of the zoom collider's size that needToRecenter treats as the tile's
	/// right and bottom extent. Start recomputes it from the configured resolution.
	/// </summary>
	private Vector2 offsetFactor = new Vector2(0.8339844f, 0.867f);
	void Start()
	{
		BBNotificationServer.instance.addObserver(gameObject, "BBDisableZoomer");		
		BBNotificationServer.instance.addObserver(gameObject, "BBEnableZoomer");
		if(ConfigManager.instance != null)
		{
			Vector2 res = (Vector2)ConfigManager.instance.vector2ForKey("BBMAP_RESOLUTION");
			int checker = 256;
			// checker doubles from 256 until it is strictly greater than both dimensions. A
			// resolution of (1708, 1734) gives 2048 and an offsetFactor of about (0.834, 0.847),
			// while a dimension of exactly 512 gives 1024.
			while(checker <= res.x || checker <= res.y) {
				checker *= 2;
			}
			offsetFactor = new Vector2(res.x / checker, res.y / checker);
		}
	}
	
	public void BBDisableZoomer()
	{
		doZoom = false;
	}
	public void BBEnableZoomer()
	{
		doZoom = true;
	}
	
	
	
	void Update()
	{
		
		if(!doZoom)
		{
			return;
		}	
		
		// This check runs before the branches below, so a recenter tween can start on the same
		// frame that a drag still applies its last movement.
		if(Input.GetMouseButtonUp(0) || (Input.touchCount >= 1 && Input.touches[0].phase == TouchPhase.Ended) )
		{	
			needToRecenter();
		}
		
		// Touch takes precedence over the mouse. The mouse branch is reached only when there are
		// no touches and no pending zoomDone.
		if(Input.touchCount > 1)
		{
			handleMultiTouch();
		}
		else if(Input.touchCount > 0)
		{
			handleSingleTouch();
		}
		else if(Input.touchCount == 0 && zoomDone)
		{
			needToRezoom();
		}
		else if(Input.GetMouseButton(0))
		{
			handleSingleMouse();
		}
		else
		{
			// With no input at all, the next press starts a fresh drag or pinch instead of moving
			// by a delta from stale positions.
			touchDown = true;
			singleTouch = false;
			multiTouch = false;
		}

		
	}
	
	
	public void needToRezoom()
	{
		zoomDone = false;
	}	
	
	
	/// <summary>
	/// Lerps the x and y scale from the current x scale to endScale, then recenters. Mathf.Lerp
	/// clamps t, so the final pass, where t has passed 1, sets exactly endScale before the loop
	/// exits.
	/// </summary>
	IEnumerator tweenZoom( float endScale, float duration ) 
	{
		float fStartTime = Time.time;
		float fLerpLength = duration;// seconds
		float fCurrLerp = (Time.time - fStartTime)/fLerpLength;
		float startScale = transform.localScale.x;
		
		while (fCurrLerp <= 1.0f)
		{
			fCurrLerp = (Time.time - fStartTime)/fLerpLength;			
			Vector3 localScale = new Vector3( Mathf.Lerp( startScale, endScale, fCurrLerp ), Mathf.Lerp( startScale, endScale, fCurrLerp ) );
			transform.localScale = localScale;
			yield return null;
		}
		
		needToRecenter();
	}
	/// <summary>
	/// This is the same tween as tweenZoom, but a result below minViewScale chains a second 0.25 s
	/// tween up to minViewScale, and that tween does the recentering.
	/// </summary>
	IEnumerator tweenClickZoom( float endScale, float duration ) 
	{
		float fStartTime = Time.time;
		float fLerpLength = duration;// seconds
		float fCurrLerp = (Time.time - fStartTime)/fLerpLength;
		float startScale = transform.localScale.x;
		
		while (fCurrLerp <= 1.0f)
		{
			fCurrLerp = (Time.time - fStartTime)/fLerpLength;			
			Vector3 localScale = new Vector3( Mathf.Lerp( startScale, endScale, fCurrLerp ), Mathf.Lerp( startScale, endScale, fCurrLerp ) );
			transform.localScale = localScale;
			yield return null;
		}
		
		if(transform.localScale.x < minViewScale)
		{
			StartCoroutine( tweenZoom(minViewScale, 0.25f) );
		}
		else
		{
		needToRecenter();
		}
	}
	
	
	/// <summary>
	/// Builds a target position that pulls the first zoom tile's edges out to the viewport borders,
	/// then tweens there over 0.25 s. Each of the four checks converts an edge point to viewport
	/// space. If that edge has come inside the view (left x&gt;0, right x&lt;1, top y&lt;1, bottom
	/// y&gt;0), the coordinate is clamped to the border and the world-space gap is added to endPos.
	/// </summary>
	public void needToRecenter()
	{
		BBZoomSimple zoom = GetComponent<BBZoomSimple>();
		if(zoom == null)
		{
			// Without a BBZoomSimple there is no tile to measure, so nothing moves.
			return;
		}
		GameObject zt = zoom.getZoomTile(0);
		Vector3 endPos = transform.position;
		
		
		Vector3 viewCheck;
		
		
		viewCheck = Camera.main.WorldToViewportPoint(zt.GetComponent<Renderer>().bounds.min);
		if(viewCheck.x > 0.0f)
		{
			viewCheck.x = 0.0f;
			endPos += Camera.main.ViewportToWorldPoint( viewCheck ) - zt.GetComponent<Renderer>().bounds.min;
		}
		
		
		// The right edge is the left bound plus offsetFactor.x of the collider size, so a
		// 10-unit-wide collider with a factor of 0.834 puts it 8.34 units to the right. Only the x
		// viewport coordinate is tested.
		viewCheck = Camera.main.WorldToViewportPoint(zt.GetComponent<Renderer>().bounds.min + zoom.GetComponent<Collider>().bounds.size*offsetFactor.x);
		if(viewCheck.x < 1.0f)
		{
			viewCheck.x = 1.0f;
			endPos += Camera.main.ViewportToWorldPoint( viewCheck ) - (zt.GetComponent<Renderer>().bounds.min + zoom.GetComponent<Collider>().bounds.size*offsetFactor.x);
		}
		
		viewCheck = Camera.main.WorldToViewportPoint(zt.GetComponent<Renderer>().bounds.max);
		if(viewCheck.y < 1.0f)
		{
			viewCheck.y = 1.0f;
			endPos += Camera.main.ViewportToWorldPoint( viewCheck ) - zt.GetComponent<Renderer>().bounds.max;
		}
		
		
		// The bottom edge is measured down from the top bound by offsetFactor.y of the collider
		// size, mirroring the right-edge check.
		viewCheck = Camera.main.WorldToViewportPoint(zt.GetComponent<Renderer>().bounds.max - zoom.GetComponent<Collider>().bounds.size*offsetFactor.y);
		if(viewCheck.y > 0.0f)
		{
			viewCheck.y = 0.0f;
			endPos += Camera.main.ViewportToWorldPoint( viewCheck ) - (zt.GetComponent<Renderer>().bounds.max - zoom.GetComponent<Collider>().bounds.size*offsetFactor.y);
		}
		
		
		// Passing the current euler angles keeps the rotation unchanged, so only position is
		// animated.
		StartCoroutine( tween(endPos, transform.eulerAngles, 0.25f) );
		
	}
	
	/// <summary>
	/// Eases localPosition and eulerAngles toward their targets. Vector3.Lerp clamps t, so the last
	/// frame lands exactly on endPos.
	/// </summary>
	IEnumerator tween( Vector3 endPos, Vector3 endRot, float duration ) 
	{
		float fStartTime = Time.time;
		float fLerpLength = duration;// seconds
		float fCurrLerp = (Time.time - fStartTime)/fLerpLength;
	    Vector3 startPos = transform.localPosition;
		Vector3 startRot = transform.eulerAngles;
		
        while (fCurrLerp <= 1.0f)
        {
			fCurrLerp = (Time.time - fStartTime)/fLerpLength;
			transform.localPosition = Vector3.Lerp( startPos, endPos, fCurrLerp );
			transform.eulerAngles = Vector3.Lerp( startRot, endRot, fCurrLerp );
            yield return null;
        }
	}
		
	
	/// <summary>
	/// The first call stores the press point. Later calls convert the previous and current mouse
	/// positions to world space and translate by their difference, so the object follows the
	/// cursor.
	/// </summary>
	public void handleSingleMouse()
	{
		if(touchDown)
		{
			mouseDown = Input.mousePosition;
			touchDown = false;
		}
		else
		{
			Vector3 touchPos = Input.mousePosition;
			Vector3 oldTouch = Camera.main.ScreenToWorldPoint(mouseDown);
			Vector3 newTouch = Camera.main.ScreenToWorldPoint(touchPos);
			Vector3 delta = newTouch - oldTouch;
			transform.Translate( delta.x, delta.y, 0.0f );
			
			mouseDown = touchPos;
		}
		
	}
	
	
	public void handleSingleTouch()
	{
		// After a pinch, lifting one finger leaves multiTouch set. No panning happens until every
		// touch ends and Update clears the flags.
		if(multiTouch)
		{
			return;
		}
		singleTouch = true;
		Touch touch = Input.GetTouch(0);
		if(touchDown)
		{
			touchDown1 = touch.position;
			touchDown = false;
		}
		else
		{
			// Get movement of the finger since last frame
			Vector2 touchPos = touch.position;
			Vector2 oldVector = touchDown1;
			Vector3 newTouch = Camera.main.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, 0.0f));
			Vector3 oldTouch = Camera.main.ScreenToWorldPoint(new Vector3(oldVector.x, oldVector.y, 0.0f));
			
			
			// Move object across XY plane
			Vector3 delta = newTouch - oldTouch;
			transform.Translate( delta.x, delta.y, 0.0f );
			
			
			// Storing this frame's position makes the next delta relative to this frame, not to
			// the original press point.
			touchDown1 = touch.position;
		}
	}
	
	public void handleMultiTouch()
	{
		multiTouch = true;
		Touch touch1 = Input.GetTouch(0);
		Touch touch2 = Input.GetTouch(1);
		// Recording restarts whenever a finger newly lands, so a finger joining or replacing
		// another does not cause a jump from stale positions.
		if(touchDown || touch1.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began)
		{
			touchDown1 = touch1.position;
			touchDown2 = touch2.position;
			touchDown = false;
		}
		else
		{
			// Get the distance between touches this frame
			float oldDistance = (touchDown1 - touchDown2).magnitude;
			float currentDistance = (touch1.position - touch2.position).magnitude;
			
			// If both stored points coincide, the ratio below would divide by zero, so the frame
			// is skipped.
			if(oldDistance == 0) {
				return;
			}
			
			// Get the difference in distance between this frame and the last frame
			float scale = currentDistance / oldDistance;
		
			Vector3 scales = transform.localScale;
			
			// The ratio is clamped so the new x scale stays within [minScale, maxScale]. For
			// example, an x scale of 3 with a ratio of 0.5 would give 1.5, so the ratio becomes
			// 2/3 and the scale lands on 2.
			if(((transform.localScale.x * scale) < minScale)) {
				scale = minScale/scales.x;
			}
			if(((transform.localScale.x * scale) > maxScale)) {
				scale = maxScale/scales.x;
			}
			
			
			// Apply the scale
			scales.x *= scale;
			scales.y *= scale;
			
			transform.localScale = scales;
			
			
			// When clamping leaves a ratio of 1, as when already at maxScale, the method returns
			// before storing touchDown1 and touchDown2. The next frame therefore compares against
			// the older points.
			if(scale == 1.0f)
				return;
			
			
			/*
			
			Scaling mechanism
			
			1. Find Center
			2. Find distance from touches to center
			3. Apply behind the center
			
			
			*/

			
			// Find center of touches						
			Vector3 touch1WorldPos = Camera.main.ScreenToWorldPoint(touchDown1);
			// The pivot comes from last frame's finger positions, flattened onto the object's z so
			// that the offset below stays in the XY plane.
			Vector3 touch2WorldPos = Camera.main.ScreenToWorldPoint(touchDown2);
			touch1WorldPos.z = transform.position.z;
			touch2WorldPos.z = transform.position.z;
			Vector3 center = Vector3.Lerp(touch1WorldPos, touch2WorldPos, 0.5f);	

			
			// Get vector between center and this scaling node in 2D
			Vector3 deltaVector = transform.position - center;
			
			// From center, travel along new delta and multiply by (scale-1)
			// Imagine scale-1 acting as a percentage of distance to travel, then add back to old position
			// if scale>1 zooming In, if scale<1 zooming Out
			float scaledDistance = deltaVector.magnitude * scale;

			
			// Moves the object along the line from the pinch center by (scale − 1) times its
			// distance. An object 4 units away with a scale of 1.5 moves 2 units further out.
			transform.Translate( deltaVector.normalized * scaledDistance- deltaVector );
			zoomDone = true;
			
			
			// Store this frames touch data for next cycle
			touchDown1 = touch1.position;
			touchDown2 = touch2.position;
		}
	}
	
	
	public void zoomIn() {
		handleClickZoom(transform.localScale.x*1.5f);	
	}
	
	public void zoomOut() {
		handleClickZoom(transform.localScale.x/1.5f);		
	}
	
	/// <summary>
	/// A target below minScale becomes minViewScale. With the defaults, a zoomOut from 2.4 targets
	/// 1.6, which is below 2.0 and so becomes 1.5.
	/// </summary>
	public void handleClickZoom(float scale) {
		
		if(scale < minScale) {
			scale = minViewScale;
		}
		if(scale > maxScale)
		{
			scale = maxScale;
		}
		
		StartCoroutine(tweenClickZoom(scale, 0.25f));
	}
	
	
}
