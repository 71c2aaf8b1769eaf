/*
 * Transform operation kinds: rotation, movement, or scaling.
 */
namespace Tin.Utility {
	public enum TransformAction {
		Rotate
		, Move
		, Scale
	}
}
