/*
 * Eight compass directions. Each opposite pair has negated values (North 3, South -3), so negating
 * a value reverses it, and no direction is zero.
 */
namespace Grid {
	public enum Direction {
		North = 3,
		NorthEast = 12,
		East = 9,
		SouthEast = 6,
		South = -3,
		SouthWest = -12,
		West = -9,
		NorthWest = -6
	}
}
