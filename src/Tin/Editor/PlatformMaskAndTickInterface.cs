/*
 * Combinable platform bits, and an interface that exposes a settable Active toggle.
 */
using System;

namespace Tin.Editor {
	[Flags]
	public enum PlatformMask {
		IOS = 1,
		Android = 2,
		OSX = 4,
		Windows = 8
	}

	public interface TickInterface {
		bool Active{get;set;}
	}
}
