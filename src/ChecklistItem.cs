/*
 * Represents one checklist entry as a Parse object: a linked user, a read-only link to a
 * CustomerInfo, and text, number and flag fields, each stored under the name in its ParseFieldName
 * attribute. It builds a display title and a JSON-style text from those fields, and supplies
 * equality and sort order for lists of entries.
 */
using System;
using Parse;

[ParseClassName("ChecklistItem")]
public class ChecklistItem : ParseObject, IEquatable<ChecklistItem>, IComparable<ChecklistItem>
{
    public ChecklistItem ()
	{

	}
	[ParseFieldName("user")]
	public ParseUser User {
		// GetProperty and SetProperty take no field name; the Parse SDK uses the calling
		// property's name, which the ParseFieldName attribute maps to the stored field.
		get { return GetProperty<ParseUser>(); }
		set { SetProperty<ParseUser>(value); }
	}
	[ParseFieldName("customerInfo")]
	public CustomerInfo CustomerInfo {
		// There is no setter, so this class only reads the linked CustomerInfo.
		get { return GetProperty<CustomerInfo>(); }
	}
	
	[ParseFieldName("title")]
	public string Title {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("publisher")]
	public string Publisher {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("year")]
	public string Year {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("condition")]
	public string Condition {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("issue")]
	public int Issue {
		get { return GetProperty<int>(); }
		set { SetProperty<int>(value); }
	}
	
	[ParseFieldName("owned")]
	public bool Owned {
		get { return GetProperty<bool>(); }
		set { SetProperty<bool>(value); }
	}
	
	[ParseFieldName("guid")]
	public string Guid {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	public string DisplayTitle {
		get {
			string s = Title;
			// An Issue of -1 means no issue number: Title "Saga" with Issue 5 gives "Saga #5", and
			// with Issue -1 gives "Saga". An Issue of 0 still gives "Saga #0".
			if (Issue != -1) {
				s += " #"+Issue;
			}
			
			return s;
		}
	}
	
	public string JSONstring {
		get {
			// Every value is written in quotes, including Issue and Owned, so Issue 5 becomes "5"
			// and Owned becomes "True" or "False".
			string s = "{\n\"checklistItem\": {\n\"title\": \"" + Title +
						"\",\n\"publisher\": \"" + Publisher +
						"\",\n\"year\": \"" + Year +
						"\",\n\"condition\": \"" + Condition +
						"\",\n\"issue\": \"" + Issue +
						"\",\n\"owned\": \"" + Owned +
						"\",\n\"guid\": \"" + Guid + 
						"\",\n\"displayTitle\": \"" + DisplayTitle + "\"\n}\n}";
			
			return s;
		}
	}
	
	#region IEquatable implementation
	public bool Equals (ChecklistItem other)
	{
		// Owned, Guid and User are not compared, so two entries that differ only in those fields
		// are equal. other must not be null.
		return (Title == other.Title &&
				Publisher == other.Publisher &&
				Year == other.Year &&
				Condition == other.Condition &&
				Issue == other.Issue);
	}
	#endregion
	
	#region IComparable implementation
	/// <summary>
	/// Orders as ChecklistDB's pages do: by title, then year (compared as text) and issue number
	/// descending.
	/// </summary>
	public int CompareTo (ChecklistItem other)
	{
		if (Title != other.Title)
		{
			return Title.CompareTo(other.Title);
		}
		
		if (Year != other.Year)
		{
			// The operands are swapped to sort in descending order, and years are compared as
			// text, so "2005" comes before "1999".
			return other.Year.CompareTo(Year);
		}
		
		// For the same title and year, issue 7 sorts ahead of issue 3.
		return other.Issue.CompareTo(Issue);
	}
	#endregion
	
	
}
