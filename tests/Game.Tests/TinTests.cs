using System.Linq;
using Tin;
using Tin.Events;
using UnityEngine;
using Xunit;

public class TinTests
{
	[Fact]
	public void ConsoleRefusesACommandWithoutItsPermission()
	{
		ConsoleControl.permissions.Remove("debug");
		var console = new ConsoleControl();
		int runs = 0;
		console.RegisterCommand("jumpto", args => runs++, "Jumps", "debug");
		console.RunCommand("jumpto 3");
		Assert.Equal(0, runs);
		Assert.Contains("permission 'debug'", console.log.Last());
		console.RunCommand("nosuch");
		Assert.Contains("Unknown command 'nosuch'", console.log.Last());
		ConsoleControl.permissions.Add("debug");
		console.RunCommand("jumpto 3");
		Assert.Equal(1, runs);
	}

	class Listener : MonoBehaviour
	{
		public int heard;
		void BBUpdateFont() { heard++; }
	}

	[Fact]
	public void NotificationReachesOnlyItsObservers()
	{
		Host.Reset();
		var server = new GameObject("Notifications").AddComponent<BBNotificationServer>();
		var observer = new GameObject("A").AddComponent<Listener>();
		var other = new GameObject("B").AddComponent<Listener>();
		Host.Step();
		server.addObserver(observer.gameObject, "BBUpdateFont");
		server.addObserver(other.gameObject, "BBSkinDidChange");
		BBNotificationServer.instance.postNotification("BBUpdateFont");
		Assert.Equal(1, observer.heard);
		Assert.Equal(0, other.heard);
	}

	[Fact]
	public void CombinedFlagsReachEachReceiverOnce()
	{
		int book = 0, global = 0;
		var e = Tin.Events.EventDispatcher.AddEvent(EventFlag.Book.BookLoaded | EventFlag.Global.ReloadBook, () => book++);
		var g = Tin.Events.EventDispatcher.AddEvent(EventFlag.Global.GameLoaded, () => global++);
		global::EventDispatcher.Post(EventFlag.Global.ReloadBook);
		Tin.Events.EventDispatcher.Post(EventFlag.Book.BookLoaded | EventFlag.Global.ReloadBook);
		Assert.Equal(2, book);
		Assert.Equal(0, global);
		Tin.Events.EventDispatcher.RemoveReceiver(e);
		Tin.Events.EventDispatcher.RemoveReceiver(g);
	}

	[Fact]
	public void ChainsCurvesBoundsAndWordBoxesHoldTheirShape()
	{
		var chain = new Tin.Anim.TweenChain(null, "Bob");
		chain.AddMessage("Bob");
		Assert.Equal(new[] { "Bob" }, chain.PlayOnMessages);

		// A ping-pong curve runs back, then forward again from its new start.
		var curve = new Tin.Shape.Curve.CurveArray(3) { OnEnd = Tin.Shape.Curve.CurveArrayEnd.PingPong };
		Host.Step();
		curve.AutoCurve(1f);
		curve.EndAction();
		curve.EndAction();
		curve.AutoCurve(1f);
		Assert.True(curve.Lifetime > 0);

		var mirrored = UtilityBounds.AABB(new Bounds(new Vector3(1, 2, 3), Vector3.one * 2), Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(-1, 1, 1)));
		Assert.Equal(new Bounds(new Vector3(-1, 2, 3), Vector3.one * 2), mirrored);
		var turned = UtilityBounds.AABB(new Bounds(Vector3.zero, Vector3.one * 2), Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, 45), Vector3.one));
		Assert.Equal(2 * Mathf.Sqrt(2), turned.size.x, 3);

		// A word past the visible characters or lines has no box.
		var words = Build.Label("Words", null, "ab cd");
		words.maxVisibleCharacters = 3;
		Assert.Equal(0, words.wordBounds(1).width);
		Assert.NotEqual(0, words.wordBounds(0).width);
		words.text = "ab\ncd";
		words.maxVisibleCharacters = 99;
		words.maxVisibleLines = 1;
		Assert.Equal(0, words.wordBounds(1).width);
	}
}
