/*
 * Starts the application on a Unity bootstrapper whose root view model is ShellViewModel.
 * Configure builds three endpoints in a fixed order. The server and devices endpoints each get a
 * child container and are configured and initialized at once. The frontend endpoint shares the
 * main container and is only configured there; its Initialize is handed to the splash screen as a
 * callback. Its configuration event sets the UI culture, and OnExit stops the scanner host,
 * disposes the endpoints in reverse order of creation and ends the process.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using WPFLocalizeExtension.Engine;
using Torvorix.Backend;
using Torvorix.Backend.Configuration;
using Torvorix.Communication.Core.Jobs.Base;
using Torvorix.Configuration.Devices;
using Torvorix.Devices.Core.Communication;
using Torvorix.Devices.Endpoint;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Dialogs.BeltConveyorMeasurements.ViewModels;
using Torvorix.Hmi.Dialogs.Cards.ViewModels;
using Torvorix.Hmi.Dialogs.Cargoes.ViewModels;
using Torvorix.Hmi.Dialogs.Common.Dialogs;
using Torvorix.Hmi.Dialogs.Contractors.ViewModels;
using Torvorix.Hmi.Dialogs.Dashboard.ViewModels;
using Torvorix.Hmi.Dialogs.DbEventLogs.ViewModels;
using Torvorix.Hmi.Dialogs.Drivers.ViewModels;
using Torvorix.Hmi.Dialogs.Measurements.ViewModels;
using Torvorix.Hmi.Dialogs.Shell.ViewModels;
using Torvorix.Hmi.Dialogs.SplashScreen;
using Torvorix.Hmi.Dialogs.SystemEventLogs.ViewModels;
using Torvorix.Hmi.Dialogs.Users.ViewModels;
using Torvorix.Hmi.Dialogs.Vehicles.ViewModels;
using Torvorix.Logging;
using Unity;

namespace Torvorix.Frontend.Basic.Application
{
    public class Bootstrapper : UnityBootstraper<ShellViewModel>
    {
        private LocalFrontendEndpoint _endpoint;
        private LocalServerEndpoint _srvEndpoint;
        private LocalDevicesEndpoint _devicesEndpoint;
        private DeviceHost _barcodeScannerHost;
        protected override void Configure()
        {
            // With the default mode, closing the last open window, such as the splash dialog,
            // would shut the application down; here only an explicit shutdown does.
            Application.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            base.Configure();

            // With no arguments, log4net reads its settings from the application's config file.
            log4net.Config.XmlConfigurator.Configure();

            {//create srv endpoint
                var appName = typeof(LocalServerEndpoint).Assembly.GetName().Name;
                // Registrations this endpoint makes in its child container stay out of the main
                // container the frontend resolves from.
                _srvEndpoint = new LocalServerEndpoint(Container.CreateChildContainer(), "Torvorix", appName);
                _srvEndpoint.Configure();
                _srvEndpoint.Initialize();
            }

            {//create devices endpoint
                var appName = typeof(LocalDevicesEndpoint).Assembly.GetName().Name;
                _devicesEndpoint = new LocalDevicesEndpoint(Container.CreateChildContainer(), "Torvorix", appName);
                _devicesEndpoint.Configure();
                _devicesEndpoint.Initialize();
            }

            {//create frontend endpoint
                var appName = Assembly.GetExecutingAssembly().GetName().Name;

                _endpoint = new LocalFrontendEndpoint(Container, "Torvorix", appName);
                // Subscribing before Configure lets the handler see a ConfigurationLoaded raised
                // while configuring.
                _endpoint.ConfigurationLoaded += OnConfigurationLoaded;
                _endpoint.Configure();
            }
        }

        private void OnConfigurationLoaded(FrontendConfiguration configuration)
        {
            // A missing language falls back to Polish; a name that is not a known culture makes
            // the CultureInfo constructor throw.
            string language = configuration.Language ?? "pl-PL";
            var ci = new CultureInfo(language);
            CultureInfo.CurrentCulture = ci;
            CultureInfo.CurrentUICulture = ci;
            // The Default* properties cover threads created later, while CurrentCulture and
            // CurrentUICulture only affect the calling thread.
            CultureInfo.DefaultThreadCurrentCulture = ci;
            CultureInfo.DefaultThreadCurrentUICulture = ci;
            // Makes WPFLocalizeExtension resolve localized resources with the same culture.
            LocalizeDictionary.Instance.SetCurrentThreadCulture = true;
            LocalizeDictionary.Instance.Culture = ci;
        }

        protected override IEnumerable<Assembly> SelectAssemblies()
        {
            // ToList gives a mutable copy so the view model assemblies can be appended to what the
            // base class selects.
            var assemblies = base.SelectAssemblies().ToList();
            assemblies.Add(typeof(ImagePreviewWindowDialogViewModel).Assembly);
            assemblies.Add(typeof(ShellViewModel).Assembly);
            assemblies.Add(typeof(UsersViewModel).Assembly);
            assemblies.Add(typeof(DashboardViewModel).Assembly);
            assemblies.Add(typeof(SystemEventLogsViewModel).Assembly);
            assemblies.Add(typeof(DbEventLogsViewModel).Assembly);
            assemblies.Add(typeof(ContractorsViewModel).Assembly);
            assemblies.Add(typeof(CargoesViewModel).Assembly);
            assemblies.Add(typeof(DriversViewModel).Assembly);
            assemblies.Add(typeof(VehiclesViewModel).Assembly);
            assemblies.Add(typeof(MeasurementsViewModel).Assembly);
            assemblies.Add(typeof(CardsViewModel).Assembly);
            assemblies.Add(typeof(BeltConveyorMeasurementsViewModel).Assembly);

            return assemblies;
        }

        protected override bool DisplaySplashScreen()
        {
            var initializationScheduler = Container.Resolve<IInitializationJobSchedulerInfo>();
            var splashScreen = new SplashScreenView(initializationScheduler,
                    () =>
                    {
                        // Frontend initialization is deferred to this callback instead of running
                        // in Configure.
                        _endpoint.Initialize();
                    });

            // ShowDialog returns a nullable bool, so a null or false result both mean the splash
            // did not complete.
            return splashScreen.ShowDialog() == true;
        }

        protected override void SetupLocalDevices()
        {
            base.SetupLocalDevices();

            var barcodeScannerConfiguration = Container.Resolve<BarcodeScannerConfiguration>();
            var connectionFactory = Container.Resolve<IDeviceConnectionFactory>();
            var logger = Container.Resolve<ILogger>();

            // The host is configured before Run, and the field is kept so OnExit can stop it.
            _barcodeScannerHost = new DeviceHost(Container, logger, connectionFactory);
            _barcodeScannerHost.Configure(barcodeScannerConfiguration);
            _barcodeScannerHost.Run();
        }

        protected override void OnExit(object sender, System.EventArgs e)
        {
            Container.Resolve<ILogger>()?.Info("Application is closing");
            // The host is null if SetupLocalDevices never ran.
            _barcodeScannerHost?.Stop();
            _endpoint.Dispose();
            _devicesEndpoint.Dispose();
            _srvEndpoint.Dispose();

            // Ends the process with exit code 0 once cleanup is done, whatever other threads are
            // still running.
            System.Environment.Exit(0);
        }
    }
}
