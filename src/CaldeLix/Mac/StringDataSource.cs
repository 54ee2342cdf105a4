/*
 * Combo box data sources that AppKit queries through the exported count and object-value
 * selectors. Each class copies its input into a private list, returns a display value for an
 * index, and maps an index back to an identifier with Id. An index of -1, meaning no selection, or
 * one at or past the end gives a fallback instead of an element: the empty string, "0" or "all"
 * depending on the class. Other negative indexes reach the list indexer.
 */
using AppKit;
using Foundation;
using System.Collections.Generic;

namespace CaldeLix.Mac
{
    public class StringDataSource : NSComboBoxDataSource
    {
        private List<string> list;

        public StringDataSource()
        {
            list = new List<string>();
        }

        public StringDataSource(string initialValue)
        {
            list = new List<string>();
            list.Add(initialValue);
        }

        /// <summary>
        /// AddRange copies the elements, so later changes to the caller's list do not show here.
        /// </summary>
        public StringDataSource(IList<string> items)
        {
            list = new List<string>();
            list.AddRange(items);
        }

        [Export("numberOfItemsInComboBox:")]
        public int ItemCount(NSComboBox comboBox)
        {
            return list.Count;
        }

        [Export("comboBox:objectValueForItemAtIndex:")]
        public NSObject ObjectValueForItem(NSComboBox comboBox, int index)
        {
            // With three items, index 3 and index -1 both return an empty string.
            if (index == -1 || index >= list.Count)
            {
                return NSObject.FromObject(string.Empty);
            }

            return NSObject.FromObject(list[index]);
        }

        /// <summary>
        /// Display value and identifier are the same string here.
        /// </summary>
        public string Id(int index)
        {
            if (index == -1 || index >= list.Count)
            {
                return string.Empty;
            }

            return list[index];
        }
    }

    /// <summary>
    /// Displays each entry's Name, while Id returns its Id; both fall back to "0" outside the list.
    /// </summary>
    public class GaAccountsDataSource : NSComboBoxDataSource
    {
        private List<AltaRio.Core.Google.NameIdValues> list;

        /// <summary>
        /// Returns the internal list itself, not a copy, so adding to it changes what the next
        /// count and value queries return.
        /// </summary>
        public List<AltaRio.Core.Google.NameIdValues> Items
        {
            get { return list; }
        }

        public GaAccountsDataSource()
        {
            list = new List<AltaRio.Core.Google.NameIdValues>();
        }

        public GaAccountsDataSource(IList<AltaRio.Core.Google.NameIdValues> accounts)
        {
            list = new List<AltaRio.Core.Google.NameIdValues>();
            list.AddRange(accounts);
        }

        [Export("numberOfItemsInComboBox:")]
        public nint ItemCount(NSComboBox comboBox)
        {
            return list.Count;
        }

        [Export("comboBox:objectValueForItemAtIndex:")]
        public NSObject ObjectValueForItem(NSComboBox comboBox, int index)
        {
            if (index == -1 || index >= list.Count)
            {
                return NSObject.FromObject("0");
            }

            return NSObject.FromObject(list[index].Name);
        }

        public string Id(int index)
        {
            if (index == -1 || index >= list.Count)
            {
                return "0";
            }

            return list[index].Id;
        }
    }

    /// <summary>
    /// Same shape as the accounts source: Name is shown, Id is returned, and "0" is the fallback
    /// for both.
    /// </summary>
    public class GaProfilesDataSource : NSComboBoxDataSource
    {
        private List<AltaRio.Core.Google.NameIdValues> list;

        public List<AltaRio.Core.Google.NameIdValues> Items
        {
            get { return list; }
        }

        public GaProfilesDataSource()
        {
            list = new List<AltaRio.Core.Google.NameIdValues>();
        }

        public GaProfilesDataSource(IList<AltaRio.Core.Google.NameIdValues> profiles)
        {
            list = new List<AltaRio.Core.Google.NameIdValues>();
            list.AddRange(profiles);
        }

        [Export("numberOfItemsInComboBox:")]
        public nint ItemCount(NSComboBox comboBox)
        {
            return list.Count;
        }

        [Export("comboBox:objectValueForItemAtIndex:")]
        public NSObject ObjectValueForItem(NSComboBox comboBox, int index)
        {
            if (index == -1 || index >= list.Count)
            {
                return NSObject.FromObject("0");
            }

            return NSObject.FromObject(list[index].Name);
        }

        public string Id(int index)
        {
            if (index == -1 || index >= list.Count)
            {
                return "0";
            }

            return list[index].Id;
        }
    }

    /// <summary>
    /// Shows and returns the site strings as they are.
    /// </summary>
    public class SaSitesDataSource : NSComboBoxDataSource
    {
        private List<string> list;

        public List<string> Items
        {
            get { return list; }
        }

        public SaSitesDataSource()
        {
            list = new List<string>();
        }

        public SaSitesDataSource(IList<string> sites)
        {
            list = new List<string>();
            list.AddRange(sites);
        }

        [Export("numberOfItemsInComboBox:")]
        public nint ItemCount(NSComboBox comboBox)
        {
            return list.Count;
        }

        [Export("comboBox:objectValueForItemAtIndex:")]
        public NSObject ObjectValueForItem(NSComboBox comboBox, int index)
        {
            if (index == -1 || index >= list.Count)
            {
                return NSObject.FromObject("0");
            }

            return NSObject.FromObject(list[index]);
        }

        public string Id(int index)
        {
            // Unlike the display fallback "0", Id falls back to an empty string here.
            if (index == -1 || index >= list.Count)
            {
                return string.Empty;
            }

            return list[index];
        }
    }


    /// <summary>
    /// Shows country Names and maps indexes to country Codes.
    /// </summary>
    public class CountriesDataSource : NSComboBoxDataSource
    {
        private List<AltaRio.Core.CountryCodes.CountryCode> list;

        public List<AltaRio.Core.CountryCodes.CountryCode> Items
        {
            get { return list; }
        }

        public CountriesDataSource()
        {
            list = new List<AltaRio.Core.CountryCodes.CountryCode>();
        }

        public CountriesDataSource(IList<AltaRio.Core.CountryCodes.CountryCode> countries)
        {
            list = new List<AltaRio.Core.CountryCodes.CountryCode>();

            // The list-taking constructor puts an All entry first, so N countries give N+1 items
            // and country i sits at index i+1; the empty constructor adds no All entry.
            list.Add(new AltaRio.Core.CountryCodes.CountryCode()
            {
                Name = "All",
                Code = "all"
            });

            list.AddRange(countries);
        }

        [Export("numberOfItemsInComboBox:")]
        public nint ItemCount(NSComboBox comboBox)
        {
            return list.Count;
        }

        [Export("comboBox:objectValueForItemAtIndex:")]
        public NSObject ObjectValueForItem(NSComboBox comboBox, int index)
        {
            if (index == -1 || index >= list.Count)
            {
                return NSObject.FromObject("0");
            }

            return NSObject.FromObject(list[index].Name);
        }

        public string Id(int index)
        {
            if (index == -1 || index >= list.Count)
            {
                // Falls back to the same code as the All entry.
                return "all";
            }

            return list[index].Code;
        }

        /// <summary>
        /// Linear search for the first entry with the given code. An unknown code also returns 0,
        /// which is the All entry when the list-taking constructor was used; Index("all") gives 0
        /// the same way.
        /// </summary>
        public int Index(string code)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Code == code)
                    return i;
            }

            return 0;
        }
    }
}
