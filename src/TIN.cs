/*
 * Static logging front end that passes messages to TinBug. Numbered errors are also kept in a
 * shared dictionary keyed by error number and created on first use, which the printerrors console
 * command reads back. Tagged debug output appears only for tags that TinDebug has enabled.
 */
using UnityEngine;

using System.Collections.Generic;

public static class TIN {

	//errors
	public static Dictionary<int, List<string>> Errors;
	
	
	public static void Log(this Object context, params object[] msg){
		TinBug.Log(context, msg);
	}
	public static void Log(params object[] msg){
		TinBug.Log(null, msg);
	}
	
	/// <summary>
	/// Stores the flattened message under its number, then logs it with an "Error N: " prefix.
	/// Repeated numbers append to the same list.
	/// </summary>
	public static void LogError(int num, params object[] msg){
		if(Errors == null) Errors = new Dictionary<int, List<string>>();
		if(!Errors.ContainsKey(num)) Errors[num] = new List<string>();
		Errors[num].Add(msg.StringFromArray());
		
		List<object> ms = new List<object>();
		ms.Add("Error ");
		ms.Add(num + ": ");
		ms.AddRange(msg);
	
		TinBug.Log(null, ms.ToArray());
	}
	
	public static void Bug(string debug, params object[] msg){
		if(Tin.TinDebug.Debug(debug)){
			TinBug.InfoLog(null, "[" + debug + "] ", msg);
		}
	}
	/// <summary>
	/// Logs at most once, under the first enabled tag in array order.
	/// </summary>
	public static void Bug(string[] debugs, params object[] msg){
		for(int i = 0; i < debugs.Length; i++){
			if(Tin.TinDebug.Debug(debugs[i])){
				TinBug.InfoLog(null, "[" + debugs[i] + "] ", msg);
				return;
			}
		}
	}
	
	public static void Alert(this Object context, params object[] msg){
		TinBug.LogError(context, msg);
	}
	public static void Alert(params object[] msg){
		TinBug.LogError(null, msg);
	}
	
	[Tin.ConsoleCommand("printerrors", "Prints errors of type {0}", "debug")]
	public static void PrintErrors(params string[] args){
		if(Errors == null) Errors = new Dictionary<int, List<string>>();
		if(args.Length > 0){
			bool parsed;
			int errorNumber = args[0].TryParseInt(out parsed);
			if(parsed){
				if(Errors.ContainsKey(errorNumber)){
					foreach(string err in Errors[errorNumber]){
						TIN.Log(err);
					}
				}else{
					TIN.Log("No type " + errorNumber + " errors logged");
				}
			}else{
				TIN.Log("Could not parse arg!");
			}
		
		}else{
			foreach(int key in Errors.Keys){
				foreach(string err in Errors[key]){
					TIN.Log(err);
				}
			}
		}
	}
	
	
}
