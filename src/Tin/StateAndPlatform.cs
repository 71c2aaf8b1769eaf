/*
 * Activity states and runtime platform identifiers; each enum has a None member.
 */
using UnityEngine;

namespace Tin {
	public enum State {
		Active
		, Inactive
		, None
	}

	public enum Platform {
		None
		, Mac
		, PC
		, iOS
		, Android
		, Linux
	}
}
