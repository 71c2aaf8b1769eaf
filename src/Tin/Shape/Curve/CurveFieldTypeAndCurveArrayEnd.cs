/*
 * Curve field kinds, and the behaviours that can be chosen for reaching the end of a curve array.
 */
using System;
using UnityEngine;

namespace Tin.Shape.Curve {
	public enum CurveFieldType {
		Single
		, Field
		, ExclusionField
	}

	public enum CurveArrayEnd {
		None
		, Loop
		, Reverse
		, Stop
		, Clamp
		, Grow
		, PingPong
		, Destroy
	}
}
