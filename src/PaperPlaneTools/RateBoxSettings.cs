/*
 * Holds rate-box options; UseIOSReview starts false until a caller sets it.
 */
using UnityEngine;

namespace PaperPlaneTools
{
    public class RateBoxSettings
    {
        public RateBoxSettings()
        {
            UseIOSReview = false;
        }

        public bool UseIOSReview
        {
            get;
            set;
        }
    }
}
