/*
 * Base for dialog view models. It holds the services a dialog uses to reach the server and
 * supplies submit and cancel commands. It also evaluates the validation rules that subclasses
 * declare in DefineValidationRules through InvalidateProperty. WPF bindings read the indexer for
 * each property and Error for the whole dialog, and both evaluate the rules at read time.
 * NotifyOfPropertyChange counts changes per property. This count lets a rule marked
 * ButIgnoreOnLoad stay silent until the property changes after its first notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Input;
using Caliburn.Micro;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Hmi.Core.Commands;
using Torvorix.Hmi.Core.Communication;
using Torvorix.Hmi.Core.Extensions;
using Torvorix.Hmi.Core.Services;
using Torvorix.Localization;

namespace Torvorix.Hmi.Core
{
    /// <summary>
    /// A dialog's view model: its title key, its way to the server and validation rules reported
    /// through IDataErrorInfo.
    /// </summary>
    public abstract class ModalViewModelBase<T> : Screen, IDataErrorInfo where T : ModalViewModelBase<T>
    {
        private static readonly LocalizationManager<Localization.Common.Common> Localizer = new LocalizationManager<Localization.Common.Common>();
        private readonly List<ValidationRule> _rules = new List<ValidationRule>();
        private readonly Dictionary<string, int> _changeCounts = new Dictionary<string, int>();

        protected ModalViewModelBase(IDialogService dialogService, IAsyncProgressService asyncProgressService,
            IMessageBuilder messageBuilder, IFrontendMessageBridge messageBridge, ClientInfo clientInfo)
        {
            DialogService = dialogService;
            AsyncProgressService = asyncProgressService;
            MessageBuilder = messageBuilder;
            MessageBridge = messageBridge;
            ClientInfo = clientInfo;
            // When Error is not empty, the click does nothing and the dialog stays open.
            SubmitCommand = new DelegateCommand(async _ =>
            {
                if (string.IsNullOrEmpty(Error))
                {
                    await TryCloseAsync(true);
                }
            });
            CancelCommand = new DelegateCommand(async _ => await TryCloseAsync(false));
            // Called from the base constructor, so the subclass override runs before the
            // subclass's own constructor body. Rule conditions are lambdas evaluated later, so
            // they see the subclass's fields at check time.
            DefineValidationRules();
        }

        /// <summary>
        /// Closes the dialog with true while no rule is broken.
        /// </summary>
        public ICommand SubmitCommand { get; }

        public ICommand CancelCommand { get; }

        public abstract string DialogNameKey { get; set; }

        public IFrontendMessageBridge MessageBridge { get; }

        protected IDialogService DialogService { get; }

        protected IAsyncProgressService AsyncProgressService { get; }

        protected IMessageBuilder MessageBuilder { get; }

        protected ClientInfo ClientInfo { get; }

        /// <summary>
        /// Each rule asks for its property's first broken message, so a property with two rules is
        /// asked twice. Distinct removes the repeat. The result is empty when nothing is broken.
        /// </summary>
        public string Error => string.Join(Environment.NewLine, _rules.Select(r => this[r.PropertyName]).Where(m => m != null).Distinct());

        /// <summary>
        /// The message of the first rule that the property breaks, or null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                int changes;
                // A property that was never notified counts zero changes.
                _changeCounts.TryGetValue(columnName, out changes);
                // Rules are checked in declaration order, and only the first broken one counts. A
                // ButIgnoreOnLoad rule needs more than one change: the loaded value gives a count
                // of 1 and the first user edit gives 2.
                var rule = _rules.FirstOrDefault(r => r.PropertyName == columnName && (!r.IgnoreOnLoad || changes > 1) && r.Condition());
                // The localized text is a composite format string, filled with the rule's Args
                // using the current culture.
                return rule == null ? null : string.Format(CultureInfo.CurrentCulture, Localizer.Localize(rule.MessageKey), rule.Args);
            }
        }

        /// <summary>
        /// Counts the changes of each property; the first one is its loaded value.
        /// </summary>
        public override void NotifyOfPropertyChange(string propertyName = null)
        {
            // A null name, meaning all properties, is not counted.
            if (propertyName != null)
            {
                int changes;
                _changeCounts.TryGetValue(propertyName, out changes);
                _changeCounts[propertyName] = changes + 1;
            }

            base.NotifyOfPropertyChange(propertyName);
        }

        /// <summary>
        /// Lets subclasses name the property by a lambda such as () =&gt; Weight instead of a
        /// string.
        /// </summary>
        protected void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyOfPropertyChange(property.GetPropertyName());
        }

        protected abstract void DefineValidationRules();

        /// <summary>
        /// Starts a rule on the property: When names the broken condition, WithMessageKey the text.
        /// </summary>
        protected ValidationRule InvalidateProperty<TProperty>(Expression<Func<TProperty>> property)
        {
            // The rule is added at once and kept for the view model's lifetime; rules are never
            // removed.
            var rule = new ValidationRule(property.GetPropertyName());
            _rules.Add(rule);
            return rule;
        }

        /// <summary>
        /// Parses with the current culture's separators. NumberStyles.Number allows a sign,
        /// thousands separators and a decimal point, but no currency symbol or exponent.
        /// </summary>
        protected static bool IsDecimal(string text)
        {
            decimal value;
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value);
        }

        /// <summary>
        /// False for text that doesn't parse, so an empty field fails this check too.
        /// </summary>
        protected static bool IsGreaterOrEqualThan(string text, decimal minimum)
        {
            decimal value;
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out value) && value >= minimum;
        }
    }

    public class ValidationRule
    {
        public ValidationRule(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; }

        /// <summary>
        /// The default never fires, so a rule without When never reports.
        /// </summary>
        public Func<bool> Condition { get; private set; } = () => false;

        public string MessageKey { get; private set; }

        public object[] Args { get; private set; }

        /// <summary>
        /// The rule is not reported for the value the property got on load.
        /// </summary>
        public bool IgnoreOnLoad { get; private set; }

        public ValidationRule When(Func<bool> condition)
        {
            Condition = condition;
            return this;
        }

        /// <summary>
        /// Args fill the placeholders of the localized message.
        /// </summary>
        public ValidationRule WithMessageKey(string messageKey, params object[] args)
        {
            MessageKey = messageKey;
            Args = args;
            return this;
        }

        public ValidationRule ButIgnoreOnLoad()
        {
            IgnoreOnLoad = true;
            return this;
        }
    }
}
