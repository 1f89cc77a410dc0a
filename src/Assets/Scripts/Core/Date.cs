/*
 * A game calendar date with a fractional day counter, clamped by Set and compared through a
 * yyyymmdd integer. It is shifted by adding or subtracting another Date used as an offset.
 */
using UnityEngine;
using System;

[Serializable]
public class Date {
	public float dayFloat = 1;
	public int day = 1;
	public int month = 1;
	public int year = 1940;
	
	//Constructor
	public Date(float d, int m, int y) {
		Set(d,m,y);
	}
	
	//Set Month,Year
	public void Set(float d, int m, int y) {
		//Check month range
		if(m > 12) { m = 12; }
		if(m < 1) { m = 1; }
		
		//Check day range
		if(m == 2) {
			// Every fourth year is a leap year here, with no century exception.
			int februaryDays = y % 4 == 0 ? 29 : 28;
			if(d > februaryDays) { d = februaryDays; }
		} else if((m <= 7) == (m % 2 == 0)) {
			if(d > 30) { d = 30; }
		} else {
			if(d > 31) { d = 31; }
		}
		
		//Assign
		dayFloat = d;
		month = m;
		year = y;
		day = (int)dayFloat;
	}
	
	public Date Copy() {
		Date clone = new Date(dayFloat, month, year);
		return clone;
	}
	
	public int ToInt() {
		// Counts whole days only: 5 March 1940 gives 19400305, so fractional days don't change
		// comparisons.
		return year * 10000 + month * 100 + day;
	}
	
	//Operators
	//Greater than condition
	public static bool operator >(Date date1,Date date2) {
		if(date1.ToInt() > date2.ToInt()) { return true; }
		return false;
	}
	
	//Greater than or equal condition
	public static bool operator >=(Date date1,Date date2) {
		if(date1.ToInt() >= date2.ToInt()) { return true; }
		return false;
	}
	
	//Lower than condition
	public static bool operator <(Date date1,Date date2) {
		if(date1.ToInt() < date2.ToInt()) { return true; }
		return false;
	}
	
	//Lower than or equal condition
	public static bool operator <=(Date date1,Date date2) {
		if(date1.ToInt() <= date2.ToInt()) { return true; }
		return false;
	}
	
	//Add
	public static Date operator +(Date date1,Date date2) {
		Date result = date1.Copy();
		if (date2.dayFloat > 0) {
			// brief conversion date1 -> c# DateTime for date operations
			DateTime tmpDateTime = new DateTime(date1.year, date1.month, (int)date1.dayFloat);
			tmpDateTime = tmpDateTime.AddDays(date2.dayFloat);
			result.Set(tmpDateTime.Day, tmpDateTime.Month, tmpDateTime.Year);
		}
		if(date2.month > 0) {
			result.month += date2.month;
			// Carries overflow into the year: month 11 plus 3 gives 14, so the year goes up by 1
			// and the month becomes 2.
			result.year += (result.month - 1) / 12;
			result.month = (result.month-1) % 12 + 1;
		}
		if(date2.year > 0) {
			result.year += date2.year;
		}
		
		return result;
	}
	
	//Sub
	public static Date operator -(Date date1, Date date2) {
		Date result = date1.Copy();
		if (date2.dayFloat > 0) {
            // brief conversion date1 -> c# DateTime for date operations
            DateTime tmpDateTime = new DateTime(date1.year, date1.month, (int)date1.dayFloat);
                tmpDateTime = tmpDateTime.AddDays(-date2.dayFloat);
                result.Set(tmpDateTime.Day, tmpDateTime.Month, tmpDateTime.Year);
        }
        if (date2.month > 0) {
			result.month -= date2.month;
	
			//Check year bounday
			if(result.month < 1) {
				// Month 2 minus 3 gives -1, so the year drops by 1 and the month becomes 11; a
				// result of 0 becomes December of the previous year.
				result.year +=  result.month / 12 - 1;
				result.month = result.month % 12 + 12;
			}
		}
		if(date2.year > 0) {
			result.year -= date2.year;
		}
	
		return result;
	}
	
	public void AdvanceDays(float days) {
		dayFloat += days;
		int monthDays = 31;
		if(month == 2) {
			if(year % 4 == 0) {
				monthDays = 29;
			} else {
				monthDays = 28;
			}
		} else if((month <= 7) == (month % 2 == 0)) {
			monthDays = 30;
		}
		// Only one month length is subtracted, so a single call crosses at most one month
		// boundary.
		if(dayFloat > monthDays) {
			dayFloat = dayFloat - monthDays;
			month += 1;
			if(month > 12) {
				month = 1;
				year += 1;
			}
		}
		day = (int)dayFloat;
	}
	
	public override string ToString() {
		return ((int)Mathf.Floor(day)) + "/" + month + "/" + year;
	}
}
