/*
 * Holds two process-wide static Hashtables, each null until assigned, with untyped keys and
 * values.
 */
using System.Collections;

internal class LookupTables
{
    internal static Hashtable primaryTable;

    internal static Hashtable secondaryTable;
}
