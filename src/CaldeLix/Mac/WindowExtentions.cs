/*
 * Fills a combo box with strings or integers, adding them after any items it already holds.
 */
using AppKit;
using Foundation;
using System.Collections.Generic;

namespace CaldeLix.Mac
{
    public static class WindowExtentions
    {
        public static void AddList(this NSComboBox comboBox, IList<string> items)
        {
            foreach (var item in items)
            {
                comboBox.Add(NSObject.FromObject(item));
            }

            // Always select the first item
            comboBox.SelectItem(0);
            // Turning editing off keeps the box to its listed items; the int overload below
            // neither selects an item nor changes editability.
            comboBox.Editable = false;
        }

        public static void AddList(this NSComboBox comboBox, IList<int> items)
        {
            foreach (var item in items)
            {
                comboBox.Add(NSObject.FromObject(item));
            }
        }
    }
}
