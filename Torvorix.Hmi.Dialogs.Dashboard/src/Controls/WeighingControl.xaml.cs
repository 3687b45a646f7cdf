/*
 * Shows one weighing device and keeps a sound on/off flag that is passed into the child
 * SoundButton element declared in the XAML. Both values are dependency properties. The sound flag
 * binds two-way by default and hands each change to the button through a static callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Torvorix.Frontend.Notifications.Enums;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Hmi.Dialogs.Common.Services;

namespace Torvorix.Hmi.Dialogs.Dashboard.Controls
{
    /// <summary>
    /// Interaction logic for WeighingControl.xaml
    /// </summary>
    public partial class WeighingControl : UserControl
    {
        /// <summary>
        /// Unless a value is set, every WeighingControl reads this one default WeighingDeviceInfo
        /// object, which is built once here as online with an empty measurement.
        /// </summary>
        public static readonly DependencyProperty WeighingDeviceInfoProperty = DependencyProperty.Register("WeighingDeviceInfo", typeof (WeighingDeviceInfo), typeof (WeighingControl), new PropertyMetadata(new WeighingDeviceInfo
        {
            DeviceStatus = WeighingDeviceStatus.Online,
            MeasuredValue = new UnitOfMeasurement()
        }));
        /// <summary>
        /// Defaults to true and writes back to its source on each change. WPF does not run the
        /// callback for the default value, so SoundButton only follows this flag once the property
        /// actually changes.
        /// </summary>
        public static readonly DependencyProperty SoundEnabledProperty = DependencyProperty.Register("SoundEnabled", typeof(bool), typeof(WeighingControl), new FrameworkPropertyMetadata(true, PropertyChangedCallback) { BindsTwoWayByDefault = true, DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

        public WeighingControl()
        {
            InitializeComponent();
        }

        public WeighingDeviceInfo WeighingDeviceInfo
        {
            get { return (WeighingDeviceInfo) GetValue(WeighingDeviceInfoProperty); }
            set { SetValue(WeighingDeviceInfoProperty, value); }
        }

        public bool SoundEnabled
        {
            get { return (bool)GetValue(SoundEnabledProperty); }
            set { SetValue(SoundEnabledProperty, value); }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var weighingControl = d as WeighingControl;
            if (weighingControl == null)
                return;

            weighingControl.SoundButton.SoundEnabled = (bool) e.NewValue;
        }
    }
}
