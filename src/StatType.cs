/// <summary>
/// Five stat kinds, numbered zero to four; None is zero, the default.
/// </summary>
public enum StatType {
	None,
	Stamina,
	Skill,
	Luck,
	Fear
}
