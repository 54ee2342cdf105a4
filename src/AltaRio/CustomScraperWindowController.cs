/*
 * Drives a window for editing ten custom scrape rows, each made of a type combo, a value combo, an
 * attribute text box and a selector text box. When the nib wakes, the controller loads
 * UserSettings, fills the type combos and wires their handlers in Init, and then copies the stored
 * CustomScrapeItems into the controls through Load. Choosing a type rebuilds or blanks the row's
 * value combo and toggles its text boxes, and choosing a value type enables the attribute box only
 * for the Attribute case. Apply copies the controls back into the same items through Save and
 * persists them, Clear resets and persists the items without closing, and Cancel closes without
 * saving. The row methods index items 0 through 9, so the settings list must hold at least ten
 * entries.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using AltaRio.Core.Scrapers;
using AltaRio.Core.User;


namespace AltaRio
{
    /// <summary>
    /// The name given to Register is the one the Objective-C runtime and the nib use to find this
    /// controller class, so it must match the class named in the interface file.
    /// </summary>
    [Register("CustomScraperWindowController")]
    public class CustomScraperWindowController : NSWindowController
    {
        /// <summary>
        /// Loaded once in AwakeFromNib and shared by LoadSettings, Save, Clear and the button
        /// handlers. Save and Clear change its CustomScrapeItems in place before UserSettings.Save
        /// writes it back.
        /// </summary>
        private UserSettings _userSettings;

        #region Init

        /// <summary>
        /// Used when the runtime wraps an existing native controller. Outlets are still null during
        /// construction, so control setup waits for AwakeFromNib.
        /// </summary>
        public CustomScraperWindowController(IntPtr handle) : base(handle)
        {
            Initialize();
        }

        /// <summary>
        /// Called when the controller is decoded from an archived interface file.
        /// </summary>
        [Export("initWithCoder:")]
        public CustomScraperWindowController(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        /// <summary>
        /// Names the nib CustomScraperWindow as the source of the window. Outlets are connected and
        /// AwakeFromNib runs once that nib is loaded.
        /// </summary>
        public CustomScraperWindowController() : base("CustomScraperWindow")
        {
            Initialize();
        }

        /// <summary>
        /// Shared hook for all three constructors. Nothing that touches an outlet can go here,
        /// because outlets are not yet connected.
        /// </summary>
        private void Initialize()
        {

        }

        #endregion

        /// <summary>
        /// Hides the base Window with a typed view of it. The cast throws InvalidCastException if
        /// the nib's window is not a CustomScraperWindow, and yields null while no window is
        /// loaded.
        /// </summary>
        public new CustomScraperWindow Window
        {
            get { return (CustomScraperWindow)base.Window; }
        }

        /// <summary>
        /// The order is required. The settings must exist before LoadSettings reads them. Init must
        /// fill the type combos before Load selects positions in them, because Load picks entries
        /// by index. The button handlers are attached last, after the rows reflect the stored
        /// settings.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            _userSettings = UserSettings.Load();
            Init();
            LoadSettings();

            // Save copies the controls into _userSettings before UserSettings.Save writes it.
            // Reversing these two calls would persist the values as they were before the edit.
            ApplyButton.Activated += (sender, e) =>
            {
                Save();
                UserSettings.Save(_userSettings);
                CloseWindow();
            };

            // Cancel writes nothing, so any edits made in the controls are dropped. A Clear
            // pressed earlier in the same session has already been persisted.
            CancelButton.Activated += (sender, e) =>
            {
                CloseWindow();
            };

            // Clear resets and persists the stored items at once but keeps the window open, so the
            // user sees blank rows and can still Apply or Cancel.
            ClearButton.Activated += (sender, e) =>
            {
                // Clear has already reloaded the controls, so the saved items and the rows shown
                // agree at this point.
                Clear();
                UserSettings.Save(_userSettings);
            };
        }

        /// <summary>
        /// Populates the ten rows from the settings loaded in AwakeFromNib.
        /// </summary>
        private void LoadSettings()
        {
            Load(_userSettings.CustomScrapeItems);
        }

        /// <summary>
        /// Resets every stored item in place, including any beyond the tenth, then pushes the blank
        /// values back into the rows through Load so the controls match what the Clear handler
        /// saves.
        /// </summary>
        private void Clear()
        {
            foreach (CustomScrapeItem item in _userSettings.CustomScrapeItems)
            {
                // Text becomes an empty string rather than null, so Load and Save see the same
                // blank value.
                item.Attribute = string.Empty;
                item.Lookup = string.Empty;
                // With ScrapeType None, the index check in ActivateDataTypeCombo fails during
                // Load, so each row's value combo and text boxes are switched off.
                item.ScrapeType = CustomScrapeType.None;
                item.ScrapeValueType = CustomScrapeValueType.None;
            }

            Load(_userSettings.CustomScrapeItems);
        }

        /// <summary>
        /// Copies each row's controls into the item at the same index, so rows 1 to 10 map to items
        /// 0 to 9. Combo positions are cast straight to enum values, so the entry order in AddTypes
        /// and AddAttributes defines the mapping. For example, choosing the second entry of a type
        /// combo stores whichever CustomScrapeType has the value 1. On a list shorter than ten, the
        /// indexer throws ArgumentOutOfRangeException after the earlier rows have already been
        /// written.
        /// </summary>
        private void Save()
        {
            CustomScrapeItem item = _userSettings.CustomScrapeItems[0];
            // SelectedIndex is a native integer, so it is narrowed to int before the enum cast. A
            // value of -1, meaning no selection, would be stored as enum value -1.
            item.ScrapeType = (CustomScrapeType)(int)Data1TypeCombo.SelectedIndex;
            // A row left on Don't Use has a value combo with only a blank entry selected, so its
            // value type is stored as position 0.
            item.ScrapeValueType = (CustomScrapeValueType)(int)Data1AttrbuteCombo.SelectedIndex;
            // Disabled boxes are read too, so whatever text they hold is saved. The Activate
            // methods blank them only when a combo change disables them.
            item.Attribute = Data1AttributeTextbox.StringValue;
            item.Lookup = Data1SelectorTextbox.StringValue;

            // Rows 2 to 10 repeat the same four assignments against the next item index.
            item = _userSettings.CustomScrapeItems[1];
            item.ScrapeType = (CustomScrapeType)(int)Data2TypeCombo.SelectedIndex;
            item.ScrapeValueType = (CustomScrapeValueType)(int)Data2AttrbuteCombo.SelectedIndex;
            item.Attribute = Data2AttributeTextbox.StringValue;
            item.Lookup = Data2SelectorTextbox.StringValue;

            item = _userSettings.CustomScrapeItems[2];
            item.ScrapeType = (CustomScrapeType)(int)Data3TypeCombo.SelectedIndex;
            item.ScrapeValueType = (CustomScrapeValueType)(int)Data3AttrbuteCombo.SelectedIndex;
            item.Attribute = Data3AttributeTextbox.StringValue;
            item.Lookup = Data3SelectorTextbox.StringValue;

            item = _userSettings.CustomScrapeItems[3];
            item.ScrapeType = (CustomScrapeType)(int)Data4TypeCombo.SelectedIndex;
            item.ScrapeValueType = (CustomScrapeValueType)(int)Data4AttrbuteCombo.SelectedIndex;
            item.Attribute = Data4AttributeTextbox.StringValue;
            item.Lookup = Data4SelectorTextbox.StringValue;

            item = _userSettings.CustomScrapeItems[4];
            item.ScrapeType = (CustomScrapeType)(int)Data5TypeCombo.SelectedIndex;
            item.ScrapeValueType = (CustomScrapeValueType)(int)Data5AttrbuteCombo.SelectedIndex;
            item.Attribute = Data5AttributeTextbox.StringValue;
            item.Lookup = Data5SelectorTextbox.StringValue;

            item = _userSettings.CustomScrapeItems[5];
            item.ScrapeType = (CustomScrapeType)(int)Data6TypeCombo.SelectedIndex;
            item.ScrapeValueType = (CustomScrapeValueType)(int)Data6AttrbuteCombo.SelectedIndex;
            item.Attribute = Data6AttributeTextbox.StringValue;
            item.Lookup = Data6SelectorTextbox.StringValue;

            item = _userSettings.CustomScrapeItems[6];
            item.ScrapeType = (CustomScrapeType)(int)Data7TypeCombo.SelectedIndex;
            item.ScrapeValueType = (CustomScrapeValueType) (int)Data7AttrbuteCombo.SelectedIndex;
            item.Attribute = Data7AttributeTextbox.StringValue;
            item.Lookup = Data7SelectorTextbox.StringValue;

            item = _userSettings.CustomScrapeItems[7];
            item.ScrapeType = (CustomScrapeType)(int)Data8TypeCombo.SelectedIndex;
            item.ScrapeValueType = (CustomScrapeValueType) (int)Data8AttrbuteCombo.SelectedIndex;
            item.Attribute = Data8AttributeTextbox.StringValue;
            item.Lookup = Data8SelectorTextbox.StringValue;

            item = _userSettings.CustomScrapeItems[8];
            item.ScrapeType = (CustomScrapeType)(int)Data9TypeCombo.SelectedIndex;
            item.ScrapeValueType = (CustomScrapeValueType) (int)Data9AttrbuteCombo.SelectedIndex;
            item.Attribute = Data9AttributeTextbox.StringValue;
            item.Lookup = Data9SelectorTextbox.StringValue;

            // Row 10 writes item 9. Items past index 9, if any, are left unchanged by Save.
            item = _userSettings.CustomScrapeItems[9];
            item.ScrapeType = (CustomScrapeType) (int)Data10TypeCombo.SelectedIndex;
            item.ScrapeValueType = (CustomScrapeValueType) (int) Data10AttrbuteCombo.SelectedIndex;
            item.Attribute = Data10AttributeTextbox.StringValue;
            item.Lookup = Data10SelectorTextbox.StringValue;
        }

        /// <summary>
        /// Each row follows the same steps. The value position can be selected only after its combo
        /// has been rebuilt, and the stored text is written last so it overwrites the blanking that
        /// both Activate calls may do. Null Attribute or Lookup values become empty strings, so the
        /// text fields always receive a string. Like Save, it reads items 0 to 9 and throws
        /// ArgumentOutOfRangeException on a shorter list.
        /// </summary>
        private void Load(List<CustomScrapeItem> items)
        {
            // The type is selected first. ActivateDataTypeCombo then rebuilds the value combo's
            // items from that type.
            CustomScrapeItem currentItem = items[0];
            // Casting the enum to int turns the stored type back into a combo position, the
            // inverse of the cast in Save.
            Data1TypeCombo.SelectItem((int) currentItem.ScrapeType);
            ActivateDataTypeCombo(Data1TypeCombo, Data1AttrbuteCombo, Data1AttributeTextbox, Data1SelectorTextbox);
            // For an active row the rebuilt list holds the three value entries. For a Don't Use
            // row it holds only the single blank entry.
            Data1AttrbuteCombo.SelectItem((int)currentItem.ScrapeValueType);
            // Re-evaluates the attribute box for the value just selected, because AddAttributes
            // had left position 0 chosen.
            ActivateAttributeCombo(Data1AttributeTextbox, Data1AttrbuteCombo);
            // Written after ActivateAttributeCombo, so a stored attribute appears even when the
            // box ends up disabled.
            Data1AttributeTextbox.StringValue = currentItem.Attribute ?? string.Empty;
            Data1SelectorTextbox.StringValue = currentItem.Lookup ?? string.Empty;

            currentItem = items[1];
            Data2TypeCombo.SelectItem((int)currentItem.ScrapeType);
            ActivateDataTypeCombo(Data2TypeCombo, Data2AttrbuteCombo, Data2AttributeTextbox, Data2SelectorTextbox);
            Data2AttrbuteCombo.SelectItem((int)currentItem.ScrapeValueType);
            ActivateAttributeCombo(Data2AttributeTextbox, Data2AttrbuteCombo);
            Data2AttributeTextbox.StringValue = currentItem.Attribute ?? string.Empty;
            Data2SelectorTextbox.StringValue = currentItem.Lookup ?? string.Empty;

            currentItem = items[2];
            Data3TypeCombo.SelectItem((int)currentItem.ScrapeType);
            ActivateDataTypeCombo(Data3TypeCombo, Data3AttrbuteCombo, Data3AttributeTextbox, Data3SelectorTextbox);
            Data3AttrbuteCombo.SelectItem((int)currentItem.ScrapeValueType);
            ActivateAttributeCombo(Data3AttributeTextbox, Data3AttrbuteCombo);
            Data3AttributeTextbox.StringValue = currentItem.Attribute ?? string.Empty;
            Data3SelectorTextbox.StringValue = currentItem.Lookup ?? string.Empty;

            currentItem = items[3];
            Data4TypeCombo.SelectItem((int)currentItem.ScrapeType);
            ActivateDataTypeCombo(Data4TypeCombo, Data4AttrbuteCombo, Data4AttributeTextbox, Data4SelectorTextbox);
            Data4AttrbuteCombo.SelectItem((int)currentItem.ScrapeValueType);
            ActivateAttributeCombo(Data4AttributeTextbox, Data4AttrbuteCombo);
            Data4AttributeTextbox.StringValue = currentItem.Attribute ?? string.Empty;
            Data4SelectorTextbox.StringValue = currentItem.Lookup ?? string.Empty;

            currentItem = items[4];
            Data5TypeCombo.SelectItem((int)currentItem.ScrapeType);
            ActivateDataTypeCombo(Data5TypeCombo, Data5AttrbuteCombo, Data5AttributeTextbox, Data5SelectorTextbox);
            Data5AttrbuteCombo.SelectItem((int)currentItem.ScrapeValueType);
            ActivateAttributeCombo(Data5AttributeTextbox, Data5AttrbuteCombo);
            Data5AttributeTextbox.StringValue = currentItem.Attribute ?? string.Empty;
            Data5SelectorTextbox.StringValue = currentItem.Lookup ?? string.Empty;

            currentItem = items[5];
            Data6TypeCombo.SelectItem((int)currentItem.ScrapeType);
            ActivateDataTypeCombo(Data6TypeCombo, Data6AttrbuteCombo, Data6AttributeTextbox, Data6SelectorTextbox);
            Data6AttrbuteCombo.SelectItem((int)currentItem.ScrapeValueType);
            ActivateAttributeCombo(Data6AttributeTextbox, Data6AttrbuteCombo);
            Data6AttributeTextbox.StringValue = currentItem.Attribute ?? string.Empty;
            Data6SelectorTextbox.StringValue = currentItem.Lookup ?? string.Empty;

            currentItem = items[6];
            Data7TypeCombo.SelectItem((int)currentItem.ScrapeType);
            ActivateDataTypeCombo(Data7TypeCombo, Data7AttrbuteCombo, Data7AttributeTextbox, Data7SelectorTextbox);
            Data7AttrbuteCombo.SelectItem((int)currentItem.ScrapeValueType);
            ActivateAttributeCombo(Data7AttributeTextbox, Data7AttrbuteCombo);
            Data7AttributeTextbox.StringValue = currentItem.Attribute ?? string.Empty;
            Data7SelectorTextbox.StringValue = currentItem.Lookup ?? string.Empty;

            currentItem = items[7];
            Data8TypeCombo.SelectItem((int)currentItem.ScrapeType);
            ActivateDataTypeCombo(Data8TypeCombo, Data8AttrbuteCombo, Data8AttributeTextbox, Data8SelectorTextbox);
            Data8AttrbuteCombo.SelectItem((int)currentItem.ScrapeValueType);
            ActivateAttributeCombo(Data8AttributeTextbox, Data8AttrbuteCombo);
            Data8AttributeTextbox.StringValue = currentItem.Attribute ?? string.Empty;
            Data8SelectorTextbox.StringValue = currentItem.Lookup ?? string.Empty;

            currentItem = items[8];
            Data9TypeCombo.SelectItem((int)currentItem.ScrapeType);
            ActivateDataTypeCombo(Data9TypeCombo, Data9AttrbuteCombo, Data9AttributeTextbox, Data9SelectorTextbox);
            Data9AttrbuteCombo.SelectItem((int)currentItem.ScrapeValueType);
            ActivateAttributeCombo(Data9AttributeTextbox, Data9AttrbuteCombo);
            Data9AttributeTextbox.StringValue = currentItem.Attribute ?? string.Empty;
            Data9SelectorTextbox.StringValue = currentItem.Lookup ?? string.Empty;

            // Row 10 reads item 9, the last item shown. Any items after it are not displayed.
            currentItem = items[9];
            Data10TypeCombo.SelectItem((int)currentItem.ScrapeType);
            ActivateDataTypeCombo(Data10TypeCombo, Data10AttrbuteCombo, Data10AttributeTextbox, Data10SelectorTextbox);
            Data10AttrbuteCombo.SelectItem((int)currentItem.ScrapeValueType);
            ActivateAttributeCombo(Data10AttributeTextbox, Data10AttrbuteCombo);
            Data10AttributeTextbox.StringValue = currentItem.Attribute ?? string.Empty;
            Data10SelectorTextbox.StringValue = currentItem.Lookup ?? string.Empty;
        }

        /// <summary>
        /// Enables the text box only when the value combo's position equals the integer value of
        /// CustomScrapeValueType.Attribute, so AddAttributes must keep Attribute at that position.
        /// Moving off that choice blanks the box, so a stale attribute name is not picked up by
        /// Save.
        /// </summary>
        private void ActivateAttributeCombo(NSTextField attributeTextbox, NSComboBox attributeCombo)
        {
            attributeTextbox.Enabled = attributeCombo.SelectedIndex == (int)CustomScrapeValueType.Attribute;
            // When the box stays enabled its text is left alone, so reselecting Attribute keeps
            // the typed name.
            if (!attributeTextbox.Enabled)
            {
                attributeTextbox.StringValue = string.Empty;
            }
        }

        /// <summary>
        /// The check compares the type combo's position with the integer value of
        /// CustomScrapeType.None. Positions above it switch the row on, and that position or lower
        /// switches it off. No selection gives -1, which also switches the row off.
        /// </summary>
        private void ActivateDataTypeCombo(NSComboBox typeCombo, NSComboBox attributeCombo, NSTextField attributeTextField, NSTextField selectorTextField)
        {
            attributeCombo.Enabled = typeCombo.SelectedIndex > (int)CustomScrapeType.None;
            if (!attributeCombo.Enabled)
            {
                // The value combo is reduced to one selected blank entry so Save still reads
                // position 0 from it. Both text boxes are then blanked and locked.
                ClearAttributes(attributeCombo);
                attributeTextField.StringValue = string.Empty;
                selectorTextField.StringValue = string.Empty;
                attributeTextField.Enabled = false;
                selectorTextField.Enabled = false;
            }
            else
            {
                // The items are rebuilt on every type change, so switching between CSS, XPath and
                // Regex resets the value choice to Inner Text, and the attribute box with it.
                AddAttributes(attributeCombo);
                // Runs after AddAttributes so the attribute box follows the freshly selected first
                // entry.
                ActivateAttributeCombo(attributeTextField, attributeCombo);
                // The selector box is enabled for every active type. Only the attribute box
                // depends on the value type.
                selectorTextField.Enabled = true;
            }
        }

        /// <summary>
        /// Must run once, before Load. AddTypes appends without clearing and each block adds
        /// another Activated handler, so a second run would double both the type entries and the
        /// handlers.
        /// </summary>
        private void Init()
        {
            //Add Datatypes
            AddTypes(Data1TypeCombo);
            AddTypes(Data2TypeCombo);
            AddTypes(Data3TypeCombo);
            AddTypes(Data4TypeCombo);
            AddTypes(Data5TypeCombo);
            AddTypes(Data6TypeCombo);
            AddTypes(Data7TypeCombo);
            AddTypes(Data8TypeCombo);
            AddTypes(Data9TypeCombo);
            AddTypes(Data10TypeCombo);

            // Gives each value combo a selected blank entry until a type is chosen for its row.
            ClearAttributes(Data1AttrbuteCombo);
            ClearAttributes(Data2AttrbuteCombo);
            ClearAttributes(Data3AttrbuteCombo);
            ClearAttributes(Data4AttrbuteCombo);
            ClearAttributes(Data5AttrbuteCombo);
            ClearAttributes(Data6AttrbuteCombo);
            ClearAttributes(Data7AttrbuteCombo);
            ClearAttributes(Data8AttrbuteCombo);
            ClearAttributes(Data9AttrbuteCombo);
            ClearAttributes(Data10AttrbuteCombo);

            // Each handler captures its own row's four controls. A row wired to another row's
            // outlets would drive the wrong controls.
            Data1TypeCombo.Activated += (sender, e) =>
            {
                ActivateDataTypeCombo(Data1TypeCombo, Data1AttrbuteCombo, Data1AttributeTextbox, Data1SelectorTextbox);
            };

            Data2TypeCombo.Activated += (sender, e) =>
            {
                ActivateDataTypeCombo(Data2TypeCombo, Data2AttrbuteCombo, Data2AttributeTextbox, Data2SelectorTextbox);
            };

            Data3TypeCombo.Activated += (sender, e) =>
            {
                ActivateDataTypeCombo(Data3TypeCombo, Data3AttrbuteCombo, Data3AttributeTextbox, Data3SelectorTextbox);
            };

            Data4TypeCombo.Activated += (sender, e) =>
            {
                ActivateDataTypeCombo(Data4TypeCombo, Data4AttrbuteCombo, Data4AttributeTextbox, Data4SelectorTextbox);
            };

            Data5TypeCombo.Activated += (sender, e) =>
            {
                ActivateDataTypeCombo(Data5TypeCombo, Data5AttrbuteCombo, Data5AttributeTextbox, Data5SelectorTextbox);
            };

            Data6TypeCombo.Activated += (sender, e) =>
            {
                ActivateDataTypeCombo(Data6TypeCombo, Data6AttrbuteCombo, Data6AttributeTextbox, Data6SelectorTextbox);
            };

            Data7TypeCombo.Activated += (sender, e) =>
            {
                ActivateDataTypeCombo(Data7TypeCombo, Data7AttrbuteCombo, Data7AttributeTextbox, Data7SelectorTextbox);
            };

            Data8TypeCombo.Activated += (sender, e) =>
            {
                ActivateDataTypeCombo(Data8TypeCombo, Data8AttrbuteCombo, Data8AttributeTextbox, Data8SelectorTextbox);
            };

            Data9TypeCombo.Activated += (sender, e) =>
            {
                ActivateDataTypeCombo(Data9TypeCombo, Data9AttrbuteCombo, Data9AttributeTextbox, Data9SelectorTextbox);
            };

            Data10TypeCombo.Activated += (sender, e) =>
            {
                ActivateDataTypeCombo(Data10TypeCombo, Data10AttrbuteCombo, Data10AttributeTextbox, Data10SelectorTextbox);
            };

            // Value combo changes only affect the attribute box. Nothing reaches the stored
            // settings until Apply runs Save.
            Data1AttrbuteCombo.Activated += (sender, e) =>
            {
                ActivateAttributeCombo(Data1AttributeTextbox, Data1AttrbuteCombo);
            };

            Data2AttrbuteCombo.Activated += (sender, e) =>
            {
                ActivateAttributeCombo(Data2AttributeTextbox, Data2AttrbuteCombo);
            };

            Data3AttrbuteCombo.Activated += (sender, e) =>
            {
                ActivateAttributeCombo(Data3AttributeTextbox, Data3AttrbuteCombo);
            };

            Data4AttrbuteCombo.Activated += (sender, e) =>
            {
                ActivateAttributeCombo(Data4AttributeTextbox, Data4AttrbuteCombo);
            };

            Data5AttrbuteCombo.Activated += (sender, e) =>
            {
                ActivateAttributeCombo(Data5AttributeTextbox, Data5AttrbuteCombo);
            };

            Data6AttrbuteCombo.Activated += (sender, e) =>
            {
                ActivateAttributeCombo(Data6AttributeTextbox, Data6AttrbuteCombo);
            };

            Data7AttrbuteCombo.Activated += (sender, e) =>
            {
                ActivateAttributeCombo(Data7AttributeTextbox, Data7AttrbuteCombo);
            };

            Data8AttrbuteCombo.Activated += (sender, e) =>
            {
                ActivateAttributeCombo(Data8AttributeTextbox, Data8AttrbuteCombo);
            };

            Data9AttrbuteCombo.Activated += (sender, e) =>
            {
                ActivateAttributeCombo(Data9AttributeTextbox, Data9AttrbuteCombo);
            };

            Data10AttrbuteCombo.Activated += (sender, e) =>
            {
                ActivateAttributeCombo(Data10AttributeTextbox, Data10AttrbuteCombo);
            };
        }

        /// <summary>
        /// Entries are appended without RemoveAll, so this must run only once per combo. The
        /// position of each entry becomes the CustomScrapeType value in Save, and position 0 is
        /// preselected so a new row starts on Don't Use. Editable is off, so the user can only pick
        /// a listed entry rather than type free text.
        /// </summary>
        private void AddTypes(NSComboBox combo)
        {
            combo.Add(new NSString("Don't Use"));
            combo.Add(new NSString("CSS"));
            combo.Add(new NSString("XPath"));
            combo.Add(new NSString("Regex"));
            combo.SelectItem(0);
            combo.Editable = false;
        }

        /// <summary>
        /// Unlike AddTypes, this clears the list first because ActivateDataTypeCombo calls it on
        /// every type change. Without RemoveAll the list would grow by three entries each time.
        /// Positions 0 to 2 are cast to CustomScrapeValueType values in Save.
        /// </summary>
        private void AddAttributes(NSComboBox combo)
        {
            combo.RemoveAll();
            combo.Add(new NSString("Inner Text"));
            combo.Add(new NSString("Inner HTML"));
            combo.Add(new NSString("Attribute"));
            combo.SelectItem(0);
            combo.Editable = false;
        }

        /// <summary>
        /// A single blank entry with position 0 selected keeps SelectedIndex at 0 rather than -1
        /// for an inactive row.
        /// </summary>
        private void ClearAttributes(NSComboBox combo)
        {
            combo.RemoveAll();
            combo.Add(new NSString(string.Empty));
            combo.SelectItem(0);
            combo.Editable = false;
        }

        /// <summary>
        /// Close closes the window, and StopModal then ends the application's current modal loop so
        /// a caller that ran this window modally gets control back. Apply and Cancel both end here,
        /// but Clear does not.
        /// </summary>
        private void CloseWindow()
        {
            Close();
            NSApplication.SharedApplication.StopModal();
        }

        #region Designer generated code

        /// <summary>
        /// Outlets are set when the nib loads and are null before AwakeFromNib. Every handler
        /// attached there relies on them.
        /// </summary>
        [Outlet]
        private NSButton ApplyButton { get; set; }

        [Outlet]
        private NSButton CancelButton { get; set; }

        [Outlet]
        private NSButton ClearButton { get; set; }

        /// <summary>
        /// Each row N has four outlets: DataNTypeCombo, DataNAttrbuteCombo, DataNAttributeTextbox
        /// and DataNSelectorTextbox. Their names are the keys the nib connections use, so they must
        /// stay as spelled.
        /// </summary>
        [Outlet]
        private NSComboBox Data10AttrbuteCombo { get; set; }

        [Outlet]
        private NSTextField Data10AttributeTextbox { get; set; }

        [Outlet]
        private NSTextField Data10SelectorTextbox { get; set; }

        [Outlet]
        private NSComboBox Data10TypeCombo { get; set; }

        [Outlet]
        private NSComboBox Data1AttrbuteCombo { get; set; }

        [Outlet]
        private NSTextField Data1AttributeTextbox { get; set; }

        [Outlet]
        private NSTextField Data1SelectorTextbox { get; set; }

        /// <summary>
        /// Row 1 controls are read and written against items[0] in Save and Load.
        /// </summary>
        [Outlet]
        private NSComboBox Data1TypeCombo { get; set; }

        [Outlet]
        private NSComboBox Data2AttrbuteCombo { get; set; }

        [Outlet]
        private NSTextField Data2AttributeTextbox { get; set; }

        [Outlet]
        private NSTextField Data2SelectorTextbox { get; set; }

        [Outlet]
        private NSComboBox Data2TypeCombo { get; set; }

        [Outlet]
        private NSComboBox Data3AttrbuteCombo { get; set; }

        [Outlet]
        private NSTextField Data3AttributeTextbox { get; set; }

        [Outlet]
        private NSTextField Data3SelectorTextbox { get; set; }

        [Outlet]
        private NSComboBox Data3TypeCombo { get; set; }

        [Outlet]
        private NSComboBox Data4AttrbuteCombo { get; set; }

        [Outlet]
        private NSTextField Data4AttributeTextbox { get; set; }

        [Outlet]
        private NSTextField Data4SelectorTextbox { get; set; }

        [Outlet]
        private NSComboBox Data4TypeCombo { get; set; }

        [Outlet]
        private NSComboBox Data5AttrbuteCombo { get; set; }

        [Outlet]
        private NSTextField Data5AttributeTextbox { get; set; }

        [Outlet]
        private NSTextField Data5SelectorTextbox { get; set; }

        [Outlet]
        private NSComboBox Data5TypeCombo { get; set; }

        [Outlet]
        private NSComboBox Data6AttrbuteCombo { get; set; }

        [Outlet]
        private NSTextField Data6AttributeTextbox { get; set; }

        [Outlet]
        private NSTextField Data6SelectorTextbox { get; set; }

        [Outlet]
        private NSComboBox Data6TypeCombo { get; set; }

        [Outlet]
        private NSComboBox Data7AttrbuteCombo { get; set; }

        [Outlet]
        private NSTextField Data7AttributeTextbox { get; set; }

        [Outlet]
        private NSTextField Data7SelectorTextbox { get; set; }

        [Outlet]
        private NSComboBox Data7TypeCombo { get; set; }

        [Outlet]
        private NSComboBox Data8AttrbuteCombo { get; set; }

        [Outlet]
        private NSTextField Data8AttributeTextbox { get; set; }

        [Outlet]
        private NSTextField Data8SelectorTextbox { get; set; }

        [Outlet]
        private NSComboBox Data8TypeCombo { get; set; }

        [Outlet]
        private NSComboBox Data9AttrbuteCombo { get; set; }

        [Outlet]
        private NSTextField Data9AttributeTextbox { get; set; }

        [Outlet]
        private NSTextField Data9SelectorTextbox { get; set; }

        /// <summary>
        /// Row 9 controls are read and written against items[8].
        /// </summary>
        [Outlet]
        private NSComboBox Data9TypeCombo { get; set; }

        /// <summary>
        /// Disposes each outlet's managed wrapper and sets the property to null. The null checks
        /// make a second call harmless. The blocks are independent of one another, so their mixed
        /// row order does not matter, and nothing here touches _userSettings.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (Data3AttributeTextbox != null)
            {
                Data3AttributeTextbox.Dispose();
                Data3AttributeTextbox = null;
            }

            if (Data2AttributeTextbox != null)
            {
                Data2AttributeTextbox.Dispose();
                Data2AttributeTextbox = null;
            }

            if (Data2SelectorTextbox != null)
            {
                Data2SelectorTextbox.Dispose();
                Data2SelectorTextbox = null;
            }

            if (Data3SelectorTextbox != null)
            {
                Data3SelectorTextbox.Dispose();
                Data3SelectorTextbox = null;
            }

            if (Data4SelectorTextbox != null)
            {
                Data4SelectorTextbox.Dispose();
                Data4SelectorTextbox = null;
            }

            if (Data5SelectorTextbox != null)
            {
                Data5SelectorTextbox.Dispose();
                Data5SelectorTextbox = null;
            }

            if (Data6SelectorTextbox != null)
            {
                Data6SelectorTextbox.Dispose();
                Data6SelectorTextbox = null;
            }

            if (Data7SelectorTextbox != null)
            {
                Data7SelectorTextbox.Dispose();
                Data7SelectorTextbox = null;
            }

            if (Data8SelectorTextbox != null)
            {
                Data8SelectorTextbox.Dispose();
                Data8SelectorTextbox = null;
            }

            if (Data9SelectorTextbox != null)
            {
                Data9SelectorTextbox.Dispose();
                Data9SelectorTextbox = null;
            }

            if (Data10SelectorTextbox != null)
            {
                Data10SelectorTextbox.Dispose();
                Data10SelectorTextbox = null;
            }

            if (Data10AttrbuteCombo != null)
            {
                Data10AttrbuteCombo.Dispose();
                Data10AttrbuteCombo = null;
            }

            if(Data8AttrbuteCombo != null)
            {
                Data8AttrbuteCombo.Dispose();
                Data8AttrbuteCombo = null;
            }

            if(Data9AttrbuteCombo != null)
            {
                Data9AttrbuteCombo.Dispose();
                Data9AttrbuteCombo = null;
            }

            if(Data6AttrbuteCombo != null)
            {
                Data6AttrbuteCombo.Dispose();
                Data6AttrbuteCombo = null;
            }

            if(Data7AttrbuteCombo != null)
            {
                Data7AttrbuteCombo.Dispose();
                Data7AttrbuteCombo = null;
            }

            if (Data2AttrbuteCombo != null)
            {
                Data2AttrbuteCombo.Dispose();
                Data2AttrbuteCombo = null;
            }

            if(Data3AttrbuteCombo != null)
            {
                Data3AttrbuteCombo.Dispose();
                Data3AttrbuteCombo = null;
            }

            if(Data4AttrbuteCombo != null)
            {
                Data4AttrbuteCombo.Dispose();
                Data4AttrbuteCombo = null;
            }

            if(Data5AttrbuteCombo!= null)
            {
                Data5AttrbuteCombo.Dispose();
                Data5AttrbuteCombo = null;
            }

            if (Data4AttributeTextbox != null)
            {
                Data4AttributeTextbox.Dispose();
                Data4AttributeTextbox = null;
            }

            if (Data5AttributeTextbox != null)
            {
                Data5AttributeTextbox.Dispose();
                Data5AttributeTextbox = null;
            }

            if (Data6AttributeTextbox != null)
            {
                Data6AttributeTextbox.Dispose();
                Data6AttributeTextbox = null;
            }

            if (Data7AttributeTextbox != null)
            {
                Data7AttributeTextbox.Dispose();
                Data7AttributeTextbox = null;
            }

            if (Data8AttributeTextbox != null)
            {
                Data8AttributeTextbox.Dispose();
                Data8AttributeTextbox = null;
            }

            if (Data9AttributeTextbox != null)
            {
                Data9AttributeTextbox.Dispose();
                Data9AttributeTextbox = null;
            }

            if (Data10AttributeTextbox != null)
            {
                Data10AttributeTextbox.Dispose();
                Data10AttributeTextbox = null;
            }

            if (Data2TypeCombo != null)
            {
                Data2TypeCombo.Dispose();
                Data2TypeCombo = null;
            }

            if (Data3TypeCombo != null)
            {
                Data3TypeCombo.Dispose();
                Data3TypeCombo = null;
            }

            if (Data8TypeCombo != null)
            {
                Data8TypeCombo.Dispose();
                Data8TypeCombo = null;
            }

            if (Data9TypeCombo != null)
            {
                Data9TypeCombo.Dispose();
                Data9TypeCombo = null;
            }

            if (Data10TypeCombo != null)
            {
                Data10TypeCombo.Dispose();
                Data10TypeCombo = null;
            }

            if(Data4TypeCombo != null)
            {
                Data4TypeCombo.Dispose();
                Data4TypeCombo = null;
            }

            if(Data5TypeCombo != null)
            {
                Data5TypeCombo.Dispose();
                Data5TypeCombo = null;
            }

            if(Data6TypeCombo != null)
            {
                Data6TypeCombo.Dispose();
                Data6TypeCombo = null;
            }

            if(Data7TypeCombo != null)
            {
                Data7TypeCombo.Dispose();
                Data7TypeCombo = null;
            }

            // The button outlets are released like the row controls. Their Activated lambdas call
            // members of this controller, so the handlers refer back to it.
            if (ApplyButton != null)
            {
                ApplyButton.Dispose();
                ApplyButton = null;
            }

            if (CancelButton != null)
            {
                CancelButton.Dispose();
                CancelButton = null;
            }

            if (ClearButton != null)
            {
                ClearButton.Dispose();
                ClearButton = null;
            }

            // The Row 1 outlets are released last, after the buttons.
            if (Data1TypeCombo != null)
            {
                Data1TypeCombo.Dispose();
                Data1TypeCombo = null;
            }

            if (Data1AttrbuteCombo != null)
            {
                Data1AttrbuteCombo.Dispose();
                Data1AttrbuteCombo = null;
            }

            if (Data1AttributeTextbox != null)
            {
                Data1AttributeTextbox.Dispose();
                Data1AttributeTextbox = null;
            }

            if (Data1SelectorTextbox != null)
            {
                Data1SelectorTextbox.Dispose();
                Data1SelectorTextbox = null;
            }
        }
        #endregion
    }
}
