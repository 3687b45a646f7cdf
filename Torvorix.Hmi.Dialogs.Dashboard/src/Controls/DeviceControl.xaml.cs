/*
 * A WPF user control that shows one weighing device and passes the operator's actions on to
 * commands that the host binds. The auto-mode flag, traffic state, barrier state and device info
 * are dependency properties, so the host's view model can drive them. The first three bind two-way
 * by default and write back on every change. The click handlers do no device work of their own:
 * each hands the device Id to the matching bound command. The toggle handler instead builds a
 * DeviceModeModel from the switch's check state. The owner of each command decides what happens.
 */
namespace Torvorix.Hmi.Dialogs.Dashboard.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using Common.Services;
    using Torvorix.Devices.IOController.Interfaces;
    using Torvorix.Frontend.Notifications.Enums;
    using Torvorix.Hmi.Dialogs.Common;
    using Torvorix.Hmi.Dialogs.Dashboard.Models;

    /// <summary>
    ///     Interaction logic for DeviceControl.xaml
    /// </summary>
    public partial class DeviceControl : UserControl
    {
        /// <summary>
        /// Defaults to true, and the PropertyChanged trigger pushes each toggle back to the bound
        /// source at once rather than when focus is lost.
        /// </summary>
        public static readonly DependencyProperty AutoModeEnabledProperty =
            DependencyProperty.Register(
                "AutoModeEnabled",
                typeof(bool),
                typeof(DeviceControl),
                new FrameworkPropertyMetadata
                {
                    BindsTwoWayByDefault = true,
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                    DefaultValue = true
                });

        /// <summary>
        /// No DefaultValue is given, so an unbound control holds null, meaning no known traffic
        /// state.
        /// </summary>
        public static readonly DependencyProperty TrafficStateProperty =
            DependencyProperty.Register(
                "TrafficState",
                typeof(TrafficState?),
                typeof(DeviceControl),
                new FrameworkPropertyMetadata
                {
                    BindsTwoWayByDefault = true,
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

        /// <summary>
        /// Like the traffic state, this starts as null until a binding supplies a barrier state.
        /// </summary>
        public static readonly DependencyProperty BarrierStateProperty =
            DependencyProperty.Register(
                "BarrierState",
                typeof(BarrierState?),
                typeof(DeviceControl),
                new FrameworkPropertyMetadata
                {
                    BindsTwoWayByDefault = true,
                    DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                });

        /// <summary>
        /// WPF shares one default object across every instance that has no value of its own: a
        /// disconnected device with an empty measurement. Because of it, the handlers below can
        /// read Id before any binding arrives. They dereference the property without a null check,
        /// so it must not be set to null.
        /// </summary>
        public static readonly DependencyProperty WeighingDeviceInfoProperty = DependencyProperty.Register(
            "WeighingDeviceInfo",
            typeof(WeighingDeviceInfo),
            typeof(DeviceControl),
            new PropertyMetadata(new WeighingDeviceInfo { DeviceStatus = WeighingDeviceStatus.Disconnected, MeasuredValue = new UnitOfMeasurement() }));

        /// <summary>
        /// All five command properties default to null, and the handlers call them through ?., so
        /// an unbound command turns its click into a no-op.
        /// </summary>
        public static readonly DependencyProperty RaiseBarrierUpCommandProperty = DependencyProperty.Register(
            "RaiseBarrierUpCommand",
            typeof(ICommand),
            typeof(DeviceControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty LeaveBarrierDownCommandProperty = DependencyProperty.Register(
            "LeaveBarrierDownCommand",
            typeof(ICommand),
            typeof(DeviceControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty TurnGreenLightCommandProperty = DependencyProperty.Register(
            "TurnGreenLightCommand",
            typeof(ICommand),
            typeof(DeviceControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty TurnRedLightCommandProperty = DependencyProperty.Register(
            "TurnRedLightCommand",
            typeof(ICommand),
            typeof(DeviceControl),
            new PropertyMetadata(null));

        public static readonly DependencyProperty CheckChangedCommandProperty = DependencyProperty.Register(
            "CheckChangedCommand",
            typeof(ICommand),
            typeof(DeviceControl),
            new PropertyMetadata(null));

        public DeviceControl()
        {
            // Builds the markup's element tree, including ToggleSwitch, which CheckChanged reads
            // directly.
            this.InitializeComponent();
        }

        /// <summary>
        /// WPF bindings call GetValue and SetValue without going through these wrappers, so logic
        /// added to a setter would not run on bound updates.
        /// </summary>
        public bool AutoModeEnabled
        {
            get => (bool)this.GetValue(AutoModeEnabledProperty);
            set => this.SetValue(AutoModeEnabledProperty, value);
        }

        public TrafficState? TrafficState
        {
            get => (TrafficState?)this.GetValue(TrafficStateProperty);
            set => this.SetValue(TrafficStateProperty, value);
        }

        public BarrierState? BarrierState
        {
            get => (BarrierState?)this.GetValue(BarrierStateProperty);
            set => this.SetValue(BarrierStateProperty, value);
        }

        public WeighingDeviceInfo WeighingDeviceInfo
        {
            get => (WeighingDeviceInfo)this.GetValue(WeighingDeviceInfoProperty);
            set => this.SetValue(WeighingDeviceInfoProperty, value);
        }

        public ICommand RaiseBarrierUpCommand
        {
            get => (ICommand)this.GetValue(RaiseBarrierUpCommandProperty);
            set => this.SetValue(RaiseBarrierUpCommandProperty, value);
        }

        public ICommand LeaveBarrierDownCommand
        {
            get => (ICommand)this.GetValue(LeaveBarrierDownCommandProperty);
            set => this.SetValue(LeaveBarrierDownCommandProperty, value);
        }

        public ICommand TurnGreenLightCommand
        {
            get => (ICommand)this.GetValue(TurnGreenLightCommandProperty);
            set => this.SetValue(TurnGreenLightCommandProperty, value);
        }

        public ICommand TurnRedLightCommand
        {
            get => (ICommand)this.GetValue(TurnRedLightCommandProperty);
            set => this.SetValue(TurnRedLightCommandProperty, value);
        }

        public ICommand CheckChangedCommand
        {
            get => (ICommand)this.GetValue(CheckChangedCommandProperty);
            set => this.SetValue(CheckChangedCommandProperty, value);
        }

        /// <summary>
        /// These four handlers each pass only the device Id as the command parameter, so one
        /// command shared by several DeviceControls can tell which device was clicked.
        /// </summary>
        private void RaiseBarrierUp(object sender, RoutedEventArgs e)
        {
            this.RaiseBarrierUpCommand?.Execute(this.WeighingDeviceInfo.Id);
        }

        private void LeaveBarrierDown(object sender, RoutedEventArgs e)
        {
            this.LeaveBarrierDownCommand?.Execute(this.WeighingDeviceInfo.Id);
        }

        private void SetGreenLight(object sender, RoutedEventArgs e)
        {
            this.TurnGreenLightCommand?.Execute(this.WeighingDeviceInfo.Id);
        }

        private void SetRedLight(object sender, RoutedEventArgs e)
        {
            this.TurnRedLightCommand?.Execute(this.WeighingDeviceInfo.Id);
        }

        /// <summary>
        /// Reads the switch itself rather than AutoModeEnabled, so the command gets the state the
        /// user just produced.
        /// </summary>
        private void CheckChanged(object sender, EventArgs e)
        {
            // A checked switch yields AutoModeEnabled true. Unchecked or indeterminate (null)
            // yields false through GetValueOrDefault.
            var model = new DeviceModeModel
                            {
                                AutoModeEnabled = this.ToggleSwitch.IsChecked.GetValueOrDefault(),
                                DeviceId = this.WeighingDeviceInfo.Id
                            };
            this.CheckChangedCommand?.Execute(model);
        }
    }
}
