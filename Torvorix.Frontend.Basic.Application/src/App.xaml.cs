/*
 * Registers an accent named TorvorixTheme from a resource dictionary in the common dialogs
 * assembly and switches the application to it before normal WPF startup runs.
 */
using System.Windows;
using MahApps.Metro;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Hmi.Dialogs.Shell.ViewModels;
using Torvorix.Logging;
using Unity;

namespace Torvorix.Frontend.Basic.Application
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            ThemeManager.AddAccent(
                "TorvorixTheme",
                new System.Uri("pack://application:,,,/Torvorix.Hmi.Dialogs.Common;component/TorvorixTheme.xaml"));
            var theme = ThemeManager.DetectAppStyle(System.Windows.Application.Current);
            // Only the accent changes; Item1, the base theme detected just above, is kept.
            ThemeManager.ChangeAppStyle(System.Windows.Application.Current, ThemeManager.GetAccent("TorvorixTheme"), theme.Item1);

            base.OnStartup(e);

        }
    }
}
