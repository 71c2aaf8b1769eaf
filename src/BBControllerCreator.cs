/*
 * Chooses the language code stored under the PlayerPrefs key used below, based on the inspector's
 * supportedLanguages list and the device language. If a ConfigManager instance already exists,
 * Awake destroys this object instead. Start runs the language setup once, using
 * twoLetterLanguageCode and languageIsSupported as helpers.
 */
using UnityEngine;


public class BBControllerCreator : MonoBehaviour {
    public GameObject sceneControlPrefab;
    public bool debug = false;
    
    public BBLanguage[] supportedLanguages = new BBLanguage[1];

    void Awake(){
        if (ConfigManager.instance != null) {
            Destroy(gameObject); return;
        }


    }

    void Start() {
      if (debug) { UnityEngine.Debug.Log("[RemoveThis] Start"); }

        SetupSceneControl();
    }

    void SetupSceneControl() {
        if (debug) { UnityEngine.Debug.Log("[RemoveThis] Got here"); }
    
        

        // With no stored choice, a single supported language is stored outright. With several,
        // only a French or Spanish system language that is also supported gets stored; any other
        // case leaves the key unset.
        if(!PlayerPrefs.HasKey("au.com.privivel.language")){
            if(supportedLanguages.Length == 1){
                UnityEngine.Debug.Log("setting language to default:" + supportedLanguages[0]);
                PlayerPrefs.SetString ("au.com.privivel.language", twoLetterLanguageCode(supportedLanguages[0]));
            } else {
                if(Application.systemLanguage == SystemLanguage.French && 
                    languageIsSupported(BBLanguage.FRENCH)){
                    PlayerPrefs.SetString ("au.com.privivel.language", twoLetterLanguageCode(BBLanguage.FRENCH));
                }
                if(Application.systemLanguage == SystemLanguage.Spanish &&
                    languageIsSupported(BBLanguage.SPANISH)){   
                   PlayerPrefs.SetString ("au.com.privivel.language", twoLetterLanguageCode(BBLanguage.SPANISH));
                }            
            }
        }else{
            // A stored "fr" or "es" whose language is no longer in supportedLanguages is replaced
            // by the first entry's code.
            if(!languageIsSupported(BBLanguage.FRENCH) && PlayerPrefs.GetString ("au.com.privivel.language") == "fr"){
                PlayerPrefs.SetString ("au.com.privivel.language", twoLetterLanguageCode(supportedLanguages[0]));
            }
            if(!languageIsSupported(BBLanguage.SPANISH) && PlayerPrefs.GetString ("au.com.privivel.language") == "es"){
                PlayerPrefs.SetString ("au.com.privivel.language", twoLetterLanguageCode(supportedLanguages[0]));
            }           
        }
        
        if (debug) { UnityEngine.Debug.Log("[RemoveThis] Got here 2?"); }
    }
    /// <summary>
    /// Any value other than FRENCH or SPANISH maps to "en", so ENGLISH and unlisted enum values
    /// give the same result.
    /// </summary>
    public static string twoLetterLanguageCode(BBLanguage langEnum){
        if(langEnum == BBLanguage.ENGLISH){
            return "en";
        }else if(langEnum == BBLanguage.FRENCH) {
            return "fr";
        } else if(langEnum == BBLanguage.SPANISH) {
            return "es";
        }
        return "en";
    }
    
    /// <summary>
    /// Linear scan over the array; duplicate entries make no difference to the result.
    /// </summary>
    public bool languageIsSupported(BBLanguage langEnum){
        for(int a = 0; a<supportedLanguages.Length; a++){
            if(supportedLanguages[a] == langEnum){
                return true;
            }
        }
        return false;
    }
}
