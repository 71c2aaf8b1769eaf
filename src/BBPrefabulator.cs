/*
 * After fabulationDelay seconds, creates one copy of prefabToFabulate and destroys this object.
 */
using UnityEngine;

public class BBPrefabulator : MonoBehaviour {

    public GameObject prefabToFabulate;
    public float fabulationDelay = 1.0f;

    // Use this for initialization
	void Start () {
        Invoke("fabulate", fabulationDelay);
	}
	
	void fabulate(){
        Instantiate(prefabToFabulate);
        Destroy(gameObject);
    }
}
