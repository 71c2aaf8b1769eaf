/*
 * Combinable bit flags that mark grid objects as collidable, destructable, or both.
 */
using System;

namespace Grid {
	[Flags]
	public enum ObjectFlags {
		Collidable = 1,
		Destructable = 4
	}
}
