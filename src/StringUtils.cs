/*
 * Measures the horizontal extent of a string in a Text's font and formats counts of seconds as
 * hh:mm:ss.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class StringUtils
{
	public StringUtils()
	{
	}

	public static float GetSizeOfWord(Text text, string word)
	{
		float totalSize = 0;
		CharacterInfo chInfo;

		foreach (var ch in word)
		{
			text.font.GetCharacterInfo (ch, out chInfo, text.fontSize);
			totalSize += chInfo.advance;
		}

		return totalSize;
	}
    
	public static string ToTimeString(TimeSpan timespan)
	{	
		return ToTimeString(timespan.TotalSeconds);
	}

	public static string ToTimeString(double seconds)
	{	
		// Convert.ToInt64 rounds to the nearest whole second rather than truncating.
		return ToTimeString(Convert.ToInt64(seconds));
	}

    public static string ToTimeString(int seconds)
	{	
		return ToTimeString(Convert.ToInt64(seconds));
	}

	public static string ToTimeString(long seconds)
	{	
        // Example: 3725 gives 1 h, then 125 / 60 = 2 min and 5 s, so "01:02:05"; hours above 99
        // print more digits.
        long hour = seconds / 3600;
        long min = (seconds % 3600) / 60;
        long sec = (seconds % 3600) % 60;
        
        return string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
	}
}
