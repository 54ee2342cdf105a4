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
    partial class ProxyChecker
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
