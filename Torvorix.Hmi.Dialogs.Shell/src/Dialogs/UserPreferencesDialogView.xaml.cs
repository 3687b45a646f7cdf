/*
 * Code-behind of the user preferences MahApps window; it only loads its markup.
 */
using MahApps.Metro.Controls;

namespace Torvorix.Hmi.Dialogs.Shell.Dialogs
{
    public partial class UserPreferencesDialogView : MetroWindow
    {
        public UserPreferencesDialogView()
        {
            InitializeComponent();
        }
    }
}
