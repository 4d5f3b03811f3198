/*
 * Pairs a date string with a description, both set once by the constructor.
 */
using UnityEngine;

public class DailyCustomItem {
	public string Date;
	public string Description;
	
	public DailyCustomItem(string theDate, string theDescription) {
		Date = theDate;
		Description = theDescription;
	}
}
