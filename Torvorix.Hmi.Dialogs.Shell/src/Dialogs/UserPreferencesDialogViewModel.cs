/*
 * Presents the user preferences in a modal dialog and turns the user's choices back into one
 * configuration object. When the view loads, four option lists are filled with every value of
 * their enum, and each list's selection is set to the entry that matches the configuration held by
 * the preferences service. The stored threshold is copied in as text. Each selection or threshold
 * setter also raises a change for SelectedConfiguration, whose getter builds a fresh
 * UserPreferencesConfiguration from the current values. The option lists must be loaded before
 * that getter is read, because it reads the Enum of each selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Core.Communication;
using Torvorix.Hmi.Core.Extensions;
using Torvorix.Hmi.Core.Services;
using Torvorix.Hmi.Dialogs.Common.Configuration;
using Torvorix.Hmi.Dialogs.Common.Enum;
using Torvorix.Localization;
using MahApps.Metro.Controls.Dialogs;

namespace Torvorix.Hmi.Dialogs.Shell.Dialogs
{
    /// <summary>
    /// Моделот кој ја извршува логиката за прозорецот UserPreferencesDialogView
    /// </summary>
    public class UserPreferencesDialogViewModel : ModalViewModelBase<UserPreferencesDialogViewModel>
    {
        #region Private members

        /// <summary>
        /// Поставките за кориснички интерфејс
        /// </summary>
        private readonly IUserPreferencesService _userPreferencesService;

        /// <summary>
        /// Holds the resource key that the constructor sets. The setter compares by ordinal value,
        /// so assigning the same key raises no notification.
        /// </summary>
        private string _dialogNameKey;
        private ObservableCollectionEx<LocalizedEnum> _weightUnits;
        private LocalizedEnum _selectedWeightUnit;
        private ObservableCollectionEx<LocalizedEnum> _cameraPictureOnPrintoutOptions;
        private LocalizedEnum _selectedCameraPictureOnPrintoutOption;
        private ObservableCollectionEx<LocalizedEnum> _printAfterWeighingMeasurementOptions;
        private LocalizedEnum _selectedPrintAfterWeighingMeasurementOption;
        /// <summary>
        /// The threshold is kept as the raw text the user typed, so the validation rules can check
        /// it before SelectedConfiguration parses it into a decimal.
        /// </summary>
        private string _weighingThreshold;
        private ObservableCollectionEx<LocalizedEnum> _doubleCopyOptions;
        private LocalizedEnum _selectedDoubleCopyOption;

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
                // An ordinal comparison means keys that differ only in case count as different and
                // do raise a notification.
                if (string.Equals(_dialogNameKey, value, StringComparison.Ordinal)) return;
                _dialogNameKey = value;
                OnPropertyChanged(() => DialogNameKey);
            }
        }

        /// <summary>
        /// Листата од поддржани единици
        /// </summary>
        public ObservableCollectionEx<LocalizedEnum> WeightUnits
        {
            get => _weightUnits;
            set
            {
                // Compares the collection reference, so assigning the same instance again raises
                // nothing.
                if (Equals(_weightUnits, value)) return;
                _weightUnits = value;
                OnPropertyChanged(() => WeightUnits);
            }
        }

        /// <summary>
        /// Тренутно селектирана единица
        /// </summary>
        public LocalizedEnum SelectedWeightUnit
        {
            get => _selectedWeightUnit;
            set
            {
                if (Equals(_selectedWeightUnit, value)) return;
                _selectedWeightUnit = value;
                // SelectedConfiguration is derived from every selection, so any change to a
                // selection also tells its bindings to read it again. That notification is raised
                // before the one for the property itself.
                OnPropertyChanged(() => SelectedConfiguration);
                OnPropertyChanged(() => SelectedWeightUnit);
            }
        }

        /// <summary>
        /// Листата опции за слика од камера на печатениот извештај
        /// </summary>
        public ObservableCollectionEx<LocalizedEnum> CameraPictureOnPrintoutOptions
        {
            get => _cameraPictureOnPrintoutOptions;
            set
            {
                if (Equals(_cameraPictureOnPrintoutOptions, value)) return;
                _cameraPictureOnPrintoutOptions = value;
                OnPropertyChanged(() => CameraPictureOnPrintoutOptions);
            }
        }

        /// <summary>
        /// Тренутно селектирана опција за печатење на слика од камерата на печатениот извештај
        /// </summary>
        public LocalizedEnum SelectedCameraPictureOnPrintoutOption
        {
            get => _selectedCameraPictureOnPrintoutOption;
            set
            {
                if (Equals(_selectedCameraPictureOnPrintoutOption, value)) return;
                _selectedCameraPictureOnPrintoutOption = value;
                // As with the weight unit, changing this selection also marks the composed
                // SelectedConfiguration as changed.
                OnPropertyChanged(() => SelectedConfiguration);
                OnPropertyChanged(() => SelectedCameraPictureOnPrintoutOption);
            }
        }

        /// <summary>
        /// Листата опции за печатење на извештај после извршено мерење
        /// </summary>
        public ObservableCollectionEx<LocalizedEnum> PrintAfterWeighingMeasurementOptions
        {
            get => _printAfterWeighingMeasurementOptions;
            set
            {
                if (Equals(_printAfterWeighingMeasurementOptions, value)) return;
                _printAfterWeighingMeasurementOptions = value;
                OnPropertyChanged(() => PrintAfterWeighingMeasurementOptions);
            }
        }

        /// <summary>
        /// Тренутно селектирана опција за печатење на извештај после извршено мерење
        /// </summary>
        public LocalizedEnum SelectedPrintAfterWeighingMeasurementOption
        {
            get => _selectedPrintAfterWeighingMeasurementOption;
            set
            {
                if (Equals(_selectedPrintAfterWeighingMeasurementOption, value)) return;
                _selectedPrintAfterWeighingMeasurementOption = value;
                // Changing this selection also marks SelectedConfiguration as changed, so the
                // composed value follows it.
                OnPropertyChanged(() => SelectedConfiguration);
                OnPropertyChanged(() => SelectedPrintAfterWeighingMeasurementOption);
            }
        }

        /// <summary>
        /// Прагот за претежење
        /// </summary>
        public string WeighingThreshold
        {
            get => _weighingThreshold;
            set
            {
                if (string.Equals(_weighingThreshold, value, StringComparison.Ordinal)) return;
                _weighingThreshold = value;
                // Threshold edits also notify SelectedConfiguration. A reader of that property at
                // this point runs decimal.Parse on text that may not yet pass validation.
                OnPropertyChanged(() => SelectedConfiguration);
                OnPropertyChanged(() => WeighingThreshold);
            }
        }

        /// <summary>
        /// Листата опции за двојна копија
        /// </summary>
        public ObservableCollectionEx<LocalizedEnum> DoubleCopyOptions
        {
            get => _doubleCopyOptions;
            set
            {
                if (Equals(_doubleCopyOptions, value)) return;
                _doubleCopyOptions = value;
                OnPropertyChanged(() => DoubleCopyOptions);
            }
        }

        /// <summary>
        /// Тренутно селектирана опција за двојна копија
        /// </summary>
        public LocalizedEnum SelectedDoubleCopyOption
        {
            get => _selectedDoubleCopyOption;
            set
            {
                if (Equals(_selectedDoubleCopyOption, value)) return;
                _selectedDoubleCopyOption = value;
                // This is the last of the selections whose change also notifies
                // SelectedConfiguration.
                OnPropertyChanged(() => SelectedConfiguration);
                OnPropertyChanged(() => SelectedDoubleCopyOption);
            }
        }

        /// <summary>
        /// Моменталната селекција на сите кориснички поставки
        /// </summary>
        public UserPreferencesConfiguration SelectedConfiguration
        {
            get
            {
                // A new object is built on every read, so changing it does not write back to this
                // view model. Each Enum is cast back to its own enum type. decimal.Parse uses the
                // current culture, as does the ToString in OnViewLoaded, so a value such as 12.5
                // survives the round trip. Text such as "abc" makes the parse throw.
                return new UserPreferencesConfiguration
                {
                    UnitType = (UnitType)SelectedWeightUnit.Enum,
                    IncludeImagesOnPrintouts = (YesNo)SelectedCameraPictureOnPrintoutOption.Enum,
                    PrintWeighingReceiptAfterMeasurement = (YesNoAsk)SelectedPrintAfterWeighingMeasurementOption.Enum,
                    WeighingThreshold = decimal.Parse(WeighingThreshold),
                    DoubleCopy = (YesNo)SelectedDoubleCopyOption.Enum
                };
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Креира нова инстанца од тип UserPreferencesDialogViewModel
        /// </summary>
        /// <param name="dialogService">Дијалог сервис</param>
        /// <param name="asyncProgressService">Сервис за прогрес индикатор</param>
        /// <param name="messageBuilder">Градител на комуникациски пораки</param>
        /// <param name="messageBridge">Мост кон бекендот</param>
        /// <param name="userPreferencesService">Сервис за работа со кориснички поставки</param>
        /// <param name="clientInfo">Информации за клиентот</param>
        public UserPreferencesDialogViewModel(IDialogService dialogService, IAsyncProgressService asyncProgressService,
            IMessageBuilder messageBuilder, IFrontendMessageBridge messageBridge,
            IUserPreferencesService userPreferencesService, ClientInfo clientInfo)
            : base(dialogService, asyncProgressService, messageBuilder, messageBridge, clientInfo)
        {
            // The four collections are created once, here. The Load methods clear and refill these
            // same instances instead of replacing them, so bindings to the lists stay attached.
            _userPreferencesService = userPreferencesService;
            DialogNameKey = "UserPreferencesDialogTitle";
            WeightUnits = new ObservableCollectionEx<LocalizedEnum>();
            CameraPictureOnPrintoutOptions = new ObservableCollectionEx<LocalizedEnum>();
            PrintAfterWeighingMeasurementOptions = new ObservableCollectionEx<LocalizedEnum>();
            DoubleCopyOptions = new ObservableCollectionEx<LocalizedEnum>();
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Each Load method also sets its selection from the service's Configuration. The
            // threshold is copied last, after all four lists are filled.
            LoadWeightUnits();
            LoadPrintAfterWeighingMeasurementOptions();
            LoadCameraPictureOnPrintoutOptions();
            LoadDoubleCopyOptions();
            // Formats the stored decimal with the current culture, so the text matches what
            // decimal.Parse expects when SelectedConfiguration is read.
            WeighingThreshold = _userPreferencesService.Configuration.WeighingThreshold.ToString();
        }

        /// <summary>  
        /// Се вчитуваат опициите за видот на единицата  
        /// </summary>  
        private void LoadWeightUnits()
        {
            // Enum.GetValues returns every declared UnitType, ordered by underlying value. The
            // Select is deferred and runs inside AddRange, which wraps each value in a new
            // LocalizedEnum.
            var items = ((UnitType[])Enum.GetValues(typeof(UnitType)))
                .Select(c => new LocalizedEnum { Enum = c });
            WeightUnits.Clear();
            WeightUnits.AddRange(items);
            // FirstOrDefault returns null if the stored unit matches no listed value. In that case
            // nothing is selected, and the Enum read in SelectedConfiguration has no object to act
            // on.
            SelectedWeightUnit = WeightUnits.FirstOrDefault(c => (UnitType)c.Enum == _userPreferencesService.Configuration.UnitType);
        }

        /// <summary>
        /// Се вчитуваат опициите за печатење на слика од камерата на печатениот извештај
        /// </summary>
        private void LoadCameraPictureOnPrintoutOptions()
        {
            // This list gets its own LocalizedEnum instances, although DoubleCopyOptions wraps the
            // same YesNo values. Selecting an entry here therefore never matches an entry in the
            // other list by reference.
            var items = ((YesNo[])Enum.GetValues(typeof(YesNo)))
                .Select(c => new LocalizedEnum { Enum = c });
            CameraPictureOnPrintoutOptions.Clear();
            CameraPictureOnPrintoutOptions.AddRange(items);
            // The selection is the entry whose YesNo equals IncludeImagesOnPrintouts. It is null
            // when no entry matches.
            SelectedCameraPictureOnPrintoutOption = CameraPictureOnPrintoutOptions.FirstOrDefault(c => (YesNo)c.Enum == _userPreferencesService.Configuration.IncludeImagesOnPrintouts);
        }

        /// <summary>
        /// Се вчитуваат опициите за печатење на извештај после извршено мерење
        /// </summary>
        private void LoadPrintAfterWeighingMeasurementOptions()
        {
            // YesNoAsk gives this list its own set of values, which is the only difference from
            // the two YesNo lists.
            var items = ((YesNoAsk[])Enum.GetValues(typeof(YesNoAsk)))
                .Select(c => new LocalizedEnum { Enum = c });
            PrintAfterWeighingMeasurementOptions.Clear();
            PrintAfterWeighingMeasurementOptions.AddRange(items);
            // The entry matching PrintWeighingReceiptAfterMeasurement becomes the selection. It is
            // null when none matches.
            SelectedPrintAfterWeighingMeasurementOption = PrintAfterWeighingMeasurementOptions.FirstOrDefault(c => (YesNoAsk)c.Enum == _userPreferencesService.Configuration.PrintWeighingReceiptAfterMeasurement);
        }

        /// <summary>
        /// Се вчитуваат опициите за двојна копија
        /// </summary>
        private void LoadDoubleCopyOptions()
        {
            // The same YesNo values as the camera picture list are wrapped again here as separate
            // instances.
            var items = ((YesNo[])Enum.GetValues(typeof(YesNo)))
                .Select(c => new LocalizedEnum { Enum = c });
            DoubleCopyOptions.Clear();
            DoubleCopyOptions.AddRange(items);
            // The selection comes from the stored DoubleCopy value. It is null if that value is
            // not among the listed values.
            SelectedDoubleCopyOption = DoubleCopyOptions.FirstOrDefault(c => (YesNo)c.Enum == _userPreferencesService.Configuration.DoubleCopy);
        }

        /// <summary>
        /// Се дефинираат правилата за валидирање
        /// </summary>
        protected override void DefineValidationRules()
        {
            // Both rules apply to WeighingThreshold. This one sets the InvalidNumber message key
            // when the text is not a decimal. For example, "abc" fails it.
            InvalidateProperty(() => WeighingThreshold)
                .When(() => !IsDecimal(WeighingThreshold))
                .WithMessageKey("InvalidNumber")
                .ButIgnoreOnLoad();

            // This one sets MustBeGreaterOrEqualThan with the argument 0. For example, "-5" parses
            // as a decimal but fails here, while "0" passes. Empty text is excluded from this rule
            // by the IsNullOrEmpty check.
            InvalidateProperty(() => WeighingThreshold)
                .When(() => !IsGreaterOrEqualThan(WeighingThreshold, 0) && !string.IsNullOrEmpty(WeighingThreshold))
                .WithMessageKey("MustBeGreaterOrEqualThan", 0)
                .ButIgnoreOnLoad();
        }

        #endregion
    }
}
