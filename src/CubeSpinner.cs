using UnityEngine;

/// <summary>
/// Turns the object by speed degrees a second on each axis while enabled.
/// </summary>
public class CubeSpinner : MonoBehaviour
{
    public Vector3 speed = new Vector3(15f, 30f, 0f);

    void Update()
    {
        transform.localEulerAngles += speed * Time.deltaTime;
    }
}
