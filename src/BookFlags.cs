/// <summary>
/// Combinable book flags: None is zero and FreeBook is the one bit.
/// </summary>
[System.Flags]
public enum BookFlags {
	None = 0,
	FreeBook = 1
}
