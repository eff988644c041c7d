/*
 * Code-behind for a MAUI Shell whose structure is declared in XAML.
 */
using Microsoft.Maui.Controls;

namespace PelsaVo
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
			// Builds the XAML-declared content; without it the shell stays empty.
			InitializeComponent();
		}
	}
}
