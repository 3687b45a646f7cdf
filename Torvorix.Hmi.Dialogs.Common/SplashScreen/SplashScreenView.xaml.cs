using System;
using System.Threading.Tasks;
using System.Windows;
using Torvorix.Communication.Core.Jobs.Base;

namespace Torvorix.Hmi.Dialogs.SplashScreen
{
    /// <summary>
    /// Runs the initialization while showing its current job, then closes with true, or with
    /// false when it fails.
    /// </summary>
    public partial class SplashScreenView : Window
    {
        public SplashScreenView(IInitializationJobSchedulerInfo schedulerInfo, Action initialization)
        {
            InitializeComponent();
            schedulerInfo.JobStarted += job => Dispatcher.Invoke(() => JobText.Text = job);
            Loaded += async (sender, e) =>
            {
                try
                {
                    await Task.Run(initialization);
                    DialogResult = true;
                }
                catch (Exception exception)
                {
                    MessageBox.Show(exception.Message);
                    DialogResult = false;
                }
            };
        }
    }
}
