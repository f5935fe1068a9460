/*
 * Holds one shared, static string-to-integer code map; it stays null until assigned.
 */
using System.Collections.Generic;

internal class CodeDictionaries
{
    internal static Dictionary<string, int> Codes;
}
