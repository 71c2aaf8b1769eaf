/// <summary>
/// Names the three languages known here: English, French and Spanish.
/// </summary>
public enum BBLanguage {
	ENGLISH,
	FRENCH,
	SPANISH
}
