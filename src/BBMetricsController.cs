/*
 * Start reports the device name, model and operating system through the static logEvent overloads.
 * The two-argument overload puts its value into a dictionary under the key "value", and debugEvent
 * prints each key and value of such a dictionary to the log.
 */
using UnityEngine;
using System.Collections.Generic;

public class BBMetricsController : MonoBehaviour {
    public string flurryIDiOS = "YOUR_FLURRY_API_KEY";
    public string flurryIDAndroid = "YOUR_FLURRY_API_KEY";

    public static void logEvent(string eventName){
    }

    public static void logEvent(string eventName, string eventValue){
        Dictionary<string,string> parameters = new Dictionary<string,string>();
        parameters["value"] = eventValue;
    }

    void debugEvent(string eventName, Dictionary<string,string> parameters){
        foreach(string key in parameters.Keys){
            Debug.Log(key + " -> " + parameters[key]);
        }
    }

    void Start () {
        logEvent("Device_Name",UnityEngine.SystemInfo.deviceName);
        logEvent("Device_Model",UnityEngine.SystemInfo.deviceModel);
        logEvent("Device_OS",UnityEngine.SystemInfo.operatingSystem);
    }

    void OnApplicationPause(bool pause){
    }

    void OnApplicationQuit(){
    }
}
