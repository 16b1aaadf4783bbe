/*
 * Keeps the user's comic checklist in one JSON text file under Application.persistentDataPath. The
 * file is an object whose keys are item guids and whose values are each item's parsed JSONstring,
 * with fields read from a nested checklistItem object. Every method reads and parses the whole
 * file, queries or changes the tree, and for writes saves the full tree back. Results reach the
 * caller through the delegates declared at the end, called before the method returns. Queries
 * filter by the owned flag and sometimes publisher, sort by title, then newer year, then higher
 * issue, and return one page chosen by skip and limit.
 */
using UnityEngine;
using Parse;
using SimpleJSON;
using System.IO;
using System;
using System.Collections.Generic;

/// <summary>
/// All members are static, so callers use them without an instance of the component.
/// </summary>
public class ChecklistDB : MonoBehaviour
{
    
    /// <summary>
    /// Adds the item under its Guid key, first creating a file holding an empty object if none
    /// exists, writes the whole tree back and reports success with the same item.
    /// </summary>
    public static void SaveChecklistItem(ChecklistItem item, SaveItemLocalDelegate callback)
    {
        string path = Application.persistentDataPath + "/insiderDB.txt";
        JSONNode insiderDB = null;
        if (!File.Exists(path))
        {
            Debug.Log("Create Insider DB");
            File.WriteAllText(path, "{}");
        }
        using (StreamReader sr = File.OpenText(path))
        {
            string line = string.Empty;
            // ReadToEnd returns the whole file at once and the break ends the loop after one pass,
            // so the body runs once on the full text.
            while ((line = sr.ReadToEnd()) != null)
            {
                insiderDB = JSON.Parse(line);
                // The stored value is the item's own JSONstring parsed into a node, so the file's
                // field layout is whatever ChecklistItem serializes.
                insiderDB.Add(item.Guid, JSON.Parse(item.JSONstring));
                break;
            }
        }
        File.WriteAllText(path, insiderDB.ToString());
        callback(true, null, item);
    }

    /// <summary>
    /// Counts entries that match both publisher and owned; when the file is missing it reports zero
    /// without creating the file.
    /// </summary>
    public static void GetChecklistCount(string publisher, bool owned, ItemCountDelegate callback)
    {
        Debug.Log("ChecklistDB: GetChecklistCount");
        string path = Application.persistentDataPath + "/insiderDB.txt";
        JSONNode insiderDB = null;
        if (!File.Exists(path))
        {
            // An absent file means nothing has been saved yet, so the count is zero.
            callback(true, string.Empty, 0);
        }
        else
        {
            using (StreamReader sr = File.OpenText(path))
            {
                string line = string.Empty;
                while ((line = sr.ReadToEnd()) != null)
                {
                    insiderDB = JSON.Parse(line);
                    break;
                }
            }
            int count = 0;
            // Walks the top-level object by position, since every value is an item whatever its
            // guid key.
            for (int i = 0; i < insiderDB.Count; i++)
            {
                // Node text has its double quotes stripped before use, so a stored "true" becomes
                // true for bool.Parse; the publisher match is exact and case-sensitive.
                if (insiderDB[i]["checklistItem"]["publisher"].ToString().Replace("\"", string.Empty) == publisher && bool.Parse(insiderDB[i]["checklistItem"]["owned"].ToString().Replace("\"", string.Empty)) == owned)
                {
                    count++;
                }
                    
            }
            Debug.Log("JSON COUNT: " + count);
            callback(true, string.Empty, count);
        }
    }

    /// <summary>
    /// Same as GetChecklistCount but ignores publisher, counting every entry with the given owned
    /// flag.
    /// </summary>
    public static void GetAllChecklistCount(string publisher, bool owned, ItemCountDelegate callback)
    {
        Debug.Log("ChecklistDB: GetAllChecklistCount");
        string path = Application.persistentDataPath + "/insiderDB.txt";
        JSONNode insiderDB = null;
        if (!File.Exists(path))
        {
            callback(true, string.Empty, 0);
        }
        else
        {
            using (StreamReader sr = File.OpenText(path))
            {
                string line = string.Empty;
                while ((line = sr.ReadToEnd()) != null)
                {
                    insiderDB = JSON.Parse(line);
                    break;
                }
            }
            int count = 0;
            for (int i = 0; i < insiderDB.Count; i++)
            {
                if (bool.Parse(insiderDB[i]["checklistItem"]["owned"].ToString().Replace("\"", string.Empty)) == owned)
                {
                    count++;
                }
            }
            Debug.Log("JSON COUNT: " + count);
            callback(true, string.Empty, count);
        }
    }

    /// <summary>
    /// Returns one sorted page of entries whose publisher and owned flag both match; with no file
    /// it returns an empty array.
    /// </summary>
    public static void GetChecklistItems(int skip, int limit, bool owned, string publisher, ChecklistItemDelegate callback)
    {
        Debug.Log("ChecklistDB: GetChecklistItems limit: " + limit);
        List<JSONNode> clilist = new List<JSONNode>();
        string path = Application.persistentDataPath + "/insiderDB.txt";
        JSONNode insiderDB = null;
        if (!File.Exists(path))
        {
            // Returns early so the file is neither created nor read.
            callback(true, string.Empty, new ChecklistItem[0]);
            return;
        }
        using (StreamReader sr = File.OpenText(path))
        {
            string line = string.Empty;
            while ((line = sr.ReadToEnd()) != null)
            {
                insiderDB = JSON.Parse(line);
                break;
            }
        }

        // The root is cast to JSONClass so its guid keys can be enumerated.
        JSONClass database = (JSONClass)insiderDB;
        foreach (string key in database.keys)
        {
            if (database[key]["checklistItem"]["publisher"].ToString().Replace("\"", string.Empty) == publisher && bool.Parse(database[key]["checklistItem"]["owned"].ToString().Replace("\"", string.Empty)) == owned)
                clilist.Add(database[key]);
        }
        // Order is title ascending by String.Compare, then year descending, then issue descending,
        // because the differences subtract cli1 from cli2. Example: equal titles, cli1 year 1990
        // and cli2 year 2001 give 2001 - 1990 = 11, so the 2001 entry sorts first.
        clilist.Sort((JSONNode cli1, JSONNode cli2) =>
        {
            int CompareTo = String.Compare(cli1["checklistItem"]["title"].ToString().Replace("\"", string.Empty), cli2["checklistItem"]["title"].ToString().Replace("\"", string.Empty));      // Use Built in String Compare
            if (CompareTo != 0)
                return CompareTo;                               // return if they are not the same

            // If year or issue is missing or not numeric, int.Parse throws and the pair counts as
            // equal, leaving only the title ordering.
            try
            {
                int yearComp = int.Parse((string)cli2["checklistItem"]["year"]) - int.Parse((string)cli1["checklistItem"]["year"]);
                if (yearComp != 0)
                    return yearComp;
                int issueComp = int.Parse((string)cli2["checklistItem"]["issue"]) - int.Parse((string)cli1["checklistItem"]["issue"]);   // issue is an int
                return issueComp;  
            }catch
            {
                return 0;
            }
        });
        
        List<ChecklistItem> items = new List<ChecklistItem>();
        // i is the exclusive end of the page, clamped to the list length: skip 20, limit 10 and 25
        // matches visit j = 20 to 24 and return 5 items, while a skip at or past the count returns
        // none.
        for (int i = Mathf.Min(clilist.Count, limit + skip), j = skip; j < i; j++)
        {
            if(insiderDB[j] != null) {
                ChecklistItem item = new ChecklistItem();
                // Each field is rebuilt from the checklistItem node with quotes stripped; Issue
                // and Owned are parsed, so a non-numeric issue or a non-boolean owned value throws
                // here.
                item.Title = clilist[j]["checklistItem"]["title"].ToString().Replace("\"", string.Empty);
                item.Publisher = clilist[j]["checklistItem"]["publisher"].ToString().Replace("\"", string.Empty);
                item.Issue = int.Parse(clilist[j]["checklistItem"]["issue"].ToString().Replace("\"", string.Empty));
                item.Year = clilist[j]["checklistItem"]["year"].ToString().Replace("\"", string.Empty);
                item.Condition = clilist[j]["checklistItem"]["condition"].ToString().Replace("\"", string.Empty);
                item.Owned = bool.Parse(clilist[j]["checklistItem"]["owned"].ToString().Replace("\"", string.Empty));
                item.Guid = clilist[j]["checklistItem"]["guid"].ToString().Replace("\"", string.Empty);
                items.Add(item);
            }
            else
            {
                i++;
            }
        }
        // Copies the list into the array type that the delegate takes.
        ChecklistItem[] itemarr = new ChecklistItem[items.Count];
        for (int k = 0; k < items.Count; k++)
        {
            itemarr[k] = items[k];
        }
        Debug.Log("JSON COUNT: " + itemarr.Length);
        callback(true, string.Empty, itemarr);
    }
    
    /// <summary>
    /// Like GetChecklistItems but without the publisher match, returning a page of every entry with
    /// the given owned flag.
    /// </summary>
    public static void GetAllChecklistItems(int skip, int limit, bool owned, string publisher, ChecklistItemDelegate callback)
    {
        Debug.Log("ChecklistDB: GetAllChecklistItems");
        string path = Application.persistentDataPath + "/insiderDB.txt";
        List<JSONNode> clilist = new List<JSONNode>();
        JSONNode insiderDB = null;
        if (!File.Exists(path))
        {
            callback(true, string.Empty, new ChecklistItem[0]);
            return;
        }
        using (StreamReader sr = File.OpenText(path))
        {
            string line = string.Empty;
            while ((line = sr.ReadToEnd()) != null)
            {
                insiderDB = JSON.Parse(line);
                break;
            }
        }
        JSONClass database = (JSONClass)insiderDB;
        foreach (string key in database.keys)
        {
            // Every publisher's entries, as GetAllChecklistCount counts them.
            if (bool.Parse(database[key]["checklistItem"]["owned"].ToString().Replace("\"", string.Empty)) == owned)
                clilist.Add(database[key]);
        }

        // Uses the same title, newer year, higher issue ordering as GetChecklistItems, with parse
        // failures counted as equal.
        clilist.Sort((JSONNode cli1, JSONNode cli2) =>
        {
            int CompareTo = String.Compare(cli1["checklistItem"]["title"].ToString().Replace("\"", string.Empty), cli2["checklistItem"]["title"].ToString().Replace("\"", string.Empty));      // Use Built in String Compare
            if (CompareTo != 0)
                return CompareTo;                               // return if they are not the same
            else
            {
                try
                {
                    int yearComp = int.Parse((string)cli2["checklistItem"]["year"]) - int.Parse((string)cli1["checklistItem"]["year"]);
                    if (yearComp != 0)
                        return yearComp;
                    int issueComp = int.Parse((string) cli2["checklistItem"]["issue"]) - int.Parse((string)cli1["checklistItem"]["issue"]);   // issue is an int
                    return issueComp;
                }
                catch
                {
                    return 0;
                }
            }
        });
        List<ChecklistItem> items = new List<ChecklistItem>();
        // Same clamped window over the filtered, sorted list: from index skip up to skip + limit
        // or the end of the list.
        for (int i = Mathf.Min(clilist.Count, limit + skip), j = skip; j < i; j++)
        {
            if(clilist[j] != null) { 
                if (bool.Parse(clilist[j]["checklistItem"]["owned"].ToString().Replace("\"", string.Empty)) == owned)
                { 
                    ChecklistItem item = new ChecklistItem();
                    item.Title = clilist[j]["checklistItem"]["title"].ToString().Replace("\"", string.Empty);
                    item.Publisher = clilist[j]["checklistItem"]["publisher"].ToString().Replace("\"", string.Empty);
                    item.Issue = int.Parse(clilist[j]["checklistItem"]["issue"].ToString().Replace("\"", string.Empty));
                    item.Year = clilist[j]["checklistItem"]["year"].ToString().Replace("\"", string.Empty);
                    item.Condition = clilist[j]["checklistItem"]["condition"].ToString().Replace("\"", string.Empty);
                    item.Owned = bool.Parse(clilist[j]["checklistItem"]["owned"].ToString().Replace("\"", string.Empty));
                    item.Guid = clilist[j]["checklistItem"]["guid"].ToString().Replace("\"", string.Empty);
                    items.Add(item);
                }
                else
                {
                    i++;
                }
            }
        }
        Debug.Log("clilist.Count: " + items.Count);
        ChecklistItem[] itemarr = new ChecklistItem[items.Count];
        for (int k = 0; k < items.Count; k++)
        {
            itemarr[k] = items[k];
        }
        callback(true, string.Empty, itemarr);
    }
    /// <summary>
    /// Returns a page of every entry whose owned flag is false, sorted with publisher as the first
    /// key.
    /// </summary>
    public static void GetAllWishlistItems(int skip, int limit, string publisher, ChecklistItemDelegate callback)
    {
        Debug.Log("ChecklistDB: GetAllWishlistItems, start from index: " + skip);
        string path = Application.persistentDataPath + "/insiderDB.txt";
        List<JSONNode> clilist = new List<JSONNode>();
        JSONNode insiderDB = null;
        if (!File.Exists(path))
        {
            callback(true, string.Empty, new ChecklistItem[0]);
            return;
        }
        using (StreamReader sr = File.OpenText(path))
        {
            string line = string.Empty;
            while ((line = sr.ReadToEnd()) != null)
            {
                insiderDB = JSON.Parse(line);
                break;
            }
        }
        JSONClass database = (JSONClass)insiderDB;
        foreach (string key in database.keys)
        {
            // Keeps only entries whose owned value parses to false.
            if (!bool.Parse(database[key]["checklistItem"]["owned"].ToString().Replace("\"", string.Empty)))
                clilist.Add(database[key]);
        }


        clilist.Sort((JSONNode cli1, JSONNode cli2) =>
        {
            // Publisher names are compared first so wanted issues group by publisher, then by
            // title, then by newer year and higher issue as in the other queries.
            int pubCompareTo = String.Compare(cli1["checklistItem"]["publisher"].ToString().Replace("\"", string.Empty), cli2["checklistItem"]["publisher"].ToString().Replace("\"", string.Empty));      // Use Built in String Compare
            if (pubCompareTo != 0)
                return pubCompareTo;

            int compare = String.Compare(cli1["checklistItem"]["title"].ToString().Replace("\"", string.Empty), cli2["checklistItem"]["title"].ToString().Replace("\"", string.Empty));      // Use Built in String Compare
            if (compare != 0)
                return compare;                               // return if they are not the same
            else
            {
                try
                {
                    int yearComp = int.Parse((string)cli2["checklistItem"]["year"]) - int.Parse((string)cli1["checklistItem"]["year"]);
                    if (yearComp != 0)
                        return yearComp;
                    int issueComp = int.Parse((string)cli2["checklistItem"]["issue"]) - int.Parse((string)cli1["checklistItem"]["issue"]);
                    return issueComp;
                }
                catch
                {
                    return 0;
                }
            }
        });
        List<ChecklistItem> items = new List<ChecklistItem>();
        for (int i = Mathf.Min(clilist.Count, limit + skip), j = skip; j < i; j++)
        {
            if (clilist[j] != null)
            {
                if (!bool.Parse(clilist[j]["checklistItem"]["owned"].ToString().Replace("\"", string.Empty)))
                {
                    ChecklistItem item = new ChecklistItem();
                    item.Title = clilist[j]["checklistItem"]["title"].ToString().Replace("\"", string.Empty);
                    item.Publisher = clilist[j]["checklistItem"]["publisher"].ToString().Replace("\"", string.Empty);
                    item.Issue = int.Parse(clilist[j]["checklistItem"]["issue"].ToString().Replace("\"", string.Empty));
                    item.Year = clilist[j]["checklistItem"]["year"].ToString().Replace("\"", string.Empty);
                    item.Condition = clilist[j]["checklistItem"]["condition"].ToString().Replace("\"", string.Empty);
                    item.Owned = bool.Parse(clilist[j]["checklistItem"]["owned"].ToString().Replace("\"", string.Empty));
                    item.Guid = clilist[j]["checklistItem"]["guid"].ToString().Replace("\"", string.Empty);
                    items.Add(item);
                }
                else
                {
                    i++;
                }
            }
        }
        ChecklistItem[] itemarr = new ChecklistItem[items.Count];
        for (int k = 0; k < items.Count; k++)
        {
            itemarr[k] = items[k];
        }
        callback(true, string.Empty, itemarr);
    }
    
    /// <summary>
    /// Removes the entry keyed by the item's Guid and rewrites the file, first creating a file
    /// holding an empty object when none exists.
    /// </summary>
    public static void DeleteChecklistItem(ChecklistItem item, DeleteItemDelegate callback)
    {
        string path = Application.persistentDataPath + "/insiderDB.txt";
        JSONNode insiderDB = null;
        if (!File.Exists(path))
        {
            Debug.Log("Create Insider DB");
            File.WriteAllText(path, "{}");
        }
        using (StreamReader sr = File.OpenText(path))
        {
            string line = string.Empty;
            while ((line = sr.ReadToEnd()) != null)
            {
                insiderDB = JSON.Parse(line);
                insiderDB.Remove(item.Guid);
                break;
            }
        }
        File.WriteAllText(path, insiderDB.ToString());
        Debug.Log("Removed Entry: " + item.Guid);
        callback(true, string.Empty);
    }

    /// <summary>
    /// Replaces an entry by removing its Guid key and adding the item's current JSONstring under
    /// the same key, then rewrites the whole file.
    /// </summary>
    public static void EditChecklistItem(ChecklistItem item, ConvertItemDelegate callback)
    {
        string path = Application.persistentDataPath + "/insiderDB.txt";
        JSONNode insiderDB = null;
        if (!File.Exists(path))
        {
            Debug.Log("Create Insider DB");
            File.WriteAllText(path, "{}");
        }
        using (StreamReader sr = File.OpenText(path))
        {
            string line = string.Empty;
            while ((line = sr.ReadToEnd()) != null)
            {
                insiderDB = JSON.Parse(line);
                // Removing first means the Add below stores the new value under the key rather
                // than depending on how Add treats an existing key.
                insiderDB.Remove(item.Guid);
                insiderDB.Add(item.Guid, JSON.Parse(item.JSONstring));
                break;
            }
        }
        File.WriteAllText(path, insiderDB.ToString());
        Debug.Log("Edited Entry: " + item.Guid);
        callback(true, string.Empty);
    }
    /// <summary>
    /// Marks the item owned and stores it in place of its entry, which moves it out of the wishlist
    /// query and into the owned queries.
    /// </summary>
    public static void ConvertChecklistItem(ChecklistItem item, ConvertItemDelegate callback)
    {
        string path = Application.persistentDataPath + "/insiderDB.txt";
        JSONNode insiderDB = null;
        // Owned is set before serializing, so the JSONstring used at the Add already carries owned
        // as true.
        item.Owned = true;
        using (StreamReader sr = File.OpenText(path))
        {
            string line = string.Empty;
            while ((line = sr.ReadToEnd()) != null)
            {
                Debug.Log("sr.ReadToEnd: " + line);
                insiderDB = JSON.Parse(line);
                insiderDB.Remove(item.Guid);
                item.Owned = true;
                insiderDB.Add(item.Guid, JSON.Parse(item.JSONstring));
                break;
            }
        }
        File.WriteAllText(path, insiderDB.ToString());
        Debug.Log("Converted Entry: " + item.JSONstring);
        callback(true, string.Empty);
    }
    /// <summary>
    /// Generates totalEntries random unowned items under the publisher at key 1, adds each to the
    /// given node and reports each through the callback; the file itself is not written here.
    /// </summary>
    private static void ChecklistDataTest(JSONNode N, int totalEntries, SaveItemLocalDelegate callback)
    {
        // Lookup tables map indices to publisher names, condition grades and owned flags for the
        // random items.
        Dictionary<int, string> publishers = new Dictionary<int, string>();
        publishers.Add(0, "ARCHIE COMIC PUBLICATIONS");
        publishers.Add(1, "BOOM! STUDIOS");
        publishers.Add(2, "DARK HORSE COMICS");
        publishers.Add(3, "DC COMICS");
        publishers.Add(4, "DELL COMICS");
        publishers.Add(5, "D.E./DYNAMITE ENTERTAINMENT");
        publishers.Add(6, "GOLD KEY");
        publishers.Add(7, "HARVEY COMICS");
        publishers.Add(8, "IDW PUBLISHING");
        publishers.Add(9, "IMAGE COMICS");
        publishers.Add(10, "MARVEL COMICS");
        publishers.Add(11, "ONI PRESS INC.");
        publishers.Add(12, "TITAN COMICS");
        publishers.Add(13, "TOP COW");
        publishers.Add(14, "TOP SHELF PRODUCTIONS");
        publishers.Add(15, "VALIANT ENTERTAINMENT LLC");
        publishers.Add(16, "VIZ MEDIA LLC");
        publishers.Add(17, "OTHER");
        publishers.Add(18, "ALL PUBLISHERS");

        Dictionary<int, string> condition = new Dictionary<int, string>();
        condition.Add(0, "Mint");
        condition.Add(1, "Near Mint");
        condition.Add(2, "Very Fine");
        condition.Add(3, "Fine");
        condition.Add(4, "Very Good");
        condition.Add(5, "Good");
        condition.Add(6, "Fair");

        Dictionary<int, bool> owned = new Dictionary<int, bool>();
        owned.Add(0, true);
        owned.Add(1, false);


        // Title and Guid are both fresh random guids, so every generated entry gets a unique key.
        for (int i = 0; i < totalEntries; i++)
        {
            var newchecklist = new ChecklistItem();
            newchecklist.Title = System.Guid.NewGuid().ToString();
            // The cast truncates float Random.Range: years fall in 1980 to 2015, issues in 1 to
            // 499 and condition indices in 0 to 5, and each upper bound is reached only when its
            // exact maximum is drawn.
            newchecklist.Year = ((int)UnityEngine.Random.Range(1980f, 2016f)).ToString();
            newchecklist.Publisher = publishers[1];
            newchecklist.Issue = (int)UnityEngine.Random.Range(1f, 500f);
            newchecklist.Condition = condition[(int)UnityEngine.Random.Range(0f, 6f)];
            newchecklist.Owned = owned[1];
            newchecklist.Guid = System.Guid.NewGuid().ToString();
            // Each item is keyed by its guid, the same layout that SaveChecklistItem writes.
            N.Add(newchecklist.Guid, JSON.Parse(newchecklist.JSONstring));
            callback(true, null, newchecklist);
        }
    }

    /// <summary>
    /// Receives a page of items; the queries here always pass true and an empty error.
    /// </summary>
    public delegate void ChecklistItemDelegate(bool success, string error, ChecklistItem[] items);

    /// <summary>
    /// Receives a match count; the count methods pass an int widened to long.
    /// </summary>
    public delegate void ItemCountDelegate(bool success, string error, long count);

    /// <summary>
    /// Receives the saved item; SaveChecklistItem passes null as the error.
    /// </summary>
    public delegate void SaveItemLocalDelegate(bool success, string error, ChecklistItem savedItem);

    public delegate void DeleteItemDelegate(bool success, string error);

    public delegate void ConvertItemDelegate(bool success, string error);
}
