/*
 * Declares two static Hashtable fields shared across the assembly; both start null.
 */
using System.Collections;

internal class AssemblyTables
{
	
	internal static Hashtable FirstTable;
	
	internal static Hashtable SecondTable;
	
}
