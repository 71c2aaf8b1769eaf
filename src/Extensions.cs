using System.Text;

/// <summary>
/// The extensions reached without `using Tin` (TIN, Trade, MercuryFilter); the rest live in
/// Tin.Extensions.
/// </summary>
public static class Extensions
{
    public static bool IsNullOrEmpty(this string s)
    {
        return string.IsNullOrEmpty(s);
    }

    /// <summary>
    /// Joins the parts with nothing between them; nested arrays (a params array passed on) are
    /// joined in place and null parts print as "null".
    /// </summary>
    public static string StringFromArray(this object[] parts)
    {
        if (parts == null)
            return string.Empty;

        StringBuilder sb = new StringBuilder();
        foreach (object o in parts)
        {
            if (o is object[])
                sb.Append((o as object[]).StringFromArray());
            else
                sb.Append(o == null ? "null" : o.ToString());
        }
        return sb.ToString();
    }

    /// <summary>
    /// Gives 0 with success false when the text is not a whole number.
    /// </summary>
    public static int TryParseInt(this string s, out bool success)
    {
        int result;
        success = int.TryParse(s, out result);
        return result;
    }
}
