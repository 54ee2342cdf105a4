// WARNING
//
// This file has been generated automatically by Rider IDE
//   to store outlets and actions made in Xcode.
// If it is removed, they will no longer be available in Xcode.

using System.CodeDom.Compiler;
using Foundation;

namespace CaldeLix.Mac
{
    partial class AccountsController
    {
        [Outlet]
        AppKit.NSTabView AccountsTabView { get; set; }

        [Outlet]
        AppKit.NSTextField AhrefsAccessTokenTextField { get; set; }

        [Outlet]
        AppKit.NSButton AhrefsButton { get; set; }

        [Outlet]
        AppKit.NSTextField AhrefsCredits { get; set; }

        [Outlet]
        AppKit.NSTextField AhrefsDescriptionTextField { get; set; }

        [Outlet]
        AppKit.NSButton AhrefsTestButton { get; set; }

        [Outlet]
        AppKit.NSTextField CopyscapeApiKeyTextField { get; set; }

        [Outlet]
        AppKit.NSTextField CopyscapeCredits { get; set; }

        [Outlet]
        AppKit.NSTextField CopyScapeDescriptionTextField { get; set; }

        [Outlet]
        AppKit.NSButton CopyscapeTestButton { get; set; }

        [Outlet]
        AppKit.NSTextField CopyscapeUsernameTextField { get; set; }

        [Outlet]
        AppKit.NSButton DoneButton { get; set; }

        [Outlet]
        AppKit.NSTextField GoogleApiKeyTextField { get; set; }

        [Outlet]
        AppKit.NSTextField GooglePageSpeedDescriptionTextField { get; set; }

        [Outlet]
        AppKit.NSProgressIndicator MainProgressIndicator { get; set; }

        [Outlet]
        AppKit.NSTextField MajesticAccessTokenTextField { get; set; }

        [Outlet]
        AppKit.NSTextField MajesticDescriptionTextField { get; set; }

        [Outlet]
        AppKit.NSTextField MajesticsCredits { get; set; }

        [Outlet]
        AppKit.NSButton MajesticTestButton { get; set; }

        [Outlet]
        AppKit.NSTextField MajesticTokenLink { get; set; }

        [Outlet]
        AppKit.NSTextField MozAccessIdTextField { get; set; }

        [Outlet]
        AppKit.NSTextField MozAccessLink { get; set; }

        [Outlet]
        AppKit.NSTextField MozDescriptionTextField { get; set; }

        [Outlet]
        AppKit.NSTextField MozSecretKeyTextField { get; set; }

        [Outlet]
        AppKit.NSButton MozTestButton { get; set; }

        [Outlet]
        AppKit.NSButton MyAddrConnectButton { get; set; }

        [Outlet]
        AppKit.NSTextField MyAddrDescriptionTextField { get; set; }

        [Outlet]
        AppKit.NSTextField MyAddrPasswordTexField { get; set; }

        [Outlet]
        AppKit.NSProgressIndicator MyAddrProgress { get; set; }

        [Outlet]
        AppKit.NSTextField MyAddrUsernameTexField { get; set; }

        [Outlet]
        AppKit.NSTextField ProgressLabel { get; set; }

        [Outlet]
        AppKit.NSPanel ProgressPanel { get; set; }

        [Outlet]
        AppKit.NSTextField SafeBrowsingApiKeyTextbox { get; set; }

        [Outlet]
        AppKit.NSTextField SafeBrowsingDescriptionLabel { get; set; }

        [Outlet]
        AppKit.NSTextField SemRushApiToken { get; set; }

        [Outlet]
        AppKit.NSTextField SemRushCredits { get; set; }

        [Outlet]
        AppKit.NSTextField SemRushDescription { get; set; }

        [Outlet]
        AppKit.NSTextField TextWiseApiTokenTextField { get; set; }

        [Outlet]
        AppKit.NSButton TextWiseCategoriesCheckBox { get; set; }

        [Outlet]
        AppKit.NSButton TextWiseConceptsCheckBox { get; set; }

        [Outlet]
        AppKit.NSTextField TextWiseDescriptionTextField { get; set; }

        [Outlet]
        AppKit.NSButton UClassifyAgeCheckBox { get; set; }

        [Outlet]
        AppKit.NSTextField UClassifyApiKeyTextField { get; set; }

        [Outlet]
        AppKit.NSTextField UClassifyDescription1 { get; set; }

        [Outlet]
        AppKit.NSTextField UClassifyDescription2 { get; set; }

        [Outlet]
        AppKit.NSButton UClassifyGetKeyButton { get; set; }

        [Outlet]
        AppKit.NSButton UClassifyLanugageCheckBox { get; set; }

        [Outlet]
        AppKit.NSButton UClassifyMoodCheckBox { get; set; }

        [Outlet]
        AppKit.NSButton UClassifySentimentCheckBox { get; set; }

        [Outlet]
        AppKit.NSButton UClassifyTestButton { get; set; }

        [Outlet]
        AppKit.NSButton UClassifyTonalityCheckBox { get; set; }

        [Outlet]
        AppKit.NSButton UClassifyTopicsCheckBox { get; set; }
        
        void ReleaseDesignerOutlets()
        {
            if (AccountsTabView != null) {
                AccountsTabView.Dispose ();
                AccountsTabView = null;
            }

            if (AhrefsAccessTokenTextField != null) {
                AhrefsAccessTokenTextField.Dispose ();
                AhrefsAccessTokenTextField = null;
            }

            if (AhrefsButton != null) {
                AhrefsButton.Dispose ();
                AhrefsButton = null;
            }

            if (AhrefsCredits != null) {
                AhrefsCredits.Dispose ();
                AhrefsCredits = null;
            }

            if (AhrefsDescriptionTextField != null) {
                AhrefsDescriptionTextField.Dispose ();
                AhrefsDescriptionTextField = null;
            }

            if (AhrefsTestButton != null) {
                AhrefsTestButton.Dispose ();
                AhrefsTestButton = null;
            }

            if (CopyscapeApiKeyTextField != null) {
                CopyscapeApiKeyTextField.Dispose ();
                CopyscapeApiKeyTextField = null;
            }

            if (CopyscapeCredits != null) {
                CopyscapeCredits.Dispose ();
                CopyscapeCredits = null;
            }

            if (CopyScapeDescriptionTextField != null) {
                CopyScapeDescriptionTextField.Dispose ();
                CopyScapeDescriptionTextField = null;
            }

            if (CopyscapeTestButton != null) {
                CopyscapeTestButton.Dispose ();
                CopyscapeTestButton = null;
            }

            if (CopyscapeUsernameTextField != null) {
                CopyscapeUsernameTextField.Dispose ();
                CopyscapeUsernameTextField = null;
            }

            if (DoneButton != null) {
                DoneButton.Dispose ();
                DoneButton = null;
            }

            if (GoogleApiKeyTextField != null) {
                GoogleApiKeyTextField.Dispose ();
                GoogleApiKeyTextField = null;
            }

            if (GooglePageSpeedDescriptionTextField != null) {
                GooglePageSpeedDescriptionTextField.Dispose ();
                GooglePageSpeedDescriptionTextField = null;
            }

            if (MainProgressIndicator != null) {
                MainProgressIndicator.Dispose ();
                MainProgressIndicator = null;
            }

            if (MajesticAccessTokenTextField != null) {
                MajesticAccessTokenTextField.Dispose ();
                MajesticAccessTokenTextField = null;
            }

            if (MajesticDescriptionTextField != null) {
                MajesticDescriptionTextField.Dispose ();
                MajesticDescriptionTextField = null;
            }

            if (MajesticsCredits != null) {
                MajesticsCredits.Dispose ();
                MajesticsCredits = null;
            }

            if (MajesticTestButton != null) {
                MajesticTestButton.Dispose ();
                MajesticTestButton = null;
            }

            if (MajesticTokenLink != null) {
                MajesticTokenLink.Dispose ();
                MajesticTokenLink = null;
            }

            if (MozAccessIdTextField != null) {
                MozAccessIdTextField.Dispose ();
                MozAccessIdTextField = null;
            }

            if (MozAccessLink != null) {
                MozAccessLink.Dispose ();
                MozAccessLink = null;
            }

            if (MozDescriptionTextField != null) {
                MozDescriptionTextField.Dispose ();
                MozDescriptionTextField = null;
            }

            if (MozSecretKeyTextField != null) {
                MozSecretKeyTextField.Dispose ();
                MozSecretKeyTextField = null;
            }

            if (MozTestButton != null) {
                MozTestButton.Dispose ();
                MozTestButton = null;
            }

            if (MyAddrConnectButton != null) {
                MyAddrConnectButton.Dispose ();
                MyAddrConnectButton = null;
            }

            if (MyAddrDescriptionTextField != null) {
                MyAddrDescriptionTextField.Dispose ();
                MyAddrDescriptionTextField = null;
            }

            if (MyAddrPasswordTexField != null) {
                MyAddrPasswordTexField.Dispose ();
                MyAddrPasswordTexField = null;
            }

            if (MyAddrProgress != null) {
                MyAddrProgress.Dispose ();
                MyAddrProgress = null;
            }

            if (MyAddrUsernameTexField != null) {
                MyAddrUsernameTexField.Dispose ();
                MyAddrUsernameTexField = null;
            }

            if (ProgressLabel != null) {
                ProgressLabel.Dispose ();
                ProgressLabel = null;
            }

            if (ProgressPanel != null) {
                ProgressPanel.Dispose ();
                ProgressPanel = null;
            }

            if (SafeBrowsingApiKeyTextbox != null) {
                SafeBrowsingApiKeyTextbox.Dispose ();
                SafeBrowsingApiKeyTextbox = null;
            }

            if (SafeBrowsingDescriptionLabel != null) {
                SafeBrowsingDescriptionLabel.Dispose ();
                SafeBrowsingDescriptionLabel = null;
            }

            if (SemRushApiToken != null) {
                SemRushApiToken.Dispose ();
                SemRushApiToken = null;
            }

            if (SemRushCredits != null) {
                SemRushCredits.Dispose ();
                SemRushCredits = null;
            }

            if (SemRushDescription != null) {
                SemRushDescription.Dispose ();
                SemRushDescription = null;
            }

            if (TextWiseApiTokenTextField != null) {
                TextWiseApiTokenTextField.Dispose ();
                TextWiseApiTokenTextField = null;
            }

            if (TextWiseCategoriesCheckBox != null) {
                TextWiseCategoriesCheckBox.Dispose ();
                TextWiseCategoriesCheckBox = null;
            }

            if (TextWiseConceptsCheckBox != null) {
                TextWiseConceptsCheckBox.Dispose ();
                TextWiseConceptsCheckBox = null;
            }

            if (TextWiseDescriptionTextField != null) {
                TextWiseDescriptionTextField.Dispose ();
                TextWiseDescriptionTextField = null;
            }

            if (UClassifyAgeCheckBox != null) {
                UClassifyAgeCheckBox.Dispose ();
                UClassifyAgeCheckBox = null;
            }

            if (UClassifyApiKeyTextField != null) {
                UClassifyApiKeyTextField.Dispose ();
                UClassifyApiKeyTextField = null;
            }

            if (UClassifyDescription1 != null) {
                UClassifyDescription1.Dispose ();
                UClassifyDescription1 = null;
            }

            if (UClassifyDescription2 != null) {
                UClassifyDescription2.Dispose ();
                UClassifyDescription2 = null;
            }

            if (UClassifyGetKeyButton != null) {
                UClassifyGetKeyButton.Dispose ();
                UClassifyGetKeyButton = null;
            }

            if (UClassifyLanugageCheckBox != null) {
                UClassifyLanugageCheckBox.Dispose ();
                UClassifyLanugageCheckBox = null;
            }

            if (UClassifyMoodCheckBox != null) {
                UClassifyMoodCheckBox.Dispose ();
                UClassifyMoodCheckBox = null;
            }

            if (UClassifySentimentCheckBox != null) {
                UClassifySentimentCheckBox.Dispose ();
                UClassifySentimentCheckBox = null;
            }

            if (UClassifyTestButton != null) {
                UClassifyTestButton.Dispose ();
                UClassifyTestButton = null;
            }

            if (UClassifyTonalityCheckBox != null) {
                UClassifyTonalityCheckBox.Dispose ();
                UClassifyTonalityCheckBox = null;
            }

            if (UClassifyTopicsCheckBox != null) {
                UClassifyTopicsCheckBox.Dispose ();
                UClassifyTopicsCheckBox = null;
            }
        }
    }
}
