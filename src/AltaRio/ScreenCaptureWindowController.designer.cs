// WARNING
//
// This file has been generated automatically by Visual Studio from the outlets and
// actions declared in your storyboard file.
// Manual changes to this file will not be maintained.
//
using AppKit;
using Foundation;
using System.CodeDom.Compiler;

namespace AltaRio
{
    partial class ScreenCaptureWindowController
    {
        [Outlet]
        AppKit.NSButton ApplyButton { get; set; }

        [Outlet]
        AppKit.NSButton CaptureEntirePageCheckbox { get; set; }

        [Outlet]
        AppKit.NSButton CloseButton { get; set; }

        [Outlet]
        AppKit.NSButton CreateSeparateDomainFolderCheckbox { get; set; }

        [Outlet]
        AppKit.NSButton CreateSeparateUrlFolderCheckbox { get; set; }

        [Outlet]
        AppKit.NSButton DesktopCheckbox { get; set; }

        [Outlet]
        AppKit.NSButton LaptopCheckbox { get; set; }

        [Outlet]
        AppKit.NSButton LargeTableLandscapeCheckbox { get; set; }

        [Outlet]
        AppKit.NSButton LargeTabletPortraitCheckbox { get; set; }

        [Outlet]
        AppKit.NSButton PhoneLandscapeCheckbox { get; set; }

        [Outlet]
        AppKit.NSButton PhonePortraitCheckbox { get; set; }

        [Outlet]
        AppKit.NSComboBox ScreenCaptureRenderTimeoutCombo { get; set; }

        [Outlet]
        AppKit.NSButton SmallTabletLandscapeCheckbox { get; set; }

        [Outlet]
        AppKit.NSButton SmallTabletPortraitCheckbox { get; set; }
        
        void ReleaseDesignerOutlets ()
        {
            if (ApplyButton != null) {
                ApplyButton.Dispose ();
                ApplyButton = null;
            }

            if (CaptureEntirePageCheckbox != null) {
                CaptureEntirePageCheckbox.Dispose ();
                CaptureEntirePageCheckbox = null;
            }

            if (ScreenCaptureRenderTimeoutCombo != null) {
                ScreenCaptureRenderTimeoutCombo.Dispose ();
                ScreenCaptureRenderTimeoutCombo = null;
            }

            if (CloseButton != null) {
                CloseButton.Dispose ();
                CloseButton = null;
            }

            if (CreateSeparateDomainFolderCheckbox != null) {
                CreateSeparateDomainFolderCheckbox.Dispose ();
                CreateSeparateDomainFolderCheckbox = null;
            }

            if (CreateSeparateUrlFolderCheckbox != null) {
                CreateSeparateUrlFolderCheckbox.Dispose ();
                CreateSeparateUrlFolderCheckbox = null;
            }

            if (DesktopCheckbox != null) {
                DesktopCheckbox.Dispose ();
                DesktopCheckbox = null;
            }

            if (LaptopCheckbox != null) {
                LaptopCheckbox.Dispose ();
                LaptopCheckbox = null;
            }

            if (LargeTableLandscapeCheckbox != null) {
                LargeTableLandscapeCheckbox.Dispose ();
                LargeTableLandscapeCheckbox = null;
            }

            if (LargeTabletPortraitCheckbox != null) {
                LargeTabletPortraitCheckbox.Dispose ();
                LargeTabletPortraitCheckbox = null;
            }

            if (PhoneLandscapeCheckbox != null) {
                PhoneLandscapeCheckbox.Dispose ();
                PhoneLandscapeCheckbox = null;
            }

            if (PhonePortraitCheckbox != null) {
                PhonePortraitCheckbox.Dispose ();
                PhonePortraitCheckbox = null;
            }

            if (SmallTabletLandscapeCheckbox != null) {
                SmallTabletLandscapeCheckbox.Dispose ();
                SmallTabletLandscapeCheckbox = null;
            }

            if (SmallTabletPortraitCheckbox != null) {
                SmallTabletPortraitCheckbox.Dispose ();
                SmallTabletPortraitCheckbox = null;
            }
        }
    }
}
