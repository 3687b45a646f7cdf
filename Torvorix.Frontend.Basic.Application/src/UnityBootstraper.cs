using System;
using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using Torvorix.Backend;
using Torvorix.Communication.Local;
using Torvorix.Configuration.Devices;
using Torvorix.Devices.Core.Communication;
using Torvorix.Devices.Endpoint;
using Torvorix.Hmi.Core.Services;
using Torvorix.Hmi.Dialogs.Dashboard.Services;
using Torvorix.Hmi.Dialogs.Shell.Services;
using Unity;

namespace Torvorix.Frontend.Basic.Application
{
    /// <summary>
    /// Caliburn's bootstrapper on a Unity container: after a successful splash screen it sets up
    /// the local devices and shows TRoot.
    /// </summary>
    public abstract class UnityBootstraper<TRoot> : BootstrapperBase
    {
        protected UnityBootstraper()
        {
            Initialize();
        }

        protected IUnityContainer Container { get; } = new UnityContainer();

        /// <summary>
        /// Registers the one LocalWire that all endpoints share, and the front end's platform
        /// services.
        /// </summary>
        protected override void Configure()
        {
            Container.RegisterInstance(new LocalWire());
            Container.RegisterSingleton<IWindowManager, WindowManager>();
            Container.RegisterSingleton<IEventAggregator, EventAggregator>();
            Container.RegisterSingleton<IDialogService, DialogService>();
            Container.RegisterSingleton<IDashboardService, DashboardService>();
            Container.RegisterSingleton<IDbNotificationService, DbNotificationService>();
        }

        protected override object GetInstance(Type service, string key) => Container.Resolve(service, key);

        protected override IEnumerable<object> GetAllInstances(Type service) => Container.ResolveAll(service);

        protected override void BuildUp(object instance) => Container.BuildUp(instance.GetType(), instance);

        /// <summary>
        /// Shows the splash screen while the front end initializes; false stops the start.
        /// </summary>
        protected abstract bool DisplaySplashScreen();

        /// <summary>
        /// Registers the device settings and the connection factory for the front end and the
        /// barcode scanner host.
        /// </summary>
        protected virtual void SetupLocalDevices()
        {
            var devices = new DeviceConfigurationManager("Torvorix", typeof(LocalDevicesEndpoint).Assembly.GetName().Name).Load();
            Container.RegisterInstance(devices);
            Container.RegisterInstance(devices.BarcodeScanner);
            Container.RegisterInstance<IDeviceConnectionFactory>(new DeviceConnectionFactory());
            Container.RegisterInstance(new ServerDeviceConfigurationManager("Torvorix", typeof(LocalServerEndpoint).Assembly.GetName().Name).Load());
        }

        protected override async void OnStartup(object sender, StartupEventArgs e)
        {
            if (!DisplaySplashScreen())
            {
                Application.Shutdown();
                return;
            }

            SetupLocalDevices();
            // The splash screen has closed: from now on closing the shell, the last window, ends
            // the application and so reaches OnExit.
            Application.ShutdownMode = ShutdownMode.OnLastWindowClose;
            await DisplayRootViewForAsync<TRoot>();
        }
    }
}
