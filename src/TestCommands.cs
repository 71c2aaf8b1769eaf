/*
 * Registers console test commands. echo repeats its arguments, and spin rotates the console
 * display over time. snowcrash turns on a spinner on the display and moves the main camera back,
 * then restores both after a delay. The effects run through BBAnimationHelper callbacks that
 * capture start values so they can be put back.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TestCommands : ConsoleCommands
{
	public TestCommands ()
	{
	}
	
	public override void registerCommands()
	{		
Action<List<string>> echo = delegate (List<string> args) {
			
			this.echo(args) ;
			
		};
		commandParser.registerCommand("echo",echo);
		
		
		Action<List<string>> spin = delegate (List<string> args) {
			
			this.spin(args) ;
			
		};
		commandParser.registerCommand("spin",spin);
		
		Action<List<string>> testmode = delegate (List<string> args) {
			
			this.testmode(args) ;
			
		};
		commandParser.registerCommand("snowcrash",testmode);
		
	}
	private void echo(List<string> args) {
		string echoBack = "";
		
		// Starts at 1 to skip the command word; each argument gets a trailing space, so "ECHO A B"
		// prints "A B ".
		for (int i = 1;i < args.Count; i++) {
			echoBack = echoBack + args[i] + " ";
		}
		commandParser.stdout.pushLine(echoBack);
	}
	
	private void testmode(List<string> args) {
		
		int seconds = 20;

		
		// Up to two arguments are accepted, but only the first is read, as seconds; a bad value
		// gives 20.
		if (args.Count > 3) {
			commandParser.stdout.pushLine("usage: snowcrash <seconds> <speed>");
			return;
		}
		
		if (args.Count > 1) {
			if (!int.TryParse(args[1], out seconds)) {
				seconds = 20;
			}
		}
		
		
	
		Vector3 startRot = commandParser.stdout.gameObject.transform.localEulerAngles;
		
		Vector3 camStartPos = Camera.main.transform.localPosition;
		
		CubeSpinner spin = commandParser.stdout.GetComponent<CubeSpinner>();
		spin.enabled = true;
	
		BBAnimationHelper.lerpMe(this,2f, delegate(float lerpValue) {
			// The camera moves to z = -8.5 over 2 seconds.
			Camera.main.transform.localPosition = Vector3.Lerp(camStartPos, new Vector3(0f, 0f, -8.5f), lerpValue);
		});
		BBAnimationHelper.playAfterDelay(this, seconds, delegate{
			// After the delay, the spinner stops, rotation and camera are restored and the display
			// is cleared.
			spin.enabled = false;
			commandParser.stdout.gameObject.transform.localEulerAngles = startRot;
			Camera.main.transform.localPosition = camStartPos;
			commandParser.stdout.clearLines();
		});
	}
	
	
	private void spin(List<string> args) {
		int seconds = 20;
		int speed = 15;
		
		
		if (args.Count > 3) {
			commandParser.stdout.pushLine("usage: spin <seconds> <speed>");
			return;
		}
		
		if (args.Count > 1) {
			if (!int.TryParse(args[1], out seconds)) {
				seconds = 20;
			}
		}
		
		if (args.Count > 2) {
			if (!int.TryParse(args[2], out speed)) {
				// A bad speed becomes 20, while a missing one stays 15.
				speed = 20;
			}
		}
		
		Vector3 startRot = commandParser.stdout.gameObject.transform.localEulerAngles;
		// Each axis turns speed * seconds degrees: the defaults give 15 * 20 = 300.
		Vector3 endRot = startRot + (Vector3.one * speed * seconds);
		
		BBAnimationHelper.lerpMe(this, seconds, delegate(float lerpValue) {
			commandParser.stdout.gameObject.transform.localEulerAngles = Vector3.Lerp(startRot, endRot, lerpValue);
		}, delegate {
			// On completion the rotation snaps back to its start value.
			commandParser.stdout.gameObject.transform.localEulerAngles = startRot;
		});
		
	}
	
}
