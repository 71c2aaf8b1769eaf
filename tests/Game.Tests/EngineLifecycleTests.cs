/*
 * Drives a blinking cursor with a blink speed of 0.25 through 0.1-second frames and checks when
 * its mesh renderer turns off and on again.
 */
using UnityEngine;
using Xunit;

public class EngineLifecycleTests
{
	[Fact]
	public void BlinkingCursorTogglesItsRendererEveryBlinkOverFrames()
	{
		Host.Reset();
		var go = new GameObject("Cursor");
		var renderer = go.AddComponent<MeshRenderer>();
		go.AddComponent<BBBlinkingCursor>().blinkSpeed = 0.25f;

		Host.Step(1, 0.1f);
		Assert.False(renderer.enabled);
		// The renderer is still off at 0.3 seconds in all, and the fourth frame, at 0.4, turns it
		// back on.
		Host.Step(2, 0.1f);
		Assert.False(renderer.enabled);
		Host.Step(1, 0.1f);
		Assert.True(renderer.enabled);
	}
}
