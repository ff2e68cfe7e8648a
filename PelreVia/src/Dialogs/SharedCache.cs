using System.Collections;

/// <summary>
/// Holds one process-wide Hashtable that stays null until some code assigns it.
/// </summary>
internal class SharedCache
{
	internal static Hashtable Entries;
}
