/*
 * Wires the front end into the Unity container and the LocalWire. Configure must run first. It
 * raises ConfigurationLoaded with the settings from Frontend.xml and gives this process a unique
 * partner id. It builds the message builder and bridge, hooks the bridge to a receiver on that
 * id's queue, and registers these and the dialog services. Initialize then starts the receiver
 * through the initialization job scheduler. Dispose releases the receiver from the wire. Both use
 * the _wire and _receiver that Configure sets.
 */
using System;
using Torvorix.Communication.Core.Jobs.Base;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Communication.Local;
using Torvorix.Configuration;
using Torvorix.Hmi.Core.Communication;
using Torvorix.Hmi.Core.Services;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Hmi.Dialogs.Common.Configuration;
using Torvorix.Hmi.Dialogs.Measurements.Services;
using Torvorix.Logging;
using Unity;

namespace Torvorix.Frontend
{
    public class FrontendConfiguration
    {
        /// <summary>
        /// The culture name of the user interface, e.g. "en-US"; none gives the default.
        /// </summary>
        public string Language { get; set; }
    }

    public class FrontendConfigurationManager : ProgramDataConfigurationManager
    {
        public FrontendConfigurationManager(string domainName, string appName) : base(domainName, appName)
        {
        }

        protected override string ConfigFileName => "Frontend.xml";

        /// <summary>
        /// When the base load gives null, an all-default configuration is returned, so callers
        /// never get null.
        /// </summary>
        public FrontendConfiguration Load() => Load<FrontendConfiguration>() ?? new FrontendConfiguration();
    }

    /// <summary>
    /// The front end's link to the server: registers the message bridge and the front end's
    /// services in the container and listens on its own LocalWire queue.
    /// </summary>
    public class LocalFrontendEndpoint : IDisposable
    {
        private readonly IUnityContainer _container;
        private readonly string _domainName;
        private readonly string _appName;
        private readonly InitializationJobScheduler _scheduler = new InitializationJobScheduler();
        private LocalWire _wire;
        private MessageLocalReceiver _receiver;

        public LocalFrontendEndpoint(IUnityContainer container, string domainName, string appName)
        {
            _container = container;
            _domainName = domainName;
            _appName = appName;
        }

        public event Action<FrontendConfiguration> ConfigurationLoaded;

        public void Configure()
        {
            // Raised before anything is registered, so subscribers get the settings, such as
            // Language, first; the file is read once here.
            ConfigurationLoaded?.Invoke(new FrontendConfigurationManager(_domainName, _appName).Load());

            // The partner id is the app name, a dot and the 32 hex digits of a new Guid, so every
            // run gets its own queue name.
            var clientInfo = new ClientInfo { PartnerId = _appName + "." + Guid.NewGuid().ToString("N"), Name = Environment.UserName };
            var messageBuilder = new MessageBuilder(clientInfo);
            _wire = _container.Resolve<LocalWire>();
            var messageBridge = new FrontendMessageBridge(_wire, messageBuilder);
            // The receiver listens on the queue named by the partner id; everything arriving there
            // is handed to the bridge.
            _receiver = new MessageLocalReceiver(clientInfo.PartnerId);
            _receiver.MessageReceived += messageBridge.OnMessageReceived;
            // One preferences manager is shared by the two services registered below.
            var userPreferences = new UserPreferencesConfigurationManager(_domainName, _appName);

            _container.RegisterInstance<ILogger>(new Log4NetLogger(_appName));
            _container.RegisterInstance(clientInfo);
            _container.RegisterInstance<IMessageBuilder>(messageBuilder);
            _container.RegisterInstance<IFrontendMessageBridge>(messageBridge);
            _container.RegisterInstance<IInitializationJobSchedulerInfo>(_scheduler);
            _container.RegisterInstance<IUserPreferencesService>(new UserPreferencesService(userPreferences));
            _container.RegisterInstance<IUnitTypeService>(new UnitTypeService(userPreferences));
            // Registered as types without a lifetime manager, so each resolve creates a new
            // instance.
            _container.RegisterType<IWeighingReportService, WeighingReportService>();
            _container.RegisterType<IAsyncProgressService, AsyncProgressService>();
        }

        public void Initialize()
        {
            // Needs Configure first, since _wire and _receiver are set there.
            _scheduler.Run("Connecting to the server", () => _wire.InitializeReceiver(_receiver));
        }

        public void Dispose()
        {
            if (_receiver != null)
            {
                _wire.DisposeReceiver(_receiver);
            }
        }
    }
}
