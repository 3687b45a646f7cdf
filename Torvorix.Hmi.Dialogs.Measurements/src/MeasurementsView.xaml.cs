/*
 * WPF user control whose code-behind only loads the content declared in its XAML.
 */
using System.Windows.Controls;

namespace Torvorix.Hmi.Dialogs.Measurements.Views
{
    /// <summary>
    /// Interaction logic for MeasurementsView.xaml
    /// </summary>
    public partial class MeasurementsView : UserControl
    {
        public MeasurementsView()
        {
            // Named XAML elements stay null until this call builds the markup.
            this.InitializeComponent();
        }
    }
}
