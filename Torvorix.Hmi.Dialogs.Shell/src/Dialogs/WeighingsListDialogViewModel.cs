using System;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Core.Commands;
using Torvorix.Hmi.Core.Communication;
using Torvorix.Hmi.Core.Extensions;
using Torvorix.Hmi.Core.Services;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Hmi.Dialogs.Common.Models;
using Torvorix.Hmi.Dialogs.Measurements.Services;
using Torvorix.Localization;

namespace Torvorix.Hmi.Dialogs.Shell.Dialogs
{
    /// <summary>
    /// Моделот кој ја извршува логиката за прозорецот WeighingsListDialogView
    /// </summary>
    public class WeighingsListDialogViewModel : ModalViewModelBase<WeighingsListDialogViewModel>
    {
        #region Private members

        /// <summary>
        /// Сервис за креирање и печатење на извештаи од мерења
        /// </summary>
        private readonly IWeighingReportService _weighingReportService;

        private string _dialogNameKey;
        private ObservableCollectionEx<WeighingModel> _weighings;
        private LocalizedDate _fromDate;
        private LocalizedDate _toDate;
        private ICommand _printCommand;
        private ICommand _saveToFileCommand;
        private UnitOfMeasurement _netSum;
        private Action<IFrontendMessageBridge> _backendOperationAction;

        #endregion

        #region Observable properties

        /// <summary>
        /// Овој контекст има само заглавие на дијалогот
        /// </summary>
        public sealed override string DialogNameKey
        {
            get => _dialogNameKey;
            set
            {
                if (string.Equals(_dialogNameKey, value, StringComparison.Ordinal)) return;
                _dialogNameKey = value;
                OnPropertyChanged(() => DialogNameKey);
            }
        }

        /// <summary>
        /// Листата од мерења
        /// </summary>
        public ObservableCollectionEx<WeighingModel> Weighings
        {
            get => _weighings;
            set
            {
                // Replacing the collection raises Weighings. Changes to its contents rely on the
                // collection's own notifications.
                if (Equals(_weighings, value)) return;
                _weighings = value;
                OnPropertyChanged(() => Weighings);
            }
        }

        /// <summary>
        /// Почетниот период за пребарување на мерења
        /// </summary>
        public LocalizedDate FromDate
        {
            get => _fromDate;
            set
            {
                if (Equals(_fromDate, value)) return;
                _fromDate = value;
                OnPropertyChanged(() => FromDate);
            }
        }

        /// <summary>
        /// Завршниот период за пребарување на мерења
        /// </summary>
        public LocalizedDate ToDate
        {
            get => _toDate;
            set
            {
                if (Equals(_toDate, value)) return;
                _toDate = value;
                OnPropertyChanged(() => ToDate);
            }
        }

        /// <summary>
        /// Команда за печатење
        /// </summary>
        public ICommand PrintCommand
        {
            get => _printCommand;
            set
            {
                if (Equals(_printCommand, value)) return;
                _printCommand = value;
                OnPropertyChanged(() => PrintCommand);
            }
        }

        /// <summary>
        /// Команда за снимање на печатено во датотека
        /// </summary>
        public ICommand SaveToFileCommand
        {
            get => _saveToFileCommand;
            set
            {
                if (Equals(_saveToFileCommand, value)) return;
                _saveToFileCommand = value;
                OnPropertyChanged(() => SaveToFileCommand);
            }
        }

        /// <summary>
        /// Нето-сума-на-сите-мерења
        /// </summary>
        public UnitOfMeasurement NetSum
        {
            get => _netSum;
            set
            {
                if (Equals(_netSum, value)) return;
                // NetSum is only stored here. Nothing in this class computes it from Weighings, so
                // it matches the list only when both are set together.
                _netSum = value;
                OnPropertyChanged(() => NetSum);
            }
        }

        /// <summary>
        /// Акцијата за извршување на операцијата од бекенд
        /// </summary>
        public Action<IFrontendMessageBridge> BackendOperationAction
        {
            get => _backendOperationAction;
            set
            {
                if (Equals(_backendOperationAction, value)) return;
                _backendOperationAction = value;
                OnPropertyChanged(() => BackendOperationAction);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Креира нова инстанца од тип WeighingsListDialogViewModel
        /// </summary>
        /// <param name="dialogService">Дијалог сервис</param>
        /// <param name="asyncProgressService">Сервис за прогрес индикатор</param>
        /// <param name="messageBuilder">Градител на комуникациски пораки</param>
        /// <param name="messageBridge">Мост кон бекендот</param>
        /// <param name="weighingReportService">Сервис за креирање и печатење на извештаи</param>
        /// <param name="clientInfo">Информации за клиентот</param>
        public WeighingsListDialogViewModel(IDialogService dialogService, IAsyncProgressService asyncProgressService,
            IMessageBuilder messageBuilder, IFrontendMessageBridge messageBridge, IWeighingReportService weighingReportService, ClientInfo clientInfo)
            : base(dialogService, asyncProgressService, messageBuilder, messageBridge, clientInfo)
        {
            _weighingReportService = weighingReportService;
            // The collection starts empty and is never null, so Print always passes a list,
            // possibly one with no items.
            Weighings = new ObservableCollectionEx<WeighingModel>();
            // Both commands are created once here and wrap the private handlers below.
            PrintCommand = new DelegateCommand(Print);
            SaveToFileCommand = new DelegateCommand(SaveToFile);
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // The loading step comes from outside through BackendOperationAction and runs on each
            // view load with this dialog's message bridge. When it is null nothing is fetched and
            // the list stays empty.
            BackendOperationAction?.Invoke(MessageBridge);
        }

        /// <summary>
        /// Се дефинираат правилата за валидирање
        /// </summary>
        protected override void DefineValidationRules()
        {
        }

        /// <summary>
        /// Ја извршува логиката за снимање во датотека
        /// </summary>
        /// <param name="obj">Дополнителни параметри</param>
        private async void SaveToFile(object obj)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog { Filter = "XML|*.xml", FileName = "Weighings.xml" };
            if (dialog.ShowDialog() != true) return;
            await _weighingReportService.SaveWeighingListAsync(Weighings.ToList(), NetSum, FromDate, ToDate, dialog.FileName);
        }

        /// <summary>
        /// Ја извршува логиката за печатење
        /// </summary>
        /// <param name="obj">Дополнителни параметри</param>
        private async void Print(object obj)
        {
            // ToList copies the items at this moment, so changes to Weighings during printing do
            // not reach the report. NetSum, FromDate and ToDate are passed as they are, with no
            // checks. Because the method is async void, an exception here reaches no caller.
            await _weighingReportService.PrintWeighingListAsync(Weighings.ToList(), NetSum, FromDate, ToDate);
        }

        #endregion
    }
}
