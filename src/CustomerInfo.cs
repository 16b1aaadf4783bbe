/*
 * Holds a customer's record as a Parse object: an integer customer number, a name, postal and
 * phone details, notes, and a subscription end date and SKU. Each property reads and writes the
 * field named in its ParseFieldName attribute, and ChecklistItem.CustomerInfo returns objects of
 * this type.
 */
using System;
using Parse;


[ParseClassName("CustomerInfo")]
public class CustomerInfo : ParseObject
{
	public CustomerInfo ()
	{
		
	}
	
	#region Properties
	[ParseFieldName("customerId")]
	public int CustomerId {
		get { return GetProperty<int>(); }
		set { SetProperty<int>(value); }
	}
	
	[ParseFieldName("name")]
	public string Name {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("address")]
	public string Address {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("city")]
	public string City {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("province")]
	public string Province {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("postalCode")]
	public string PostalCode {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("phone")]
	public string Phone {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("fax")]
	public string Fax {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("notes")]
	public string Notes {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("subscriptionEndDate")]
	public DateTime SubscriptionEndDate {
		get { return GetProperty<DateTime>(); }
		set { SetProperty<DateTime>(value); }
	}
	
	[ParseFieldName("subscriptionSku")]
	public string SubscriptionSku {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	#endregion
}
