using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs script chunks from books: a chunk's "type" names a command in extraCommands, which gets the
/// chunk's keys as a dictionary. A command that finishes later reports through outcomeAction.
/// </summary>
public class MercuryMouseActions : MonoBehaviour {

	public static Dictionary<string, Action<Dictionary<string, object>>> extraCommands = new Dictionary<string, Action<Dictionary<string, object>>>();

	/// <summary>
	/// Set by whoever waits on a chunk; it stays set after it runs, so callers clear or replace it
	/// before the next chunk.
	/// </summary>
	public static Action<Hashtable> outcome;

	/// <summary>
	/// False when the chunk is null or names no registered command.
	/// </summary>
	public static bool doChunk(Hashtable chunk) {
		if (chunk == null) {
			return false;
		}
		Dictionary<string, object> args = new Dictionary<string, object>();
		foreach (DictionaryEntry entry in chunk) {
			args[entry.Key.ToString()] = entry.Value;
		}
		return doChunk(chunk["type"] as string, args);
	}

	public static bool doChunk(string command, Dictionary<string, object> args) {
		if (string.IsNullOrEmpty(command) || !extraCommands.ContainsKey(command)) {
			return false;
		}
		extraCommands[command](args);
		return true;
	}

	public static void outcomeAction(Hashtable args) {
		if (outcome != null) {
			outcome(args);
		}
	}
}
