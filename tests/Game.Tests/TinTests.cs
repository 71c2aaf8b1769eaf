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
}
