using System;
using System.Collections.Generic;
using System.IO;
using AppKit;
using Foundation;
using LumenWorks.Framework.IO.Csv;
using Microsoft.Win32;
using System.Threading.Tasks;
using AltaRio.Core;
using AltaRio.Core.IO;
using AltaRio.Core.Settings;
using ObjCRuntime;
using CoreGraphics;

namespace AltaRio
{
    public partial class DashboardWindowController : NSWindowController
    {
        private static string[] pboardTypes = new string[] { "NSStringPboardType" };

        /// <summary>
        /// This is the core import method for importing spreadsheets, making sense of them and converting them into URLs
        /// </summary>
        /// <param name="multipleFiles">True if more than one file can be imported at once</param>
        public async Task Import(bool multipleFiles)
        {
            // Stays null when no file is chosen, and false once files are chosen until the
            // background task finds URLs. It is read both by that task and by the finally block.
            bool? imported = null;
            NSOpenPanel openPanel = new NSOpenPanel();
            
            // Only single-file imports record the chosen path in _screamingFrogFile (see the check
            // inside the callback).
            openPanel.AllowsMultipleSelection = multipleFiles;
            openPanel.CanChooseFiles = true;
            openPanel.AllowedFileTypes = new [] { "csv", "txt", "tsv" };
            // The callback runs when the sheet ends, with the panel's return code. The code here
            // checks the selected URLs rather than that code.
            openPanel.BeginSheet(Window, new Action<nint>((returnCode) => {

                try
                {
                    // If the user cancels, or nothing is selected, no file is read and execution
                    // goes straight to the finally block.
                    if (openPanel.Urls != null && openPanel.Urls.Length > 0)
                    {
                        imported = false;

                        if (!multipleFiles)
                        {
                            _screamingFrogFile = openPanel.Url.Path;
                        }

                        // The NSUrl paths are copied into plain strings so the background task
                        // does not have to touch the panel, which is disposed in the finally
                        // block.
                        List<string> filePaths = new List<string>();

                        foreach (NSUrl url in openPanel.Urls)
                        {
                            filePaths.Add(url.Path);
                        }

                        // Progress indicator properties are set on the main thread because AppKit
                        // views belong to it.
                        InvokeOnMainThread(() =>
                        {
                            PasteProgressIndicator.MaxValue = 100;
                            PasteProgressIndicator.MinValue = 1;
                            PasteProgressIndicator.DoubleValue = 0;
                            PasteProgressIndicator.StartAnimation(this);
                            PasteProgressIndicator.UsesThreadedAnimation = true;
                        });

                        // Extraction runs off the main thread so the sheet and progress indicator
                        // stay responsive while files are parsed.
                        Task.Run(() =>
                        {
                            try
                            {
                                List<string> dataUrls = new List<string>();

                                // _data is only touched inside InvokeOnMainThread. This block and the
                                // later AddRange both run through it.
                                InvokeOnMainThread(() => 
                                {
                                    if (_data.Urls != null && _data.Urls.Count > 0)
                                    {
                                        foreach (string u in _data.Urls)
                                        {
                                            dataUrls.Add(u);
                                        }
                                    }
                                });

                                // Given the file paths and the contents of dataUrls, this returns the
                                // URLs found that dataUrls does not hold yet. A null or empty result
                                // leaves imported false.
                                List<String> extractedUrls = UrlFileExtracter.Extract(filePaths, dataUrls);

                                if (extractedUrls != null && extractedUrls.Count > 0)
                                {
                                    imported = true;
                                    InvokeOnMainThread(() => 
                                    {
                                        // The extracted URLs are appended to the existing list rather
                                        // than replacing it.
                                        _data.AddRange(extractedUrls);
                                    });

                                    ReloadData();
                                }
                            }
                            finally
                            {
                                InvokeOnMainThread(() => 
                                {
                                    PasteProgressIndicator.StopAnimation(this);
                                    // Ends the modal session begun by OpenSheet(PastePanel), whether
                                    // or not any URLs were found, and also when the extraction throws.
                                    NSApp.StopModal();
                                });
                            }
                        });
                        

                        // The open panel is closed before the paste sheet opens, because a window
                        // can show only one sheet at a time.
                        openPanel.Close();
                        OpenSheet(PastePanel);
                        
                    }
                }
                finally
                {
                    // The open panel is disposed whatever path the callback took, including when
                    // no files were selected.
                    openPanel.Dispose();

                    // The failure alert appears only when files were chosen and imported is still
                    // false when this block runs.
                    if (imported == false)
                    {
                        InvokeOnMainThread(() => 
                        {
                            using (NSAlert alert = new NSAlert
                            {
                                Icon = NSImage.ImageNamed(NSImageName.Caution),
                                AlertStyle = NSAlertStyle.Critical,
                                MessageText = "Import Failed",
                                InformativeText = "No URLs were imported. AltaRio couldn't find any columns containing URLs. Please try again, but before you do, add a header row and name the column URL - the one containing your URLs!",
                            })
                            {
                                alert.AddButton("OK");
                                alert.RunModal();
                            }
                        });
                    }
                }
            }));
        }
    }
}
