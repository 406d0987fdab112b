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

	public static string ToTimeString(double timespan)
	{	
		return ToTimeString(Convert.ToInt64(timespan));
	}

    public static string ToTimeString(int timespan)
	{	
		return ToTimeString(Convert.ToInt64(timespan));
	}

	public static string ToTimeString(long timespan)
	{	
        long hour = timespan / 3600;
        long min = (timespan % 3600) / 60;
        long sec = (timespan % 3600) % 60;
        
        return string.Format("{0:00}:{1:00}:{2:00}", hour, min, sec);
	}
}
