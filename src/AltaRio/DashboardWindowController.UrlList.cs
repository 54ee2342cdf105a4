/*
 * Manages the dashboard's URL list and its Google Search Console connection controls. The URL
 * table is filled from the clipboard and from CSV files, and every source funnels into ImportUrls,
 * which normalizes entries, removes duplicates and stores them in _data. ReloadData then refreshes
 * the table, the count label and the context menu. Paste and ImportFromStreamNew do their work on
 * a background task while OpenSheet runs a progress sheet modally on the main thread. The task
 * sends progress and UI changes back through InvokeOnMainThread and ends the sheet with
 * NSApp.StopModal. The context menu's entries depend on whether _data holds URLs and whether
 * _screamingFrogFile is set, so the menu is rebuilt after every reload.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Text.RegularExpressions;
using AppKit;
using Foundation;
using AltaRio.Core.Google;
using AltaRio.Core.User;
using CaldeLix.Mac;
using AltaRio;
using LumenWorks.Framework.IO.Csv;

namespace AltaRio
{
	public partial class DashboardWindowController : NSWindowController
	{
		/// <summary>
		/// Disables the connect button, then fetches the account's sites on the main thread and
		/// fills the site, date, device and country controls from _userSettings. The three action
		/// buttons are re-enabled in the finally block on every path, including the empty-list
		/// return and the exception path. Only an exception calls SearchAnalyticsDisconnect.
		/// </summary>
		private void LoadSearchConsoleSites()
		{
			SearchAnalyticsDisableOptions();
			// Settings are written before connecting, so they are stored even when the connection
			// then fails.
			SaveUserSettings();
			SearchAnalyticsConnectionButton.Enabled = false;
			// The task body hands all of its work to InvokeOnMainThread, so the Sites call and
			// every control change run on the main thread.
			Task.Factory.StartNew(() =>
			                      {
				                      InvokeOnMainThread(() =>
				                                         {
					                                         try
					                                         {
						                                         List<string> sites = _gwtClient.Sites();
						                                         // A null or empty list ends the load with a warning,
						                                         // and no site data source is installed.
						                                         if (sites == null || sites.Count == 0)
						                                         {
							                                         WarningAlert("Google Search Console Error", "It doesn't look like there are any sites in that account.");
							                                         return;
						                                         }

						                                         _sitesDataSource = new SaSitesDataSource(sites);
						                                         SearchAnalyticsSites.UsesDataSource = true;
						                                         SearchAnalyticsSites.Editable = false;
						                                         SearchAnalyticsSites.DataSource = _sitesDataSource;
						                                         // Item 0 is selected first, so a site is shown even
						                                         // when the saved URL is empty or matches no entry.
						                                         // The loop below overrides it only on an exact,
						                                         // case-sensitive match.
						                                         SearchAnalyticsSites.SelectItem(0);
						                                         SearchAnalyticsSites.Enabled = true;

						                                         if (!string.IsNullOrEmpty(_userSettings.GoogleSearchConsoleSiteUrl))
						                                         {
							                                         for (int i = 0; i < _sitesDataSource.Items.Count; i++)
							                                         {
								                                         if (_sitesDataSource.Items[i] == _userSettings.GoogleSearchConsoleSiteUrl)
								                                         {
									                                         SearchAnalyticsSites.SelectItem(i);
									                                         break;
								                                         }
							                                         }
						                                         }

						                                         SearchAnalyticsFromDate.Enabled = true;
						                                         SearchAnalyticsToDate.Enabled = true;

						                                         SearchAnalyticsDevices.Enabled = true;
						                                         string device = _userSettings.GoogleSearchDevice;
						                                         // Device names map to popup indexes as Desktop 1,
						                                         // Mobile 2 and Tablet 3. Null or any other value,
						                                         // including a differently cased name, selects item
						                                         // 0.
						                                         switch (device)
						                                         {
							                                         case "Desktop":
								                                         SearchAnalyticsDevices.SelectItem(1);
								                                         break;
							                                         case "Mobile":
								                                         SearchAnalyticsDevices.SelectItem(2);
								                                         break;
							                                         case "Tablet":
								                                         SearchAnalyticsDevices.SelectItem(3);
								                                         break;
							                                         default:
								                                         SearchAnalyticsDevices.SelectItem(0);
								                                         break;
						                                         }

						                                         SearchAnalyticsCountries.Enabled = true;
						                                         SearchAnalyticsCountries.SelectItem(_countriesDataSource.Index(_userSettings.GoogleSearchCountry));
					                                         }
					                                         catch (Exception ex)
					                                         {
						                                         // A failure in any step above, including the Sites
						                                         // call, resets the connection before the alert shows
						                                         // ex.Message.
						                                         SearchAnalyticsDisconnect();
						                                         WarningAlert("Google Search Console Error", "There was a problem connecting using the credentials you've entered.\n\n" + ex.Message);
						                                         return;
					                                         }
					                                         finally
					                                         {
						                                         SearchAnalyticsConnectionButton.Enabled = true;
						                                         SearchAnalyticsCloseButton.Enabled = true;
						                                         SearchAnalyticsApplyButton.Enabled = true;
					                                         }

					                                         // Reached only after a successful load, because the
					                                         // empty site list and the catch block return first.
					                                         SearchAnalyticsConnectionButton.Title = "Disconnect from Google Search Console";
				                                         });
			                      });
		}

		private void SaveUserSettings()
		{
			UserSettings.Save(_userSettings);
		}

		/// <summary>
		/// Shows window as a sheet on the dashboard and runs it modally. RunModalForWindow blocks
		/// until NSApp.StopModal is called, by CloseSheet or by an import task, and only then is
		/// the sheet ended and hidden. Because this runs through InvokeOnMainThread, a caller on a
		/// background thread waits for that whole span.
		/// </summary>
		private void OpenSheet(NSWindow window)
		{
			InvokeOnMainThread(() =>
			                   {
				                   NSApp.BeginSheet(window, Window);
				                   NSApp.RunModalForWindow(window);
				                   NSApp.EndSheet(window);
				                   window.OrderOut(this);
			                   });
		}

		private void CloseSheet()
		{
			// Ends the modal loop started in OpenSheet, which then ends and hides the sheet.
			NSApp.StopModal();
		}

		/// <summary>
		/// Asks for confirmation before the window closes. Returning false keeps the window open.
		/// </summary>
		[Export("windowShouldClose:")]
		internal bool WindowShouldClose(NSObject sender)
		{
			using (var closeSessionAlert = new NSAlert())
			{
				closeSessionAlert.Icon = NSImage.ImageNamed(NSImageName.Caution);
				closeSessionAlert.MessageText = "Closing AltaRio Session";
				closeSessionAlert.InformativeText = "Are you sure you want to close this profiling session?";
				closeSessionAlert.AddButton("No");
				closeSessionAlert.AddButton("Yes");
				var response = closeSessionAlert.RunSheetModal(Window, NSApplication.SharedApplication);

				// 1000 is AppKit's return code for the first added button, which is No, so the
				// close is cancelled without disconnecting.
				if ((int)response == 1000)
				{
					return false;
				}

				// On Yes, the analytics connection is dropped and the application delegate is
				// closed before the window is allowed to close.
				GaDisconnect();
				AppDelegate.Close();
				return true;
			}
		}

		/// <summary>
		/// Can be called from any thread, because the alert is posted to the main thread. RunModal
		/// blocks that thread until OK is pressed.
		/// </summary>
		private void WarningAlert(string message, string information)
		{
			InvokeOnMainThread(() =>
			                   {
				                   using (var alert = new NSAlert())
				                   {
					                   alert.Icon = NSImage.ImageNamed(NSImageName.Caution);
					                   alert.MessageText = message;
					                   alert.InformativeText = information;
					                   alert.AddButton("OK");
					                   alert.AlertStyle = NSAlertStyle.Warning;
					                   alert.RunModal();
				                   }
			                   });
		}

		private void InitTableView()
		{
			// The menu is installed while _data is still null, so it starts with the entries for
			// an empty list.
			AddTableViewContextMenu();

			var del = new UrlTableViewDataSourceDelegate();
			// Whenever the delegate reports a change, the selection is cleared (-1 deselects
			// everything) and the table scrolls back to the first row.
			del.Changed += (sender, e) =>
			               {
				               UrlTableView.SelectColumn(-1, false);
				               UrlTableView.SelectRow(-1, false);
				               UrlTableView.ScrollRowToVisible(0);
			               };
			UrlTableView.Delegate = del;

			_data = new UrlTableViewDataSource();
			UrlTableView.DataSource = _data;
		}

		/// <summary>
		/// Empties the menu instead of replacing it, so that the guard in AddTableViewContextMenu
		/// sees zero items and builds a new one.
		/// </summary>
		private void RemoveTableViewContextMenu()
		{
			if (UrlTableView.Menu == null)
			{
				return;
			}

			UrlTableView.Menu.RemoveAllItems();
		}

		private void ResyncTableViewContextMenu()
		{
			// Removal must come first, because AddTableViewContextMenu returns early while the
			// menu still has items.
			RemoveTableViewContextMenu();
			AddTableViewContextMenu();
		}

		/// <summary>
		/// Builds the menu for the current list state. With URLs and no _screamingFrogFile it
		/// offers paste, import and sitemap entries plus Delete all. With URLs and a
		/// _screamingFrogFile set it offers only Delete all. With an empty list it offers only the
		/// initial import entries.
		/// </summary>
		private void AddTableViewContextMenu()
		{
			// An existing, non-empty menu is left untouched, so a rebuild has to go through
			// ResyncTableViewContextMenu.
			if (UrlTableView.Menu != null && UrlTableView.Menu.ItemArray().Length > 0)
			{
				return;
			}

			var hasItems = _data != null && _data.Urls != null && _data.Urls.Count > 0;

			// A new NSMenu replaces any existing menu before items are added to it.
			var contextMenu = new NSMenu("Edit");
			UrlTableView.Menu = contextMenu;

			if (hasItems)
			{
				if (string.IsNullOrEmpty(_screamingFrogFile))
				{
					var pasteTo = new NSMenuItem("Paste and replace to list", PasteAndReplace);
					contextMenu.AddItem(pasteTo);

					var pasteAndAppend = new NSMenuItem("Paste and append to list", PasteAndAppend);
					contextMenu.AddItem(pasteAndAppend);

					var importFrom = new NSMenuItem("Import from file and replace to list", ImportAndReplace);
					contextMenu.AddItem(importFrom);

					var importAndAppend = new NSMenuItem("Import from file and append to list", ImportAndAppend);
					contextMenu.AddItem(importAndAppend);

					var importSitemap = new NSMenuItem("Import from XML Sitemap and append to list", OpenImportFromXmlSitemap);
					contextMenu.AddItem(importSitemap);

					contextMenu.AddItem(NSMenuItem.SeparatorItem);
				}

				var deleteAll = new NSMenuItem("Delete all", DeleteAll);
				contextMenu.AddItem(deleteAll);
			}
			else
			{
				var pasteTo = new NSMenuItem("Paste from clipboard", PasteAndReplace);
				contextMenu.AddItem(pasteTo);

				var importFrom = new NSMenuItem("Import from file", ImportAndReplace);
				contextMenu.AddItem(importFrom);

				var importSitemap = new NSMenuItem("Import from XML Sitemap", OpenImportFromXmlSitemap);
				contextMenu.AddItem(importSitemap);

				var importScreaminFrogFile = new NSMenuItem("Import from Screaming Frog SEO Spider", ImportScreaminFrogFile);
				contextMenu.AddItem(importScreaminFrogFile);

				var importCsvMergeData = new NSMenuItem("Import from CSV and Merge data", ImportScreaminFrogFile);
				contextMenu.AddItem(importCsvMergeData);
			}
		}

		private void ImportScreaminFrogFile(object sender, EventArgs e)
		{
			Import(false);
		}

		private void OpenImportFromXmlSitemap(object sender, EventArgs e)
		{
			ImportXmlSitemapTextField.StringValue = string.Empty;
			OpenSheet(ImportXmlSitemap);
		}

		private void ImportAndAppend(object sender, EventArgs e)
		{
			Import(true);
		}

		private void ImportAndReplace(object sender, EventArgs e)
		{
			// The list is emptied first. ImportAndAppend makes the same Import call without
			// clearing.
			_data.Clear();
			Import(true);
		}

		private void DeletedSelected(object sender, EventArgs e)
		{
			var items = UrlTableView.SelectedRows;
			if (items == null || items.Count == 0)
			{
				return;
			}

			// Rows are removed from the highest index down, so each removal leaves the indexes
			// still to be removed unchanged. For example, with rows 2 and 5 selected, removing 5
			// first keeps row 2 in place, while removing 2 first would shift the old row 5 to
			// index 4.
			foreach (var item in items.OrderByDescending(index => index))
			{
				try
				{
					_data.Urls.RemoveAt((int)item);
				}
				catch
				{
				}
			}

			// The table, count label and menu are refreshed once, after all removals.
			ReloadData();
		}

		private void DeleteAll(object sender, EventArgs e)
		{
			_data.Clear();
			ReloadData();
			_screamingFrogFile = null;
		}

		private void PasteAndReplace(object sender, EventArgs e)
		{
			// Clearing first leaves ImportUrls nothing to merge, so the pasted list replaces the
			// old one.
			_data.Clear();

			Paste();
		}

		private void PasteAndAppend(object sender, EventArgs e)
		{
			Paste();
		}

		/// <summary>
		/// Opens PastePanel modally while a background task reads the clipboard text on the main
		/// thread, splits it into lines and passes them to ImportUrls with pasting set to true, so
		/// progress goes to PasteProgressIndicator. The task then reloads the table and stops the
		/// modal loop to close the sheet.
		/// </summary>
		private void Paste()
		{
			Task.Factory.StartNew(() =>
			                      {
				                      InvokeOnMainThread(() =>
				                                         {
					                                         PasteProgressIndicator.MaxValue = 100;
					                                         PasteProgressIndicator.MinValue = 1;
					                                         PasteProgressIndicator.DoubleValue = 0;

					                                         var contents = NSPasteboard.GeneralPasteboard.GetStringForType("NSStringPboardType");
					                                         if (string.IsNullOrEmpty(contents))
					                                         {
						                                         return;
					                                         }

					                                         var allUrls = new List<string>();

					                                         // Splitting on '\r' and then on '\n' handles CR, LF
					                                         // and CRLF endings alike. For example, "a\r\nb"
					                                         // first splits into "a" and "\nb", then into "a" and
					                                         // "b". Empty pieces are dropped, so blank lines add
					                                         // nothing.
					                                         foreach (var block in contents.Split(new[] { '\r' }, StringSplitOptions.RemoveEmptyEntries).ToList())
					                                         {
						                                         var items = block.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
						                                         allUrls.AddRange(items);
					                                         }

					                                         // Text made only of line breaks leaves no entries.
					                                         // The modal loop is stopped here, and the task still
					                                         // runs ReloadData and its own StopModal afterwards.
					                                         if (allUrls.Count == 0)
					                                         {
						                                         NSApp.StopModal();
						                                         return;
					                                         }

					                                         ImportUrls(allUrls, true);
				                                         });

				                      // Called from the task thread; ReloadData moves its work to
				                      // the main thread itself.
				                      ReloadData();

				                      InvokeOnMainThread(() =>
				                                         {
					                                         NSApp.StopModal();
				                                         });
			                      });

			OpenSheet(PastePanel);
		}

		private void ImportFile(bool multipleFiles = true)
		{
			try
			{
				// The sheet limits selection to .csv files and allows multiple selection only when
				// multipleFiles is true.
				var openPanel = new NSOpenPanel();
				openPanel.AllowsOtherFileTypes = false;
				openPanel.AllowedFileTypes = new[] { "csv" };
				openPanel.Prompt = "Select CSV File";
				openPanel.AllowsMultipleSelection = multipleFiles;
				openPanel.ReleasedWhenClosed = true;
				openPanel.BeginSheet(Window, delegate(nint buttonPressed)
				                             {
				                             });
			}
			catch (Exception ex)
			{
				ex.ToString();
			}
		}

		/// <summary>
		/// Reads a CSV file on a background task while ImportPanel is shown modally. The separator
		/// is detected from the first three rows. The file is then reopened, because detection
		/// consumed the first reader. The column whose header matches one of the known names
		/// supplies the URLs. The finally block reloads the table and closes the sheet on every
		/// path past the null check.
		/// </summary>
		private void ImportFromStreamNew(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}

			Task.Factory.StartNew(() =>
			                      {
				                      System.Threading.Thread.Sleep(1000);

				                      try
				                      {
					                      var allUrls = new List<string>();
					                      // With a total of 100, the completed value is the
					                      // percent shown, so these three calls set the bar to 1,
					                      // 2 and 3.
					                      InvokeOnMainThread(() => UpdateImportPanel(100, 1));

					                      var separators = new List<char>() { ',', '\t', ';' };
					                      char separator = ',';

					                      using (var streamReader = new StreamReader(filePath))
					                      {
						                      separator = Detect(streamReader, 3, separators);
					                      }
					                      using (var streamReader = new StreamReader(filePath))
					                      {
						                      // Quote and escape are both the double quote, so a
						                      // doubled quote inside a quoted field stands for one
						                      // quote. Lines starting with '^' are treated as
						                      // comments, and only unquoted values are trimmed.
						                      using (var csvReader = new CsvReader(streamReader, false, separator, '\"', '\"', '^', ValueTrimmingOptions.UnquotedOnly))
						                      {
							                      InvokeOnMainThread(() => UpdateImportPanel(100, 2));
							                      csvReader.SkipEmptyLines = true;
							                      csvReader.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
							                      // A record that fails to parse is skipped instead of
							                      // ending the import.
							                      csvReader.DefaultParseErrorAction = ParseErrorAction.AdvanceToNextLine;

							                      InvokeOnMainThread(() => UpdateImportPanel(100, 3));

							                      var urlField = string.Empty;
							                      var lines = 0;

							                      while (csvReader.ReadNextRecord())
							                      {
								                      // Only the first record is searched for a header,
								                      // compared case-insensitively. The first matching
								                      // column wins, and that record is then skipped as a
								                      // header.
								                      if (lines == 0)
								                      {
									                      for (int i = 0; i < csvReader.FieldCount; i++)
									                      {
										                      var header = csvReader[i];

										                      switch (header.ToLower())
										                      {
											                      case "url":
											                      case "links":
											                      case "urlfrom":
											                      case "address":
											                      case "source url":
											                      case "referring page url":
												                      urlField = header;
												                      break;
										                      }

										                      if (!string.IsNullOrEmpty(urlField))
										                      {
											                      break;
										                      }
									                      }

									                      lines++;

									                      if (!string.IsNullOrEmpty(urlField))
									                      {
										                      continue;
									                      }
								                      }

								                      // A first record with no known header ends reading,
								                      // so such a file imports no URLs. For example, a
								                      // file whose first line is Page,Title adds nothing.
								                      if (string.IsNullOrEmpty(urlField))
								                      {
									                      break;
								                      }

								                      try
								                      {
									                      // A lookup that throws skips only the current
									                      // record.
									                      var link = csvReader[urlField];
									                      if (!string.IsNullOrEmpty(link))
									                      {
										                      allUrls.Add(link);
									                      }
								                      }
								                      catch
								                      {
								                      }
							                      }

							                      if (allUrls.Count > 0)
							                      {
								                      // The table's data source is only changed on the main thread.
								                      InvokeOnMainThread(() => ImportUrls(allUrls, false));
							                      }
						                      }
					                      }
				                      }
				                      catch (Exception ex)
				                      {
					                      // Errors from opening or reading the file are shown as a
					                      // warning, which WarningAlert moves to the main thread.
					                      WarningAlert("Import Failed", ex.Message);
				                      }
				                      finally
				                      {
					                      // Runs on the task thread after success or failure.
					                      // ReloadData moves its work to the main thread itself,
					                      // and StopModal ends the ImportPanel loop.
					                      ReloadData();
					                      InvokeOnMainThread(() => { NSApp.StopModal(); });
				                      }
			                      });


			OpenSheet(ImportPanel);
		}

		/// <summary>
		/// Gathers URL cells from each CSV file in turn and returns them as read, without
		/// normalizing them. The first row of each file is checked for a known header name. If none
		/// matches, the first row with a cell starting with http fixes the column for that row and
		/// all later rows. A file whose first row sets neither contributes nothing.
		/// </summary>
		private List<string> ExtractFromFiles(List<string> filePaths)
		{
			var allUrls = new List<string>();
			var parser = new CsvParser();

			foreach (var filePath in filePaths)
			{
				string[][] rows;

				using (StreamReader streamReader = new StreamReader(filePath))
				{
					rows = parser.Parse(streamReader);
				}

				// The column is chosen afresh for each file.
				var index = -1;

				for (int i = 0; i < rows.Length; i++)
				{
					try
					{
						var link = string.Empty;
						var currentRow = rows[i];
						if (index > -1 && currentRow.Length < index - 1)
						{
							continue;
						}

						if (i == 0)
						{
							for (int column = 0; column < currentRow.Length; column++)
							{
								switch (currentRow[column].ToLower())
								{
									case "url":
									case "links":
									case "urlfrom":
									case "address":
									case "source url":
									case "referring page url":
										index = column;
										break;
								}

								if (index > -1)
								{
									break;
								}
							}
						}

						if (index == -1)
						{
							for (int column = 0; column < currentRow.Length; column++)
							{
								link = currentRow[column];
								if (link.StartsWith("http", StringComparison.OrdinalIgnoreCase))
								{
									index = column;
									break;
								}
							}
						}

						if (index == -1)
						{
							break;
						}

						link = currentRow[index];
						if (!string.IsNullOrEmpty(link))
						{
							allUrls.Add(link);
						}
					}
					catch
					{
					}
				}
			}

			return allUrls;
		}

		/// <summary>
		/// Runs synchronously and does not close the import sheet or refresh the table itself.
		/// URLs are added escaped with Uri.EscapeUriString; escapes they already hold are kept.
		/// </summary>
		private void ImportFromStreamOld(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}

			try
			{
				var allUrls = new List<string>();
				InvokeOnMainThread(() => UpdateImportPanel(100, 1));

				var separators = new List<char>() {',', '\t', ';'};
				char separator = ',';

				using (var streamReader = new StreamReader(filePath))
				{
					// The separator is chosen from the first row alone.
					separator = Detect(streamReader, 1, separators);
				}

				using (var streamReader = new StreamReader(filePath))
				{
					// This reader uses the library's default quote, escape and comment characters.
					using (var csvReader = new CsvReader(streamReader, false, separator))
					{
						InvokeOnMainThread(() => UpdateImportPanel(100, 2));
						csvReader.SkipEmptyLines = true;
						csvReader.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
						csvReader.DefaultParseErrorAction = ParseErrorAction.AdvanceToNextLine;

						var urlField = string.Empty;

						InvokeOnMainThread(() => UpdateImportPanel(100, 3));

						int index = -1;
						var lines = 0;

						while (csvReader.ReadNextRecord())
						{
							try
							{
								// The header search runs on the first record only and fixes index
								// by column position. If no header matches, the first record must
								// hold a cell starting with http, or reading stops.
								if (lines == 0)
								{
									for (int i = 0; i < csvReader.FieldCount; i++)
									{
										var header = csvReader[i];

										switch (header.ToLower())
										{
											case "url":
											case "links":
											case "urlfrom":
											case "address":
											case "source url":
											case "referring page url":
												index = i;
												break;
										}

										if (index > -1)
										{
											break;
										}
									}
								}

								lines++;

								var link = string.Empty;

								if (!string.IsNullOrEmpty(urlField))
								{
									link = csvReader[urlField];
								}
								else
								{
									if (index == -1)
									{
										for (int i = 0; i < csvReader.FieldCount; i++)
										{
											link = csvReader[i];
											if (link.StartsWith("http", StringComparison.OrdinalIgnoreCase))
											{
												index = i;
												break;
											}
										}
										if (index == -1)
										{
											break;
										}
									}
									else
									{
										link = csvReader[index];
									}
								}

								if (!string.IsNullOrEmpty(link))
								{
									// For example, "a b" becomes a%20b. The value a%20b escapes to
									// a%2520b, and the pattern turns it back into a%20b.
									allUrls.Add(Regex.Replace(Uri.EscapeUriString(link), "%25([0-9A-Fa-f]{2})", "%$1"));
								}
							}
							catch
							{
							}
						}

						if (allUrls.Count > 0)
						{
							// Passing false sends the progress from ImportUrls to the import
							// panel.
							ImportUrls(allUrls, false);
						}
					}
				}
			}
			catch
			{
			}
			finally
			{
			}
		}

		/// <summary>
		/// Applies the same column rules as ExtractFromFiles to a single file, then passes the
		/// cells straight to ImportUrls. It does not reload the table or close a sheet.
		/// </summary>
		private void ImportFromStreamOld2(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}

			try
			{
				var allUrls = new List<string>();
				string[][] rows;

				using (StreamReader streamReader = new StreamReader(filePath))
				{
					var parser = new CsvParser();
					rows = parser.Parse(streamReader);
				}

				var headerIndex = -1;

				for (int i = 0; i < rows.Length; i++)
				{
					var link = string.Empty;
					var currentRow = rows[i];
					if (headerIndex > -1 && currentRow.Length < headerIndex - 1)
					{
						continue;
					}

					if (i == 0)
					{
						for (int column = 0; column < currentRow.Length; column++)
						{
							switch (currentRow[column].ToLower())
							{
								case "url":
								case "links":
								case "urlfrom":
								case "address":
								case "source url":
								case "referring page url":
									headerIndex = column;
									break;
							}

							if (headerIndex > -1)
							{
								break;
							}
						}
					}

					if (headerIndex == -1)
					{
						for (int column = 0; column < currentRow.Length; column++)
						{
							link = currentRow[column];
							if (link.StartsWith("http", StringComparison.OrdinalIgnoreCase))
							{
								headerIndex = column;
								break;
							}
						}
					}

					if (headerIndex == -1)
					{
						break;
					}

					link = currentRow[headerIndex];
					if (!string.IsNullOrEmpty(link))
					{
						allUrls.Add(link);
					}
				}

				if (allUrls.Count > 0)
				{
					ImportUrls(allUrls, false);
				}
			}
			catch
			{
			}
			finally
			{
			}
		}

		/// <summary>
		/// Imports one CSV file synchronously. The first row is always taken as the header. The URL
		/// column is the first known header name, or column 0 when none matches. Every later row
		/// contributes its cell, escaped as in ImportFromStreamOld. This reader reloads the table
		/// itself but does not stop a modal sheet.
		/// </summary>
		private void ImportFromStream(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				return;
			}

			var allUrls = new List<string>();
			InvokeOnMainThread(() => UpdateImportPanel(100, 1));

			using (var stream = new StreamReader(filePath))
			{
				var parser = new CsvParser();
				string[][] rows = parser.Parse(stream);

				// An empty file returns before ImportUrls or ReloadData runs.
				if (rows.Length == 0)
				{
					return;
				}

				var index = -1;
				string[] headers = rows[0];

				for (int column = 0; column < headers.Length; column++)
				{
					switch (headers[column].ToLower())
					{
						case "url":
						case "links":
						case "urlfrom":
						case "address":
						case "source url":
						case "referring page url":
							index = column;
							break;
					}

					if (index > -1)
					{
						break;
					}
				}

				if (index == -1)
				{
					// Falling back to column 0 means a headerless file still imports, minus its
					// first row. For example, rows example.com/a and example.com/b pass only
					// example.com/b on.
					index = 0;
				}

				for (int row = 1; row < rows.Length; row++)
				{
					try
					{
						// A row with fewer than index + 1 cells throws here and is skipped by the
						// catch.
						var link = rows[row][index];
						if (!string.IsNullOrEmpty(link))
						{
							// EscapeUriString escapes every '%', so the escapes the file already
							// holds are turned back into themselves.
							allUrls.Add(Regex.Replace(Uri.EscapeUriString(link), "%25([0-9A-Fa-f]{2})", "%$1"));
						}
					}
					catch
					{
					}
				}

				// ImportUrls ignores an empty list, and ReloadData refreshes the count label and
				// menu either way.
				ImportUrls(allUrls, false);
				ReloadData();
				InvokeOnMainThread(() =>
				                   {
				                   });
			}
		}

		/// <summary>
		/// Guesses the delimiter by counting each candidate outside quoted values over the first
		/// rowCount lines, or up to the end of input. The most frequent candidate wins. A tie goes
		/// to the candidate listed earlier in separators, and '\0' is returned when none occurs.
		/// For example, a;b;c,d on one line counts ';' twice and ',' once, so ';' is returned.
		/// </summary>
		public static char Detect(TextReader reader, int rowCount, IList<char> separators)
		{
			IList<int> separatorsCount = new int[separators.Count];

			int character;
			int row = 0;
			bool quoted = false;
			bool firstChar = true;

			while (row < rowCount)
			{
				character = reader.Read();

				// A line break inside a quoted value does not end a row.
				if (character == '\n')
				{
					if (quoted)
					{
						continue;
					}
					row++;
					firstChar = true;
					continue;
				}

				if (character == -1)
				{
					// End of input ends the sampling even if fewer than rowCount lines were read.
					row = rowCount;
					continue;
				}

				if (character == '"')
				{
					if (quoted)
					{
						if (reader.Peek() != '"') // Value is quoted and current character is " and next character is not ".
							quoted = false;
						else
							reader.Read(); // Value is quoted and current and next characters are "" - read (skip) peeked qoute.
					}
					else
					{
						if (firstChar) // Set value as quoted only if this quote is the first char in the value.
							quoted = true;
					}
				}
				else
				{
					if (!quoted)
					{
						int index = separators.IndexOf((char)character);
						if (index != -1)
						{
							separatorsCount[index]++;
							firstChar = true;
							continue;
						}
					}
				}

				// Any character other than a separator or line break ends the start of a value, so
				// a later quote in that value does not open quoting.
				if (firstChar)
				{
					firstChar = false;
				}
			}

			int maxCount = separatorsCount.Max();

			if (maxCount == 0)
			{
				return '\0';
			}

			return separators[separatorsCount.IndexOf(maxCount)];
		}

		/// <summary>
		/// Merges new entries into the existing list. The current URLs are copied aside and the
		/// list is cleared. Each new entry is then trimmed, filtered and repaired into an absolute
		/// http or https form. The combined list is deduplicated before it is stored. The pasting
		/// argument picks which panel receives progress, and null posts none. The table is not
		/// reloaded here.
		/// </summary>
		private void ImportUrls(IList<string> urls, bool? pasting = null)
		{
			if (urls == null || urls.Count == 0)
			{
				return;
			}

			var allUrls = new List<string>();

			if (_data.Urls != null && _data.Urls.Count > 0)
			{
				foreach (var url in _data.Urls)
				{
					allUrls.Add(url);
				}
			}

			// After this clear, the existing URLs come back only through allUrls, which is why
			// they were copied first.
			_data.Clear();

			var total = urls.Count;

			int rows = 0;

			foreach (var url in urls)
			{
				try
				{
					var trimUrl = url.Trim();
					// rows counts every entry reached, including entries skipped below, so
					// progress tracks the position in the input.
					rows++;

					if (string.IsNullOrEmpty(trimUrl))
					{
						continue;
					}

					// Entries with no dot, and ftp: or file: entries, are dropped. These prefix
					// tests and the repairs below use the trimmed value.
					if (trimUrl.IndexOf('.') == -1 || trimUrl.StartsWith("ftp:", StringComparison.CurrentCultureIgnoreCase) || trimUrl.StartsWith("file:", StringComparison.CurrentCultureIgnoreCase))
					{
						continue;
					}

					if (trimUrl.StartsWith("//", StringComparison.CurrentCultureIgnoreCase))
					{
						trimUrl = "https:" + trimUrl;
						if (!Uri.TryCreate(trimUrl, UriKind.Absolute, out _))
						{
							continue;
						}
					}
					else if (!trimUrl.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
					{
						trimUrl = "https://" + trimUrl;
						if (!Uri.TryCreate(trimUrl, UriKind.Absolute, out _))
						{
							continue;
						}
					}
					else if (trimUrl.IndexOf("://", StringComparison.CurrentCultureIgnoreCase) == -1)
					{
						if (trimUrl.StartsWith("http:/", StringComparison.CurrentCultureIgnoreCase))
						{
							trimUrl = trimUrl.Replace("http:/", "http://");
						}
						else if (trimUrl.StartsWith("https:/", StringComparison.CurrentCultureIgnoreCase))
						{
							trimUrl = trimUrl.Replace("https:/", "https://");
						}
						else if (trimUrl.StartsWith("http:", StringComparison.CurrentCultureIgnoreCase))
						{
							trimUrl = trimUrl.Replace("http:", "http://");
						}
						else if (trimUrl.StartsWith("https:", StringComparison.CurrentCultureIgnoreCase))
						{
							trimUrl = trimUrl.Replace("https:", "https://");
						}
						else if (trimUrl.StartsWith("http//", StringComparison.CurrentCultureIgnoreCase))
						{
							trimUrl = trimUrl.Replace("http//", "http://");
						}
						else if (trimUrl.StartsWith("https//", StringComparison.CurrentCultureIgnoreCase))
						{
							trimUrl = trimUrl.Replace("https//", "https://");
						}
						else if (trimUrl.StartsWith("http/", StringComparison.CurrentCultureIgnoreCase))
						{
							trimUrl = trimUrl.Replace("http/", "http://");
						}
						else if (trimUrl.StartsWith("https/", StringComparison.CurrentCultureIgnoreCase))
						{
							trimUrl = trimUrl.Replace("https/", "https://");
						}
					}

					allUrls.Add(trimUrl);

					// Progress is posted every 500 rows; completedRows copies the count for the
					// closure.
					// For example, 2,000 URLs report at 500, 1,000, 1,500 and 2,000, which is 25%
					// per step.
					if (pasting.HasValue && rows % 500 == 0)
					{
						var completedRows = rows;
						InvokeOnMainThread(() =>
						                   {
							                   if (!pasting.Value)
							                   {
								                   UpdateImportPanel(total, completedRows);
							                   }
							                   else
							                   {
								                   UpdatePastePanel(total, completedRows);
							                   }
						                   });
					}
				}
				catch (Exception)
				{
				}
			}

			var listWithoutDuplicates = allUrls.Distinct().ToList();

			_data.AddRange(listWithoutDuplicates);
		}

		/// <summary>
		/// Sets the bar to completed as a percent of total. A total of zero shows 1.
		/// </summary>
		private void UpdatePastePanel(int total, int completed)
		{
			var percent = Decimal.One;
			if (total > 0)
			{
				// Decimal arithmetic keeps the fraction. For example, 750 of 2,000 gives 100 /
				// 2000 * 750 = 37.5.
				percent = ((Decimal)100 / (Decimal)total) * (Decimal)completed;
			}
			PasteProgressIndicator.DoubleValue = (double)percent;
		}

		/// <summary>
		/// Uses the same formula for ImportProgressIndicator, so callers passing a total of 100 set
		/// the percent directly.
		/// </summary>
		private void UpdateImportPanel(int total, int completed)
		{
			var percent = Decimal.One;
			if (total > 0)
			{
				percent = ((Decimal)100 / (Decimal)total) * (Decimal)completed;
			}
			ImportProgressIndicator.DoubleValue = (double)percent;
		}

		/// <summary>
		/// Refreshes the table, the count label and the context menu on the main thread. It calls
		/// straight through when already there and hands the work to the main thread otherwise. An
		/// empty list blanks the label and clears _screamingFrogFile before the menu is rebuilt, so
		/// the menu returns to the empty-list entries.
		/// </summary>
		private void ReloadData()
		{
			if (NSThread.Current.IsMainThread)
			{
				_data.ReloadData(UrlTableView);

				if (_data.Urls.Count > 0)
				{
					// The format #,##0 groups thousands in the current culture, so 12345 shows as
					// 12,345 URLs where commas group digits.
					URLCountLabel.StringValue = _data.Urls.Count.ToString("#,##0") + " URLs";
				}
				else
				{
					URLCountLabel.StringValue = "";
					_screamingFrogFile = null;
				}

				ResyncTableViewContextMenu();
			}
			else
			{
				InvokeOnMainThread(() =>
				                   {
					                   _data.ReloadData(UrlTableView);

					                   if (_data.Urls.Count > 0)
					                   {
						                   URLCountLabel.StringValue = _data.Urls.Count.ToString("#,##0") + " URLs";
					                   }
					                   else
					                   {
						                   URLCountLabel.StringValue = "";
						                   _screamingFrogFile = null;
					                   }

					                   ResyncTableViewContextMenu();
				                   });
			}
		}
	}
}
