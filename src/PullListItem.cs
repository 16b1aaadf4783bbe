/*
 * Maps the stored PullListItem class. Each property gets or sets the field named in its attribute,
 * tying a user, customer info and a diamond item to a quantity and a recurring flag.
 */
using UnityEngine;

using Parse;

[ParseClassName("PullListItem")]
public class PullListItem : ParseObject
{
	[ParseFieldName("user")]
	public ParseUser User
	{
		get { return GetProperty<ParseUser>();}
		set { SetProperty<ParseUser>(value);}
	}

	[ParseFieldName("customerInfo")]
	public CustomerInfo CustomerInfo
	{
		get { return GetProperty<CustomerInfo>();}
		set { SetProperty<CustomerInfo>(value);}
	}

	[ParseFieldName("diamondItem")]
	public DiamondItem DiamondItem
	{
		get { return GetProperty<DiamondItem>();}
		set { SetProperty<DiamondItem>(value);}
	}

	[ParseFieldName("quantity")]
	public int Quantity
	{
		get { return GetProperty<int>();}
		set { SetProperty<int>(value);}
	}

	/// <summary>
	/// PullList.AddItem sets this directly from its caller's argument.
	/// </summary>
	[ParseFieldName("recurring")]
	public bool Recurring
	{
		get { return GetProperty<bool>();}
		set { SetProperty<bool>(value);}
	}
}
