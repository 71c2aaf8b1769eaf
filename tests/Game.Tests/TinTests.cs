/*
 * Tests the small Tin and Mercury helpers on their own: console permissions, observer lists and
 * event dispatch while receivers leave, the entity registry, typed config sets and value
 * substitution, and tween, curve, bounds and word-box helpers. Listener is a component whose
 * BBUpdateFont and Notice methods are reached only by message name. It counts the font notices,
 * keeps the last notice's object, and can run an action from inside a notice. Host.Reset gives a
 * test a fresh host, and Host.Step lets a frame pass where a component needs one.
 */
using System.Collections;
using System.Collections.Generic;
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
		// Permissions are static and shared between tests, so debug is removed first and added
		// back before the end.
		ConsoleControl.permissions.Remove("debug");
		var console = new ConsoleControl();
		int runs = 0;
		console.RegisterCommand("jumpto", args => runs++, "Jumps", "debug");
		console.RunCommand("jumpto 3");
		Assert.Equal(0, runs);
		// The refused command does not run and leaves a message naming the missing permission; an
		// unknown name gets its own message.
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
		public object got;
		public System.Action then;
		void BBUpdateFont() { heard++; }
		void Notice(object o) { got = o; if (then != null) then(); }
	}

	[Fact]
	public void ObserversMayLeaveWhileANoticeIsSent()
	{
		Host.Reset();
		var list = new Mercury.NotifyList { notificationMessage = "Notice" };
		var a = new GameObject("A").AddComponent<Listener>();
		list.AddObserver(a.gameObject);
		// The observer removes itself while the first notice is being sent. It is then added again
		// and must get the later notices, keeping the last one.
		a.then = () => list.RemoveObserver(a.gameObject);
		list.SendNotice("first");
		Assert.Equal("first", a.got);
		a.then = null;
		list.AddObserver(a.gameObject);
		list.SendNotice("second");
		list.SendNotice("third");
		Assert.Equal("third", a.got);

		int heard = 0;
		EventListener first = null;
		// The first receiver removes itself during the post, yet the second still hears it exactly
		// once. The second is removed afterwards because the dispatcher is static.
		first = e => global::EventDispatcher.RemoveReceiver(first);
		EventListener second = e => heard++;
		global::EventDispatcher.AddReceiver(first);
		global::EventDispatcher.AddReceiver(second);
		global::EventDispatcher.Post(GameEvent.PageTouched);
		global::EventDispatcher.RemoveReceiver(second);
		Assert.Equal(1, heard);
	}

	[Fact]
	public void AKilledDuplicateEntityLeavesTheRegisteredOne()
	{
		Host.Reset();
		var door = new Mercury.MercuryEntity { MMID = "Door" };
		door.Init(new GameObject("A").AddComponent<Listener>());
		var duplicate = new Mercury.MercuryEntity { MMID = "Door" };
		duplicate.Init(new GameObject("B").AddComponent<Listener>());
		// Killing the second entity with the same MMID leaves the first one registered, and the
		// first is killed at the end to empty the registry.
		duplicate.Kill(true);
		Assert.Same(door, Mercury.MercuryEntity.GetEntity("Door"));
		door.Kill(true);
	}

	[Fact]
	public void SetsAndSubstitutionKeepTheValuesGiven()
	{
		var flags = new Tin.Dictionaries.BoolSet();
		flags.AddEntriesFromHashTable(new Hashtable { { "Sound", true } });
		Assert.True(flags.ConfigForKey("Sound"));
		var copy = new Tin.Dictionaries.BoolSet();
		copy.AddEntriesFromSet(new Tin.Dictionaries.BoolSet { { "Sound", true } });
		Assert.True(copy.ConfigForKey("Sound"));
		var values = new Dictionary<string, object> { { "Gold", 3 }, { "Note", null } };
		var objects = new Tin.Dictionaries.ObjectSet();
		objects.AddEntriesFromDictionary(values);
		// The lookup of "gold" finds "Gold", and the null value in the dictionary does not stop
		// the copy. The StringSet keeps the number as the text "3".
		Assert.Equal(3, objects.ConfigForKey("gold"));
		var texts = new Tin.Dictionaries.StringSet();
		texts.AddEntriesFromDictionary(values);
		Assert.Equal("3", texts.ConfigForKey("gold"));

		var rolls = new Hashtable { { "player", 4 } };
		// Tags in strings are replaced from the rolls, so "You find <player> gold" becomes "You
		// find 4 gold". Other values, such as qty 2 or the list's 1, pass through unchanged.
		Hashtable outcome = Mercury.MercuryFilter.ReplaceValues(new Hashtable { { "message", "You find <player> gold" }, { "qty", 2 } }, rolls);
		Assert.Equal("You find 4 gold", outcome["message"]);
		Assert.Equal(2, outcome["qty"]);
		ArrayList lines = Mercury.MercuryFilter.ReplaceValues(new ArrayList { 1, "<player> gold" }, rolls);
		Assert.Equal("4 gold", lines[1]);
	}

	[Fact]
	public void NotificationReachesOnlyItsObservers()
	{
		Host.Reset();
		var server = new GameObject("Notifications").AddComponent<BBNotificationServer>();
		var observer = new GameObject("A").AddComponent<Listener>();
		var other = new GameObject("B").AddComponent<Listener>();
		Host.Step();
		// Each observer registers for one name, so posting BBUpdateFont through the static
		// instance reaches only the first.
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
		// The receiver listens for BookLoaded or ReloadBook. One post of ReloadBook through the
		// global dispatcher and one post of both flags together each count once, giving 2. The
		// GameLoaded receiver hears neither post.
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
		// Adding the message the chain was built with does not list it twice.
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

		// A scale of -1 on x mirrors the centre from (1,2,3) to (-1,2,3) and keeps the size 2.
		var mirrored = UtilityBounds.AABB(new Bounds(new Vector3(1, 2, 3), Vector3.one * 2), Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(-1, 1, 1)));
		Assert.Equal(new Bounds(new Vector3(-1, 2, 3), Vector3.one * 2), mirrored);
		// A 2 by 2 box turned 45 degrees spans its diagonal, 2√2 ≈ 2.828, checked to 3 places.
		var turned = UtilityBounds.AABB(new Bounds(Vector3.zero, Vector3.one * 2), Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, 45), Vector3.one));
		Assert.Equal(2 * Mathf.Sqrt(2), turned.size.x, 3);

		// A word past the visible characters or lines has no box.
		var words = Build.Label("Words", null, "ab cd");
		// With 3 visible characters only "ab " shows, so the second word, which starts at index 3,
		// has no box. Later, the second word sits on the hidden second line.
		words.maxVisibleCharacters = 3;
		Assert.Equal(0, words.wordBounds(1).width);
		Assert.NotEqual(0, words.wordBounds(0).width);
		words.text = "ab\ncd";
		words.maxVisibleCharacters = 99;
		words.maxVisibleLines = 1;
		Assert.Equal(0, words.wordBounds(1).width);
	}
}
