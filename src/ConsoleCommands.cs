/*
 * On Start, finds the command parser, falling back to one on this object, and lets subclasses
 * register commands through registerCommands.
 */
using UnityEngine;

public class ConsoleCommands : MonoBehaviour
{
	public ConsoleCommandParser commandParser;
	
	// Use this for initialization
	void Start ()
	{
		if (commandParser == null) {
			commandParser = GetComponent<ConsoleCommandParser>();
		}
		
		if (commandParser == null) {
			return;
		}
		registerCommands();
	}
	
	public virtual void registerCommands() {
	}
	
}
