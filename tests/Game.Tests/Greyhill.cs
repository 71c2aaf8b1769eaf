// The free sample book opened from the library as a first run opens it: the second tap offers its
// illustrations, and once they are downloaded the book opens at its first section.
public static class Greyhill
{
	public static string Open()
	{
		Program.Run("click Kindle the lamp");
		Program.Run("click Kindle the lamp");
		Program.Run("click OK");
		Program.Run("wait 5");
		Program.Run("click Kindle the lamp");
		return Program.Run("click Kindle the lamp");
	}

	// The first section's three stat rolls, which unlock "turn to 2".
	public static void RollStats()
	{
		foreach (string stat in new[] { "Skill", "Stamina", "Luck" })
		{
			Program.Run("click Link: Roll for " + stat);
			Program.Run("click Continue");
		}
	}
}
