/*
 * Code-behind for a WPF user control whose only logic is building its layout from the paired XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using Caliburn.Micro;
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Hmi.Dialogs.Vehicles.ViewModels;

namespace Torvorix.Hmi.Dialogs.Vehicles.Views
{
    /// <summary>
    ///     Interaction logic for VehiclesView.xaml
    /// </summary>
    public partial class VehiclesView : UserControl
    {
        public VehiclesView()
        {
            // Loads the XAML-defined layout; named elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
