using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace Torvorix.Hmi.Dialogs.Shell.Dialogs
{
    /// <summary>
    /// Логика интеракции за WeighingsListDialogView.xaml
    /// </summary>
    // ReSharper disable once RedundantExtendsListEntry
    public partial class WeighingsListDialogView : MetroWindow
    {
        public WeighingsListDialogView()
        {
            // This builds the window from the XAML, including WeighingsDataGrid, so it must run
            // first.
            InitializeComponent();
        }
    }
}
