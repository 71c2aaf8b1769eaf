/*
 * Singleton holding global string configs and the build's target platform. GetPlatform reports
 * Android while the platform is None.
 */
using UnityEngine;

using Tin;
using Tin.Dictionaries;

public class TinConfigs : ResourceSingleton<TinConfigs> {

	[Header("Config Dictionaries")]
	public StringSet GlobalConfigs;
	
	[Space] [SerializeField] [Header("Build Info")]
	Platform TargetPlatform;
	
	public static void SetPlatform(Platform p){
		instance.TargetPlatform = p;
	}
	public static Platform GetPlatform(){
		if(instance.TargetPlatform == Platform.None){
			return Platform.Android;
		}
		return instance.TargetPlatform;
	}
}
