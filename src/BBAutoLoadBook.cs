/*
 * After loadDelay seconds, sends setBookToLoad to this object's components; missing receivers are
 * ignored.
 */
using UnityEngine;

public class BBAutoLoadBook : MonoBehaviour {
	public float loadDelay = 0.5f;
	// Use this for initialization
	void Start () {
		Invoke("doIt", loadDelay);
	}
	
	void doIt()
	{
		this.gameObject.SendMessage("setBookToLoad", SendMessageOptions.DontRequireReceiver);
	}
}
