// Stands in for the PaperPlaneTools rating plug-in parts src/PaperPlaneTools lacks: RateBox records the call and shows nothing.
using UnityEngine;

namespace PaperPlaneTools
{
    public class Alert
    {
    }

    public class RateBox
    {
        static RateBox instance;

        public static RateBox Instance
        {
            get
            {
                if (instance == null)
                    instance = new RateBox();
                return instance;
            }
        }

        public void Show()
        {
            Debug.Log("[RateBox] Show");
        }

        public void ForceShow()
        {
            Debug.Log("[RateBox] ForceShow");
        }
    }
}
