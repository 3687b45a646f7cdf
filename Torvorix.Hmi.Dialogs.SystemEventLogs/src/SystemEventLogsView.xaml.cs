/*
 * Code-behind for a WPF user control whose content comes from its XAML.
 */
using System.Windows.Controls;

namespace Torvorix.Hmi.Dialogs.SystemEventLogs.Views
{
  public partial class SystemEventLogsView : UserControl
  {
    public SystemEventLogsView()
    {
      // Builds the XAML-declared content; named elements stay null until this runs.
      InitializeComponent();
    }
  }
}
