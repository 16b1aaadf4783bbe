/*
 * Builds catalogue items as Parse objects from single tab-separated text lines whose values follow
 * the order of Columns. CreateItem turns the three date columns from month/day/year text into
 * DateTime values, stores every other value as raw text, and fills lowercase copies of mainDesc
 * and publisher for searching. UpdateFromOther copies text columns and the three dates from
 * another item onto this one and keeps those lowercase copies in step. The writer, artist and
 * cover artist getters return "N/A" for blank values.
 */
using System;
using Parse;

[ParseClassName("DiamondItem")]
public class DiamondItem : ParseObject
{
	public DiamondItem ()
	{
		
	}
	
	/// <summary>
	/// Na is the raw value that the creator getters treat as missing, and NA is the value they
	/// return in its place.
	/// </summary>
	const string Na = "Na";
	const string NA = "N/A";

	static readonly char[] tab = { '\t' };
	/// <summary>
	/// Position i names the field for the i-th tab-separated value in CreateItem, so the order
	/// matters. UpdateFromOther walks the same list. Many of these columns have no typed property
	/// and are reached only through the indexer.
	/// </summary>
	static public readonly string[] Columns = { "diamondNo", "stockNo", "parentItemNoAlt", "bounceUseItem", "fullTitle", "mainDesc", "variantDesc", "seriesCode", "issueNo", "issueSeqNo", "volumeTag", "maxIssue", "price", "publisher", "upcNo", "shortIsbnNo", "eanNo", "cardsPerPack", "packPerBox", "boxPerCase", "discountCode", "increment", "prntDate", "focVendor", "shipDate", "srp", "category", "genre", "brandCode", "mature", "adult", "oa", "caut1", "caut2", "caut3", "resol", "notePrice", "orderFormNotes", "page", "writer", "artist", "coverArtist", "allianceSku", "focDate" };
	
	#region Parse Specific Functions

	#region Parse Properties/Columns
	[ParseFieldName("shipDate")]
	public DateTime ShipDate {
		get { return GetProperty<DateTime>(); }
		set { SetProperty<DateTime>(value); }
	}
	
	[ParseFieldName("prntDate")]
	public DateTime PrintDate {
		get { return GetProperty<DateTime>(); }
		set { SetProperty<DateTime>(value); }
	}
	
	[ParseFieldName("focDate")]
	public DateTime FocDate {
		get { return GetProperty<DateTime>(); }
		set { SetProperty<DateTime>(value); }
	}
	
	[ParseFieldName("diamondNo")]
	public string DiamondNo {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("publisher")]
	public string Publisher {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("mainDesc")]
	public string MainDesc {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("fullTitle")]
	public string FullTitle {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("issueNo")]
	public string IssueNo {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("issueSeqNo")]
	public string IssueSeqNo {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("category")]
	public string Category {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("variantDesc")]
	public string VariantDesc {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("seriesCode")]
	public string SeriesCode {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("writer")]
	public string Writer {
		// A stored value of "" or "Na" reads as "N/A", while the setter stores the value as given.
		get { var writer = GetProperty<string>(); if (string.IsNullOrEmpty(writer) || writer == Na) { writer = NA; } return writer; }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("artist")]
	public string Artist {
		get { var artist = GetProperty<string>(); if (string.IsNullOrEmpty(artist) || artist == Na) { artist = NA; } return artist; }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("coverArtist")]
	public string CoverArtist {
		get { var coverArtist = GetProperty<string>(); if (string.IsNullOrEmpty(coverArtist) || coverArtist == Na) { coverArtist = NA; } return coverArtist; }
		set { SetProperty<string>(value); }
	}
	
	[ParseFieldName("stockNo")]
	public string StockNo {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	/// <summary>
	/// This field is filled with the lowercase MainDesc by CreateItem and UpdateFromOther, not by
	/// the MainDesc setter.
	/// </summary>
	[ParseFieldName("searchableTitle")]
	public string SearchableTitle {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	

	[ParseFieldName("searchablePublisher")]
	public string SearchablePublisher {
		get { return GetProperty<string>(); }
		set { SetProperty<string>(value); }
	}
	
	/// <summary>
	/// DiamondYear, DiamondMonth and DiamondSuffix are not in Columns, so neither CreateItem nor
	/// UpdateFromOther sets them.
	/// </summary>
	[ParseFieldName("diamondYear")]
	public int DiamondYear {
		get { return GetProperty<int>(); }
		set { SetProperty<int>(value); }
	}
	
	[ParseFieldName("diamondMonth")]
	public int DiamondMonth {
		get { return GetProperty<int>(); }
		set { SetProperty<int>(value); }
	}
	
	[ParseFieldName("diamondSuffix")]
	public int DiamondSuffix {
		get { return GetProperty<int>(); }
		set { SetProperty<int>(value); }
	}
	
	[ParseFieldName("previewsPlus")]
	public bool PreviewsPlus {
		get { return GetProperty<bool>(); }
		set { SetProperty<bool>(value); }
	}
	#endregion
	#endregion
	
	public string DisplayTitle {
		get {
			string s = MainDesc;
			
			// MainDesc "Saga", IssueNo "3" and VariantDesc "VAR" give "Saga #3 VAR". An empty
			// IssueNo or VariantDesc is left out.
			if (IssueNo != string.Empty) {
				s += " #"+IssueNo;
			}
			
			if (VariantDesc != string.Empty) {
				s += " "+VariantDesc;
			}
			
			return s;
		}
	}
	
	public void UpdateFromOther(DiamondItem other) {
		// A null source leaves this item unchanged.
		if (other == null) {
			return;
		}
		
		foreach (string column in Columns) {
			// skip date columns
			if (column == "shipDate" || column == "focDate" || column == "prntDate") {
				continue;
			}
			
			string value = string.Empty;
			// Only columns that TryGetValue reports on other are copied. Every other column keeps
			// this item's value.
			if (other.TryGetValue<string>(column, out value)) {
				this[column] = value;
				
				if (column == "mainDesc") {
					// The lowercase copy is refreshed right after its source field changes, so
					// search fields match the copied text.
					SearchableTitle = MainDesc.ToLower();
				} else if (column == "publisher") {
					SearchablePublisher = Publisher.ToLower();
				}
			}
		}
		
		DateTime date = other.ShipDate;
		// Each date is assigned only when it differs, so an equal date leaves the field untouched.
		if (ShipDate != date) {
			ShipDate = date;
		}
		date = other.FocDate;
		if (FocDate != date) {
			FocDate = date;
		}
		date = other.PrintDate;
		if (PrintDate != date) {
			PrintDate = date;
		}
	}
	
	public static DiamondItem CreateItem(string toParse) {
		DiamondItem item = new DiamondItem();
		// A null or empty line gives an item with no fields set.
		if (!string.IsNullOrEmpty(toParse)) {
			string[] values = toParse.Split(tab);
			for (int v = 0; v < values.Length; v++) {
				if (Columns[v] == "shipDate" || Columns[v] == "prntDate" || Columns[v] == "focDate") {
					if (!string.IsNullOrEmpty(values[v])) {
						// "09/15/2014" splits into month 9, day 15 and year 2014.
						// RemoveEmptyEntries drops blank pieces, so "09//2014" has two parts and
						// the field becomes null.
						string[] date = values[v].Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
						if (date.Length == 3) {
							//parse date
							int month, day, year;
							// Month or day text that does not parse, or equals zero, becomes 1,
							// and such a year becomes 1900. For example, "00/00/0000" gives 1
							// January 1900.
							if (!int.TryParse(date[0], out month) || month == 00) {
								month = 1;
							}
							if (!int.TryParse(date[1], out day) || day == 00) {
								day = 1;
							}
							if (!int.TryParse(date[2], out year) || year == 0000) {
								year = 1900;
							}
							item[Columns[v]] = new DateTime(year, month, day);
						} else {
							item[Columns[v]] = null;
						}
					} else {
						item[Columns[v]] = null;
					}
				} else {
					// Every column other than a date is stored as raw text, numeric ones such as
					// issueNo included.
					item[Columns[v]] = values[v];
					
					if (Columns[v] == "mainDesc") {
						// The lowercase search copy is set as soon as its column is reached, and
						// mainDesc comes before publisher in Columns.
						item.SearchableTitle = item.MainDesc.ToLower();
					} else if (Columns[v] == "publisher") {
						item.SearchablePublisher = item.Publisher.ToLower();
					}
				}
			}
		}
		
		// The new item is returned without being saved.
		return item;
	}
}
