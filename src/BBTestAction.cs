/*
 * Logs a line when it gets doTouchUp or doTouchDown.
 */
using UnityEngine;
using UnityEngine.UI;

public class BBTestAction : MonoBehaviour
{
	private void doTouchUp()
	{ 
		print("touch UP!!");
	}

	private void doTouchDown()
	{
		print("touch Down!!");
	}
}
