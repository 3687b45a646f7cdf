/*
 * Code-behind of the dashboard's WPF user control; it only loads the markup.
 */
using System.Windows.Controls;

namespace Torvorix.Hmi.Dialogs.Dashboard.Views
{
    public partial class DashboardView : UserControl
    {
        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
