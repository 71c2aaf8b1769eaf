/// <summary>
/// A book's market state: new, on sale, or needing update or install.
/// </summary>
public enum BookMarketStatus {
	NONE,
	NEW,
	SALE,
	NEEDS_UPDATE,
	NEEDS_INSTALL
}
