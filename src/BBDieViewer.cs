/*
 * Shows a single die model turned to a requested value by interpolating its local Euler angles
 * toward an entry in rotations over rotationTime, with preset color helpers and a self-repeating
 * random test.
 */
using UnityEngine;
using System.Collections;

public class BBDieViewer : MonoBehaviour {
    
    public Vector3[] rotations;

    public GameObject model;

    public float rotationTime = .3f;
    public Color theColor = Color.grey;

    // Use this for initialization
    void Start()
    {

    }

    public void setGreen()
    {
        setDieColor(new Color(0, .5f, 0, 1));
    }

    public void setRed()
    {
        setDieColor(new Color(.5f, 0, 0, 1));
    }

    public void setWhite()
    {
        setDieColor(new Color(.5f, .5f, .5f, 1));
    }

    public void setBlue()
    {
        setDieColor(new Color(0, 0, .5f, 1));
    }

    public void setDieColor(Color aColor)
    {
        model.GetComponent<Renderer>().material.color = aColor;
    }

    public void test1()
    {
        // The int Random.Range gives 1–6; test1 reschedules itself every 2 s with no stop.
        setDieValue(Random.Range(1, 7));
        Invoke("test1", 2f);
    }

    public void setDieValue(int dieValue)
    {
        StartCoroutine(moveToValue(dieValue, rotationTime));
    }

    public IEnumerator moveToValue(int dieValue, float time)
    {
        // rotations is indexed by value minus one, so it needs at least six entries for values
        // 1–6.
        Vector3 endAngle = rotations[dieValue - 1];

        Vector3 startAngle = model.transform.localEulerAngles;

        float fStartTime = Time.time;
        float fLerpLength = time;
        float fCurrLerp = (Time.time - fStartTime) / fLerpLength;

        // The last frame can compute a fraction above 1, which Vector3.Slerp clamps, so the model
        // ends on the target angles.
        while (fCurrLerp <= 1)
        {
            fCurrLerp = (Time.time - fStartTime) / fLerpLength;
            model.transform.localEulerAngles = Vector3.Slerp(startAngle, endAngle, fCurrLerp);
            yield return null;
        }
    }
}
