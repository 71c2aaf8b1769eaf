/*
 * UI visibility flags; HideAll is zero, meaning no bits are set, while the others can be combined.
 */
using System;

namespace Tin {
	[Flags]
	public enum UIEvent {
		HideAll = 0
		, ShowAll = 1
		, HideUI = 2
		, ShowConsole = 4
	}
}
