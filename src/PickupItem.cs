/*
 * Maps the stored PickupItem class. Each property gets or sets the field named in its attribute,
 * linking a user, customer info and a diamond item with a quantity.
 */
using UnityEngine;

using Parse;

[ParseClassName("PickupItem")]
public class PickupItem : ParseObject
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

	/// <summary>
	/// Stored as a plain integer with no range check, so zero or negative values pass through
	/// unchanged.
	/// </summary>
	[ParseFieldName("quantity")]
	public int Quantity
	{
		get { return GetProperty<int>();}
		set { SetProperty<int>(value);}
	}
}
