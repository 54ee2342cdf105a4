using AppKit;
using Foundation;
using System.CodeDom.Compiler;

namespace AltaRio
{
	partial class DashboardWindow
	{	
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
