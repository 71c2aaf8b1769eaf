using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Splits a console line into words and runs the action registered under the first word, matched in
/// lowercase.
/// </summary>
public class ConsoleCommandParser : MonoBehaviour
{
	public ConsolePixelBuffer stdout;
	public Hashtable commandMap = new Hashtable();
	
	
	public void parseCommand(string command) {
		List<string> args = lexLine(command);
		if (args.Count == 0) {
			return;
		}
		
		performActionForCommand(args);
	}
	
	/*
		lexes a string into a list of space separated strings
		encapsulates the string in quotes
		limitations:
			right now you can't have  a string encased in quotes, terminated by the next quote
	*/
	private List<string> lexLine(string command) {
		List<string> args = new List<string>();
		int counter = 0;
		
		
		string workString = string.Empty;
		char quoteChar = ' ';
		
		while (counter < command.Length) {
			char currentChar = command[counter++];

			// Spaces split words only outside quotes; runs of spaces make no empty words.
			if (currentChar == ' ' && quoteChar == ' ') {
				if (workString.Length > 0) {
					args.Add(workString);
				}
				workString = string.Empty;
				continue;
				
			}
			
			if ((currentChar == '"') || (currentChar == '\'')) {
				// Only the same quote character closes a quote, so the other kind can appear
				// inside as plain text.
				if (quoteChar == currentChar) {
					if (workString.Length > 0) {
						args.Add(workString);
					}
					workString = string.Empty;
					quoteChar = ' ';
				} else {
					quoteChar = currentChar;
				}
			} else {
				workString += currentChar;
			}
		}
		// An unclosed quote still ends the word at end of line.
		if (workString.Length > 0) {
			args.Add(workString);
		}
		workString = string.Empty;
		
		return args;
	}
	
	private void performActionForCommand(List<string> args) {
		string commandKey = args[0].ToLower();
		if (!commandMap.ContainsKey(commandKey)) {
			stdout.pushLine("DO NOT UNDERSTAND: " + args[0]);
			return;
		} 
		
		//Here we thunk over to the command.
		Action<List<string>> theCommand = commandMap[commandKey] as Action<List<string>>;
		theCommand(args);
		
		
		return;
	}
	
	public void registerCommand(string command, Action<List<string>> commandAction) {
		// Registering a name again replaces its earlier action.
		commandMap[command] = commandAction;
	}
}
