/*
 * Singleton settings asset for simulation, debug and editor values, with static members that
 * forward to its instance.
 */
using UnityEngine;

using System.Collections.Generic;


namespace Tin{
	public class TinDebug : ResourceSingleton<TinDebug> {
		
		[Header("Simulation")]
		public Platform SimulatePlatform;
		public bool SimulateSteam;
		
		[Header("Debug")]
		public bool DebugMode;
		public List<string> DebugArgs;
		
		public List<string> ConsolePermissions;
		
		public static bool Test = false;
		
		/// <summary>
		/// Reads and writes the instance field, so every caller sees the same value.
		/// </summary>
		public static bool _DebugMode{
			get{
				return instance.DebugMode;
			}
			set{
				instance.DebugMode = value;
			}
		}
		
		/// <summary>
		/// Lowercases the tag before looking it up, so only lowercase DebugArgs entries can match.
		/// A null tag is never enabled.
		/// </summary>
		public static bool Debug(string s){
			if(s == null){
				return false;
			}
			s = s.ToLower();
			return instance.DebugArgs.Contains(s);
		}
		
		
		[System.Serializable]
		public struct ColorContainer{
			public Color EditorBacking;
		}
		
		[Header("Editor")]
		public ColorContainer _Colors;
		
		public Texture2D TinEditorIcon;
		public Texture2D MercuryEditorIcon;
		
		public Material FieldEditorMat;
		
		public GameObject ControlCenterObj;
		
		public static ColorContainer Colors{
			get{
				return instance._Colors;
			}
		}
		
		public override void Init(){
		}
		
		
	}
}
