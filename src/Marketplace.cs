/// <summary>
/// Names six storefronts, numbered zero to five, with APPLE first.
/// </summary>
public enum Marketplace {
	APPLE,
	GOOGLEPLAY,
	AMAZON,
	HUMBLE,
	NOOK,
	STEAM
}
