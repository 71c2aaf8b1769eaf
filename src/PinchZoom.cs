/*
 * Scales a RectTransform uniformly with a two-finger pinch, kept between MinScale and MaxScale,
 * and snaps back to MinScale on a double tap. scale_current holds the zoom, and Update writes it
 * to the target every frame before reading touch input.
 */
using UnityEngine;

/// <summary>
/// Applies zoom and rotate to whatever it's attached to.
/// </summary>
public class PinchZoom : MonoBehaviour
{
  [SerializeField]
  private RectTransform Target;

  public float ZoomLerpSpeed = 5f;
  public float MinScale = 1f;
  public float MaxScale = 5f;

  private float scale_current = 1f;

  Vector2 lastmousepos = Vector2.zero;

  private Vector2 velocity = Vector2.zero;
  private float deceleration = 0.135f;
  private float velocity_scale = 0.04f;

  void Start()
  {
    if (Target == null)
      Target = transform as RectTransform;

    // The zoom starts from the target's current x scale, clamped into range, and all three axes
    // are then set equal to it.
    scale_current = Mathf.Clamp(Target.localScale.x, MinScale, MaxScale);
    Target.localScale = Vector3.one * scale_current;
  }

  void Update()
  {
    // This runs before the button check, so the last zoom value is still applied on frames with no
    // input.
    Target.localScale = Vector3.one * scale_current;

    if (!Input.GetMouseButton(0)) return;

    if (Input.touchCount == 2)
    {
      Touch t1 = Input.GetTouch(0);
      Touch t2 = Input.GetTouch(1);

      Vector2 p1 = t1.position - t1.deltaPosition;
      Vector2 p2 = t2.position - t2.deltaPosition;

      float prevdist = (p1 - p2).magnitude;
      float currdist = (t1.position - t2.position).magnitude;

      // Moving fingers apart gives a negative delta, which raises the scale: a distance going from
      // 200 to 250 gives -50 * 0.04 = -2, so the target is scale_current + 2.
      float pinchDelta = prevdist - currdist;
      pinchDelta *= velocity_scale;

      // The scale only eases toward the clamped target. At 60 fps and a speed of 5, it covers
      // about 8% of the gap each frame.
      scale_current = Mathf.Lerp(scale_current, Mathf.Clamp(scale_current - pinchDelta, MinScale, MaxScale), Time.deltaTime * ZoomLerpSpeed);
    }
    else if (Input.touchCount == 1)
    {
      if(Input.GetTouch(0).phase == TouchPhase.Began)
      {
        if(Input.GetTouch(0).tapCount == 2)
        {
          scale_current = MinScale;
        }
      }
    }
  }
}
