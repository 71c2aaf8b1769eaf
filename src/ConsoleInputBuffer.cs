/*
 * Collects typed characters into a console input line and draws it with a prompt and cursor each
 * frame. On Enter it echoes the line and passes it, upper-cased, to the command parser. On iPhone
 * and Android it reads an on-screen keyboard instead and empties the keyboard's text after each
 * read. Start shows the opening message after half a second. test2 to test4 send sample quoted
 * lines through enter, each scheduling the next.
 */
using System;
using UnityEngine;

public class ConsoleInputBuffer : MonoBehaviour
{
	public ConsolePixelBuffer stdout;
	public ConsoleCommandParser commandParser;
	
	public string prompt = ">";
	public string cursor = "_";
	public string openingMessage = "Welcome to the console. Type 'Help' for help.";
	
	private string currentInputLine = string.Empty;
	
	private TouchScreenKeyboard touchKeyboard = null;

	
	// Use this for initialization
	void Start ()
	{
		// Delayed so the output buffer can be ready before the first line.
		Invoke("opening", 0.5f);
	}
	
	public void opening() {
		stdout.pushLine(openingMessage);
	}
	
	public void test2() {
		currentInputLine = "this \"is a\" test";
		enter();	
		Invoke("test3", 0.5f);
	}
	public void test3() {
		currentInputLine = "this \"is a \"test";
		enter();	
		Invoke("test4", 0.5f);
	}
	public void test4() {
		currentInputLine = "this 'is a' test";
		enter();	
		Invoke("test1", 0.5f);
	}

	

	// Update is called once per frame
	void Update ()
	{
		string observedInput = Input.inputString;
		if ((Application.platform == RuntimePlatform.IPhonePlayer) 
			|| (Application.platform == RuntimePlatform.Android)) {
			
			if (touchKeyboard == null) {
				touchKeyboard = TouchScreenKeyboard.Open("",TouchScreenKeyboardType.ASCIICapable, false, false, false);
			}
			
			observedInput = touchKeyboard.text;
			// Emptying the text means the next frame sees only newly typed characters.
			touchKeyboard.text = string.Empty;
		}
		foreach (char currentChar in observedInput) {
			// Backspace and newline or carriage return are edit keys; every other character is
			// appended.
			if (currentChar == "\b"[0]) {
				backspace();
			} else if (currentChar == "\n"[0] || currentChar == "\r"[0]) {
				enter();
			} else {
				currentInputLine += currentChar;
			}
		}
		
		// Input is cut to fit one row with the prompt: with 40 columns and ">", at most 39
		// characters stay.
		if (currentInputLine.Length + prompt.Length > stdout.columns) {
			currentInputLine = currentInputLine.Substring(0,stdout.columns - prompt.Length);
		}
		
		// Only the displayed copy is upper-cased; the stored line keeps its case until enter.
		stdout.setInputLine(prompt + currentInputLine.ToUpper() + cursor);
	}
	
	private void backspace() {
		if (currentInputLine.Length == 0) {
			return;
		}
		
		currentInputLine = currentInputLine.Substring(0,currentInputLine.Length - 1);
	}		
	
	private void enter() {
		stdout.pushLine (prompt + currentInputLine.ToUpper());
		// The parser lower-cases the first word before lookup, so the upper-casing here does not
		// stop commands from matching.
		commandParser.parseCommand(currentInputLine.ToUpper());
		currentInputLine = string.Empty;
	}
	
}
