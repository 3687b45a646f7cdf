/*
 * Code-behind of the main MahApps window; it only loads its markup.
 */
using MahApps.Metro.Controls;

namespace Torvorix.Hmi.Dialogs.Shell.Views
{
    public partial class ShellView : MetroWindow
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
