/*
 * Hosts the backend server. Configure reads the database settings and registers loggers,
 * configuration managers, services and every command handler in the Unity container; Initialize
 * then creates the database if needed and starts listening on the server queue. Each message runs
 * through the handler registered for CommandHandlerBase of its type, using a new context. The
 * response goes back on the sender's queue, and a successful BackendDbOperationMessage is followed
 * by a DbUpdatedNotification to every known partner.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Torvorix.Backend.Configuration;
using Torvorix.Backend.Core;
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Backend.DataAccess.Model.Logging;
using Torvorix.Backend.Operations.Measurements.Commands;
using Torvorix.Backend.StateMachine;
using Torvorix.Communication.Core.Communication;
using Torvorix.Communication.Core.Logging;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Communication.Core.Registries;
using Torvorix.Communication.Local;
using Torvorix.Configuration.CompanyInfo;
using Torvorix.Configuration.Devices;
using Torvorix.Devices.Camera.Services;
using Torvorix.Frontend.Notifications;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Hmi.Dialogs.Common.Configuration;
using Torvorix.Logging;
using Torvorix.Mailing;
using Torvorix.Mailing.Configuration;
using Torvorix.Mailing.Notifications;
using Torvorix.Mailing.Notifications.Configuration;
using Torvorix.Mailing.Notifications.WeighingList;
using Unity;

namespace Torvorix.Backend
{
    /// <summary>
    /// The local server: runs each message from its LocalWire queue through the handler for the
    /// message's type, with a fresh database context, and answers on the sender's queue; after a
    /// database operation it tells every partner that the database was updated.
    /// </summary>
    public class LocalServerEndpoint : IDisposable
    {
        private readonly IUnityContainer _container;
        private readonly string _domainName;
        private readonly string _appName;
        /// <summary>
        /// Filled as messages arrive; it is the partner list for broadcasts and, through
        /// IPartnerRegistryReader, the source of user names for the event logs.
        /// </summary>
        private readonly PartnerRegistry _partnerRegistry = new PartnerRegistry();
        private string _connectionString;
        private ILogger _logger;
        private LocalWire _wire;
        private MessageLocalReceiver _receiver;
        private NotificationScheduler _notificationScheduler;

        public LocalServerEndpoint(IUnityContainer container, string domainName, string appName)
        {
            _container = container;
            _domainName = domainName;
            _appName = appName;
        }

        public void Configure()
        {
            var databaseConfigurationManager = new DatabaseConfigurationManager(_domainName, _appName);
            // Null when Database.xml does not exist; every context made later then gets a null
            // connection string.
            _connectionString = databaseConfigurationManager.Load()?.ConnectionString;
            _logger = new Log4NetLogger(_appName);
            // The logger gets CreateContext, so each log entry uses its own context on the same
            // connection string.
            var eventLogger = new DbEventLogger(CreateContext, _partnerRegistry);

            _container.RegisterInstance(_logger);
            _container.RegisterInstance<IPartnerRegistryReader>(_partnerRegistry);
            _container.RegisterInstance<IDbInsertEventLogger>(eventLogger);
            _container.RegisterInstance<ISystemEventLogger>(eventLogger);
            _container.RegisterInstance(new ServerDeviceConfigurationManager(_domainName, _appName));
            _container.RegisterInstance(new CompanyInfoConfigurationManager(_domainName, _appName));
            // Photos are kept in a Photos folder beside Database.xml, under the program-data
            // folder of this domain and app.
            _container.RegisterInstance<IMeasurementPhotoService>(new MeasurementPhotoService(Path.Combine(databaseConfigurationManager.ConfigFolder, "Photos")));
            _container.RegisterType<ICameraService, CameraService>();
            var stateMachineRegistry = new MeasurementStateMachineRegistry();
            _container.RegisterInstance(stateMachineRegistry);
            // One registry instance is registered under both its class and its interface, so the
            // auto-mode handlers and users of the interface share the same workflows.
            _container.RegisterInstance<IMeasurementStateMachineRegistry>(stateMachineRegistry);
            var notificationSettings = new NotificationSettingsConfigurationManager(_domainName, _appName);
            // The unit is the one the front end's preferences dialog saves in the front end's folder.
            var unitTypeService = new UnitTypeService(new UserPreferencesConfigurationManager(_domainName, "Torvorix.Frontend.Basic.Application"));
            var weighingListService = new WeighingListService(CreateContext);
            _container.RegisterInstance<IWeighingListService>(weighingListService);
            _notificationScheduler = new NotificationScheduler(new WeighingListNotification(weighingListService, unitTypeService, notificationSettings),
                notificationSettings, new MailSender(new SmtpSettingsConfigurationManager(_domainName, _appName)), _logger);
            _container.RegisterInstance(_notificationScheduler);

            // Handlers are looked for in the measurement operations assembly and in this one:
            // every concrete type whose direct base type is a closed CommandHandlerBase<X>. A
            // handler that derives from it through another class is not picked up.
            var handlerTypes = typeof(CreateDoubleMeasurementCommandHandler).Assembly.GetTypes().Concat(GetType().Assembly.GetTypes())
                .Where(t => !t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(CommandHandlerBase<>));
            foreach (var handlerType in handlerTypes)
            {
                // Mapping each base type to its handler lets OnMessageReceived resolve
                // CommandHandlerBase<message type> without knowing the handler classes.
                _container.RegisterType(handlerType.BaseType, handlerType);
            }

            // ListQuery<T> is answered by the generic ListQueryHandler<T> only for these four
            // entity types; a ListQuery of any other type has no registration.
            foreach (var entityType in new[] { typeof(Card), typeof(Measurement), typeof(SystemEventLog), typeof(Vehicle) })
            {
                _container.RegisterType(typeof(CommandHandlerBase<>).MakeGenericType(typeof(ListQuery<>).MakeGenericType(entityType)),
                    typeof(ListQueryHandler<>).MakeGenericType(entityType));
            }
        }

        /// <summary>
        /// Must run after Configure, which sets the connection string and the notification
        /// scheduler used here.
        /// </summary>
        public void Initialize()
        {
            using (var context = new TorvorixDbContext(_connectionString))
            {
                // Creates the database and its tables when they do not exist.
                context.Database.EnsureCreated();
            }

            _wire = _container.Resolve<LocalWire>();
            _receiver = new MessageLocalReceiver(QueueNames.Server);
            // The handler is attached before the receiver is handed to the wire, so it is in place
            // before messages can arrive.
            _receiver.MessageReceived += OnMessageReceived;
            _wire.InitializeReceiver(_receiver);
            _notificationScheduler.Start();
        }

        public void Dispose()
        {
            _notificationScheduler?.Dispose();
            // _receiver is set only by Initialize, after _wire, so this check also covers a server
            // that was never initialized.
            if (_receiver != null)
            {
                _wire.DisposeReceiver(_receiver);
            }
        }

        private IDbContext CreateContext() => new TorvorixDbContext(_connectionString);

        private void OnMessageReceived(string text)
        {
            var message = MessageSerializer.Deserialize(text);
            var response = new ResponseMessage { RequestId = message.Id };
            try
            {
                _partnerRegistry.Register(message.ClientInfo);
                // Resolving a handler for a message type that has no registration throws, and the
                // error is returned to the sender.
                var handler = (ICommandHandler)_container.Resolve(typeof(CommandHandlerBase<>).MakeGenericType(message.GetType()));
                using (var context = CreateContext())
                {
                    response.Result = handler.Execute(context, message, message.ClientInfo.PartnerId);
                }
            }
            catch (Exception e)
            {
                _logger.Error($"Handling {message.GetType().Name} failed: {e}");
                // GetBaseException gives the innermost cause, such as the exception inside an
                // AggregateException from a blocked task.
                response.Error = e.GetBaseException().Message;
            }

            _wire.SendMessage(message.ClientInfo.PartnerId, MessageSerializer.Serialize(response));
            // Only successful database operations trigger the broadcast, and it goes to all
            // registered partners, the sender included.
            if (message is BackendDbOperationMessage && response.Error == null)
            {
                var notification = MessageSerializer.Serialize(new DbUpdatedNotification());
                foreach (var partnerId in _partnerRegistry.PartnerIds)
                {
                    _wire.SendMessage(partnerId, notification);
                }
            }
        }
    }
}
