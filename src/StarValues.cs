/*
 * Maps Icecream.SessionIcecreams to a rating of 3, 2 or 1 using the star3 and star2 thresholds,
 * caching it in rating.
 */
using UnityEngine;

public class StarValues {
	public static int star1;
	public static int star2;
	public static int star3;
	
	public static int total;
	public static int rating;
	
	public static int GetRating () {
		if (Icecream.SessionIcecreams>= star3)
		{
			rating = 3;
		}
		else if (Icecream.SessionIcecreams >= star2)
		{
			rating = 2;
		}
		else
		{
			rating = 1;
		}
		
		return rating;
	}
}
