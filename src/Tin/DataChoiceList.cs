/*
 * Lets the player step through a fixed list of option keys stored under one data key, showing each
 * option through a localisation key built from a prefix and the option. Start selects the stored
 * option, and Change moves the selection and writes it back.
 */
using UnityEngine;

namespace Tin
{
    public class DataChoiceList : MonoBehaviour
    {
        public string DataKey;
        public LocalisedTMP Label;
        public string[] TargetKeys;

        [Tooltip("Prefix to separate the config's translated title from its backend title. eg. 'turnspeed_low' might become 'settings_turnspeed_low'")]
        public string LabelConfigPrefix;

        private int current;

        private void Start()
        {
            string key = Data.Get<string>(DataKey);

            for(int i = 0; i < TargetKeys.Length; i++)
            {
                if(key == TargetKeys[i])
                {
                    // If the stored value matches no entry, current keeps its default of 0 and the
                    // first option is shown.
                    current = i;
                    break;
                }
            }

            Label.SetLabelContentKey(LabelConfigPrefix + TargetKeys[current]);
        }

        public void Change(int i)
        {
            // Wraps by one step at each end: with three options, Change(-1) from index 0 gives 2,
            // and Change(1) from index 2 gives 0.
            current += i;

            if(current < 0)
            {
                current = TargetKeys.Length - 1;
            }
            else if(current > TargetKeys.Length - 1)
            {
                current = 0;
            }


            Label.SetLabelContentKey(LabelConfigPrefix + TargetKeys[current]);

            

            Data.Set(DataKey, TargetKeys[current]);
        }
    }

}
