/*
 * Maps each stat type to a color set in the inspector on the resource singleton; any other type
 * gets black, so callers always receive a color.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;


using Tin;

public  class FFHubTools : ResourceSingleton<FFHubTools>
{
    public GameObject SceneControlObj;

    public Color StaminaDefault, LuckDefault, SkillDefault, FearDefault;

    public static Color GetStatColor(StatType t)
    {
        switch (t)
        {
            case StatType.Fear: return instance.FearDefault;
            case StatType.Luck: return instance.LuckDefault;
            case StatType.Stamina: return instance.StaminaDefault;
            case StatType.Skill: return instance.SkillDefault;
            // Black is returned for any StatType value not listed above.
            default: return Color.black;
                
        }
    }
}
