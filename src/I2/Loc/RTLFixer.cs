/*
 * Prepares localized strings for right-to-left display. HindiFixer gets the first chance. If it
 * leaves the text unchanged, each line is run through RTLFixerTool separately. The overload taking
 * a flag can also keep cased words untouched and fix only the runs between them.
 */
using UnityEngine;
using System;
using I2.Loc;

namespace I2.Loc
{
	public class RTLFixer
	{
		public static string Fix(string str)
		{
			// Default shaping: no tashkeel, Hindu numerals on.
			return Fix(str, false, true);
		}
		
		public static string Fix(string str, bool rtl)
		{
			if (rtl)
			{
				return Fix(str);
			}
			
			string[] words = str.Split(' ');
			string result = string.Empty;
			string temp = string.Empty;
			
			
			foreach (var word in words)
			{
				// A word counts as cased when its middle character is lowercase after ToLower, so
				// "abc" (middle 'b') is kept as is, while a word with no case, such as Arabic, is
				// queued in temp.
				if (word.Length > 0 && Char.IsLower(word.ToLower()[word.Length / 2]))
				{
					// The queued run is fixed and emitted before the cased word, so "x y abc"
					// gives Fix("x y ") + "abc ".
					result += Fix(temp) + word + " ";
					temp = string.Empty;
				}
				else
				{
					temp += word + " ";
				}
			}
			
			if (temp != string.Empty)
			{
				result += Fix(temp);
			}

			return result;
			
		}
		
		public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
		{
			string hindiStr = HindiFixer.Fix(str);
			
			if (hindiStr != str)
			{
				return hindiStr;
			}
			
			// These are static settings on RTLFixerTool, so they stay set for every later call
			// that reads them.
			RTLFixerTool.showTashkeel = showTashkeel;
			RTLFixerTool.useHinduNumbers = useHinduNumbers;

			if (str.Contains("\n"))
			{
				// "\n" is normalized first so the split below catches plain newlines too.
				str = str.Replace("\n", Environment.NewLine);
			}
			
			if (str.Contains(Environment.NewLine))
			{
				string[] oSeparator = new string[] { Environment.NewLine };
				string[] oParts = str.Split(oSeparator, StringSplitOptions.None);
				
				if (oParts.Length == 0)
				{
					return RTLFixerTool.FixLine(str);
				}
				else if (oParts.Length == 1)
				{
					return RTLFixerTool.FixLine(str);
				}
				else
				{
					string oResult = RTLFixerTool.FixLine(oParts[0]);
					
					int i = 1;
					
					if (oParts.Length > 1)
					{
						for (; i  < oParts.Length; i++)
						{
							// Lines are fixed one at a time and rejoined in their original order,
							// so "a\nb" becomes FixLine("a") + NewLine + FixLine("b").
							oResult = oResult + Environment.NewLine + RTLFixerTool.FixLine(oParts[i]);
						}
					}
					
					return oResult;
				}
			}
			else
			{
				return RTLFixerTool.FixLine(str);
			}
		}
	}
}
