/*
 * Blinks this object's renderer every blinkSpeed seconds with a coroutine that keeps running while
 * blink stays true.
 */
using UnityEngine;
using System.Collections;

public class BBBlinkingCursor : MonoBehaviour {
	public float blinkSpeed = 0.25f;

	private bool blink;
	private Renderer localRenderer;



	void Start()
	{
		startBlinking();
	}


	void startBlinking()
	{
		blink = true;
		StartCoroutine(doBlink());
	}
	
	
	void stopBlinking()
	{
		// The loop ends after its current wait, and the renderer stays as it was last set.
		blink = false;
	}

	IEnumerator doBlink()
	{
		while(blink == true)
		{

		  GetComponent<Renderer>().enabled = !GetComponent<Renderer>().enabled;
		  yield return new WaitForSeconds(blinkSpeed);

		}
	}
}
