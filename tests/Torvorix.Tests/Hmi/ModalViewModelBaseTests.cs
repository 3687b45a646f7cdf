/*
 * Tests the validation of ModalViewModelBase through a small dialog with one text property and two
 * rules. Messages are read through the indexer and through the Error property.
 */
using System.Globalization;
using System.Threading;
using Torvorix.Hmi.Core;
using Xunit;

namespace Torvorix.Tests.Hmi
{
    public class ModalViewModelBaseTests
    {
        private class ThresholdDialogViewModel : ModalViewModelBase<ThresholdDialogViewModel>
        {
            private string _threshold;

            /// <summary>
            /// All five base dependencies are null, and this test only uses validation.
            /// </summary>
            public ThresholdDialogViewModel() : base(null, null, null, null, null)
            {
            }

            public override string DialogNameKey { get; set; }

            public string Threshold
            {
                get => _threshold;
                set
                {
                    _threshold = value;
                    OnPropertyChanged(() => Threshold);
                }
            }

            protected override void DefineValidationRules()
            {
                // Rules are checked in the order they are declared, and only the first broken one
                // is reported. Empty text fails IsDecimal, while the range rule leaves empty text
                // alone.
                InvalidateProperty(() => Threshold)
                    .When(() => !IsDecimal(Threshold))
                    .WithMessageKey("InvalidNumber")
                    .ButIgnoreOnLoad();

                InvalidateProperty(() => Threshold)
                    .When(() => !IsGreaterOrEqualThan(Threshold, 0) && !string.IsNullOrEmpty(Threshold))
                    .WithMessageKey("MustBeGreaterOrEqualThan", 0)
                    .ButIgnoreOnLoad();
            }
        }

        [Fact]
        public void RulesReportTheFirstBrokenRuleButNotTheLoadedValue()
        {
            // Invariant culture makes "-2.5" and "12.5" parse with a dot and picks the English
            // messages compared below.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
            // The value set in the initializer counts as loaded, so ButIgnoreOnLoad keeps "abc"
            // from reporting an error here.
            var dialog = new ThresholdDialogViewModel { Threshold = "abc" };
            Assert.Null(dialog["Threshold"]);

            dialog.Threshold = "";
            Assert.Equal("The value is not a number.", dialog["Threshold"]);

            dialog.Threshold = "abc";
            Assert.Equal("The value is not a number.", dialog["Threshold"]);

            dialog.Threshold = "-2.5";
            Assert.Equal("The value must be greater than or equal to 0.", dialog["Threshold"]);
            // Error repeats the broken rule's message, and once all rules pass it is an empty
            // string, not null.
            Assert.Equal("The value must be greater than or equal to 0.", dialog.Error);

            dialog.Threshold = "12.5";
            Assert.Null(dialog["Threshold"]);
            Assert.Equal(string.Empty, dialog.Error);
        }
    }
}
