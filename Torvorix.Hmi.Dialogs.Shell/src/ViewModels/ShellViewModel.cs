/*
 * Hosts the dashboard and four list screens as tabs of a one-active Caliburn.Micro conductor, and
 * opens two modal dialogs from its menu actions. Each dialog view model comes fresh from an
 * injected factory, so no state survives between openings. The user preferences dialog saves its
 * selection only when it closes with a true result. The weighings list dialog gets a backend query
 * as an action. This class also reruns that action on the UI thread whenever the database
 * notification service reports an update, for as long as the dialog is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Communication.Core.Messages;
using Torvorix.Frontend.Notifications;
using Torvorix.Hmi.Core.Services;
using Torvorix.Hmi.Dialogs.Cards.ViewModels;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Hmi.Dialogs.Common.Models;
using Torvorix.Hmi.Dialogs.Dashboard.ViewModels;
using Torvorix.Hmi.Dialogs.Measurements.ViewModels;
using Torvorix.Hmi.Dialogs.Shell.Dialogs;
using Torvorix.Hmi.Dialogs.Shell.Services;
using Torvorix.Hmi.Dialogs.SystemEventLogs.ViewModels;
using Torvorix.Hmi.Dialogs.Vehicles.ViewModels;
using Torvorix.Localization;

namespace Torvorix.Hmi.Dialogs.Shell.ViewModels
{
    /// <summary>
    /// The main window: the dashboard and the lists as tabs, and the menu that opens the user
    /// preferences and the weighings list.
    /// </summary>
    public class ShellViewModel : Conductor<IScreen>.Collection.OneActive
    {
        private readonly IDialogService _dialogService;
        private readonly IUserPreferencesService _userPreferencesService;
        private readonly IUnitTypeService _unitTypeService;
        private readonly IDbNotificationService _dbNotificationService;
        private readonly Func<UserPreferencesDialogViewModel> _userPreferencesDialogFactory;
        private readonly Func<WeighingsListDialogViewModel> _weighingsListDialogFactory;

        public ShellViewModel(DashboardViewModel dashboard, MeasurementsViewModel measurements, CardsViewModel cards,
            VehiclesViewModel vehicles, SystemEventLogsViewModel systemEventLogs, IDialogService dialogService,
            IUserPreferencesService userPreferencesService, IUnitTypeService unitTypeService, IDbNotificationService dbNotificationService,
            Func<UserPreferencesDialogViewModel> userPreferencesDialogFactory, Func<WeighingsListDialogViewModel> weighingsListDialogFactory)
        {
            _dialogService = dialogService;
            _userPreferencesService = userPreferencesService;
            _unitTypeService = unitTypeService;
            _dbNotificationService = dbNotificationService;
            _userPreferencesDialogFactory = userPreferencesDialogFactory;
            _weighingsListDialogFactory = weighingsListDialogFactory;
            // The dashboard keeps whatever display name it has; the other tabs are named here.
            measurements.DisplayName = "Measurements";
            cards.DisplayName = "Cards";
            vehicles.DisplayName = "Vehicles";
            systemEventLogs.DisplayName = "System events";
            Items.AddRange(new IScreen[] { dashboard, measurements, cards, vehicles, systemEventLogs });
            // The dashboard is the tab shown first.
            ActiveItem = dashboard;
        }

        public async Task OpenUserPreferences()
        {
            var dialog = _userPreferencesDialogFactory();
            // ShowDialogAsync yields a nullable bool, so false and null, a cancelled or plainly
            // closed dialog, both discard the selection.
            if (await _dialogService.ShowDialogAsync(dialog) == true)
            {
                _userPreferencesService.Save(dialog.SelectedConfiguration);
            }
        }

        /// <summary>
        /// Opens the weighings of the last seven days with their net sum; each database update
        /// reloads them while the dialog is open.
        /// </summary>
        public async Task OpenWeighingsList()
        {
            var dialog = _weighingsListDialogFactory();
            // Start of the range: midnight UTC seven days back, fixed for the dialog's lifetime;
            // at 15:00 UTC the list therefore covers seven days and fifteen hours. DateTime.Date
            // keeps the UTC kind, so ToLocalTime converts it.
            var fromUtc = DateTime.UtcNow.AddDays(-7).Date;
            dialog.FromDate = new LocalizedDate(fromUtc.ToLocalTime());
            dialog.BackendOperationAction = async messageBridge =>
            {
                // The end is taken anew on each run, so every reload extends the range to the
                // present and updates ToDate to match.
                var toUtc = DateTime.UtcNow;
                dialog.ToDate = new LocalizedDate(toUtc.ToLocalTime());
                // The reply is cast straight to a list; any other reply type throws
                // InvalidCastException inside the action.
                var measurements = (List<Measurement>)await messageBridge.SendAsync(new WeighingListQuery { FromUtc = fromUtc, ToUtc = toUtc });
                // Clearing first makes a reload replace the rows instead of appending duplicates.
                dialog.Weighings.Clear();
                dialog.Weighings.AddRange(measurements.Select(m => new WeighingModel
                {
                    Number = m.Number,
                    Date1 = m.Date1Utc.ToLocalTime(),
                    Date2 = m.Date2Utc?.ToLocalTime(),
                    Measurement1 = m.Measurement1,
                    Measurement2 = m.Measurement2,
                    NetWeight = m.NetWeight,
                    Contractor = m.Contractor?.Name,
                    Cargo = m.Cargo?.Name
                }));
                // An empty result sums to zero.
                dialog.NetSum = new UnitOfMeasurement(measurements.Sum(m => m.NetWeight), _unitTypeService);
            };
            // Database notifications may arrive off the UI thread; marshalling keeps the changes
            // to Weighings and NetSum on the UI thread, and the reload uses the dialog's own
            // message bridge.
            Action<DbUpdatedNotification> reload = notification => Execute.OnUIThread(() => dialog.BackendOperationAction(dialog.MessageBridge));
            _dbNotificationService.DbUpdated += reload;
            try
            {
                await _dialogService.ShowDialogAsync(dialog);
            }
            finally
            {
                // Unsubscribing in finally stops reloads for a closed dialog even when showing it
                // throws, and lets the notification service drop its reference to the dialog.
                _dbNotificationService.DbUpdated -= reload;
            }
        }
    }
}
