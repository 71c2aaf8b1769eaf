/*
 * Each frame, clamps the rect's top offset at zero, restoring the height captured in Start and
 * halting the scroll's momentum, and sets the scroll sensitivity by platform.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HackScrollFix : MonoBehaviour {

	public RectTransform rectTransform;
    public ScrollRect scroll;
    float sizeY;

    void Start()
    {
        sizeY = rectTransform.sizeDelta.y;
        
    }

    void Update () {


		Vector2 offMax = rectTransform.offsetMax;
		
		if(offMax.y < 0) {

			offMax.y = 0; 
			rectTransform.offsetMax = offMax;

			Vector2 sizeDelta = rectTransform.sizeDelta;
			sizeDelta.y = sizeY;
			rectTransform.sizeDelta = sizeDelta;
			
			scroll.StopMovement();

			
		}

        if (scroll != null && scroll.IsActive())
        {
            // Applied every frame while active, so a sensitivity set elsewhere is overwritten.
            scroll.scrollSensitivity = TinConfigs.GetPlatform() == Tin.Platform.PC ? 24 : 1.6f;
        }
        

    }
}
