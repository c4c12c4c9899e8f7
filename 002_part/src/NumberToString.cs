/*
 * Extension helpers for display text. One shortens a full name to the first name plus the initial
 * of the second word; the others format numbers as grouped text with an optional K suffix and
 * parse such text back.
 */
using System;

public static class NameFormatter
{

	/// <summary>
	/// Keeps the first word and the first letter of the second: "Ana Maria Silva" gives "Ana M.",
	/// while a one-letter second word stays without a dot.
	/// </summary>
	public static string SupressLastName(this string name)
	{

		if (name.Contains(" ")) 
		{

			string[] splittedName = name.Split (' ');

			if (splittedName.Length >= 2) {

				string lastName = splittedName[1];

				if (lastName.Length > 1){

					return name.Remove (splittedName[0].Length + 2) + ".";
						
				} else {
						
					return splittedName[0] + " " + splittedName[1];
						
				}
					
			}
			
		}
			
		return name;			
	}
}

public static class NumberFormatter
{
    
	public static string ToFormattedString(this float num, bool shorten = false)
    {
		return ToFormattedString ((double)num, shorten); 
    }
    
	public static string ToFormattedString(this int num, bool shorten = false)
    {
		return ToFormattedString ((double)num, shorten);
	}

	public static string ToFormattedString(this long num, bool shorten = false)
	{          
        return ToFormattedString((double)num, shorten);
	}

	public static string ToFormattedString (this double num, bool shorten = false)
	{
		if (shorten) {
			
			// Only values above 1000 are shortened, rounded to whole thousands: 1500 gives "2K",
			// while 1000 stays "1,000".
			if (num > 1000) { 

				return (num / 1000).ToString ("#,0K");

			}

		}
			
		return num.ToString("#,0");
	}

	public static double FromFormattedString(this string str)
	{

		double num = 0;
		str = str.Replace (",", string.Empty);

		// Commas are stripped first, and M is checked before K: "2.5K" gives 2500 and "1,200"
		// gives 1200.
		if (str.Contains ("M") == true) {

			num = double.Parse (str.Replace ("M", string.Empty)) * 1000000;

		} else if (str.Contains ("K") == true) {

			num = double.Parse (str.Replace ("K", string.Empty)) * 1000;

		} else {

			num = double.Parse (str);

		}

		return num;
	}

}
