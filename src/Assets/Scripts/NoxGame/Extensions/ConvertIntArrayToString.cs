/*
 * Joins an int array's values into one string, putting Seperator between neighbours but not after
 * the last; {1,2,3} with "-" gives "1-2-3".
 */
using UnityEngine;

public class ConvertIntArrayToString
{
    public static string IntArrayToString (int[] Array, string Seperator = "")
    {
        var ReturnString = "";
        for (int i = 0; i < Array.Length; i++)
        {
            ReturnString += Array[i];
            if (Seperator != "" && i != Array.Length - 1)
            {
                ReturnString += Seperator;
            }
        }
        return ReturnString;
    }
}
