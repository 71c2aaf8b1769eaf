/*
 * Moves a shadow object after a target, following only the chosen axes and keeping the other axes
 * at the starting position, and scales it by how far the target is along those fixed axes. The
 * object detaches from its parent at start and is removed through PoolDestroy once its target is
 * gone.
 */
using UnityEngine;

namespace Tin
{
    public class TrackingShadow : MonoBehaviour
    {
        public Transform target;

        [Header("Tracking Axis")]
        public bool X = false;
        public bool Y = false;
        public bool Z = false;

        [Header("Offsets")]
        public Vector3 ShadowOffset = Vector3.zero;

        public float DistanceScaleRatio;
        public bool CastToGround;

        Transform _transform;

        Vector3 init_scale;
        Vector3 init_pos;

        void Start()
        {
            _transform = transform;
            init_scale = _transform.localScale;
            // The world position is recorded before detaching; the fixed axes keep using it.
            init_pos = _transform.position;

            // Detached so a moving parent no longer carries the shadow; only CalculatePosition
            // moves it from here on.
            _transform.SetParent(null);
        }

        void Update()
        {
            if (target != null)
            {
                CalculatePosition();
            }
            else
            {
                gameObject.PoolDestroy();
            }
        }

        void CalculatePosition()
        {
            Vector3 target_pos = target.position;

            Vector3 new_pos = target_pos;

            if (!X)
                new_pos.x = init_pos.x;
            if (!Y)
                new_pos.y = init_pos.y;
            if (!Z)
                new_pos.z = init_pos.z;

            _transform.position = new_pos + ShadowOffset;

            Vector3 new_scale = init_scale;
            // Tracked axes copy the target, so their diff is 0; only the fixed axes add distance.
            Vector3 diff = new Vector3(Mathf.Abs(target_pos.x - new_pos.x),
                Mathf.Abs(target_pos.y - new_pos.y), Mathf.Abs(target_pos.z - new_pos.z));

            // Each scale axis grows by the distance on the other two axes times the ratio, clamped
            // to [-1, 1], so it ranges from 0 to double its start. E.g. ratio 0.1 with the target
            // 3 units off on the fixed y axis gives x and z scale 1.3 times their start.
            new_scale.x += new_scale.x * Mathf.Clamp((diff.y + diff.z) * DistanceScaleRatio, -1f, 1f);
            new_scale.y += new_scale.y * Mathf.Clamp((diff.x + diff.z) * DistanceScaleRatio, -1f, 1f);
            new_scale.z += new_scale.z * Mathf.Clamp((diff.y + diff.x) * DistanceScaleRatio, -1f, 1f);

            _transform.localScale = new_scale;
        }
    }

}
