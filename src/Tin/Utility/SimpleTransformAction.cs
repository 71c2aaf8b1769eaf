/*
 * Applies a steady rotation, move or scale to its own transform, given as a per-second value,
 * either every frame or once per interval.
 */
using UnityEngine;

namespace Tin.Utility
{
    public class SimpleTransformAction : MonoBehaviour
    {
        public TransformAction Action;
        private Transform _transform;
        [SerializeField]
        private Vector3 value = Vector3.zero;
        [SerializeField]
        float interval = 0f;

        private float interval_current;

        private void Start()
        {
            _transform = transform;
            interval_current = interval;
        }

        private void Update()
        {
            // With interval 0.5, frames count down about half a second; on the first frame the
            // countdown is 0 or below, the timer resets and the action runs once. With interval 0
            // it runs every frame.
            if(interval_current > 0)
            {
                interval_current -= Time.deltaTime;
                return;
            }
            else
            {
                interval_current = interval;
            }

            // The change uses the current frame's deltaTime, not the elapsed interval, so a longer
            // interval gives less total motion.
            switch (Action)
            {
                case TransformAction.Rotate: _transform.Rotate(value * Time.deltaTime); break;
                case TransformAction.Move: _transform.position += value * Time.deltaTime; break;
                case TransformAction.Scale: _transform.localScale += value * Time.deltaTime; break;
            }
        }
    }
}
