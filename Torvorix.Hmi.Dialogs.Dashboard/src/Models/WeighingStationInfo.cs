/*
 * An observable model for one weighing station: device info, three camera previews, traffic and
 * barrier state, and a state-machine flag. Assigning a new IsStateMachineActive runs
 * OnIsStateMachineActiveChanged before PropertyChanged. That handler asks the dashboard service to
 * switch the device's auto mode, and if the service refuses it puts the flag back. The handler and
 * constructor share _lastSentStateMachineValue to avoid redundant or echoed service calls. With
 * the parameterless constructor there is no service, and the flag is just a property.
 */
namespace Torvorix.Hmi.Dialogs.Dashboard.Models
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using Torvorix.Devices.IOController.Interfaces;
    using Torvorix.Hmi.Dialogs.Common.Services;
    using Services;

    public class WeighingStationInfo : INotifyPropertyChanged
    {
        private readonly IDashboardService _dashboardService;
        /// <summary>
        /// Starts from the constructor argument while isStateMachineActive starts false. For
        /// example, construction with true, then a binding that sets the flag to true, finds the
        /// values equal and sends nothing.
        /// </summary>
        private bool _lastSentStateMachineValue;
        private WeighingDeviceInfo deviceInfo;
        private CameraPreviewModel camera1Preview;
        private CameraPreviewModel camera2Preview;
        private CameraPreviewModel camera3Preview;
        private bool isStateMachineActive;
        private TrafficState? trafficState;
        private BarrierState? barrierState;

        /// <summary>
        /// Leaves _dashboardService null, so changing the flag updates only the property.
        /// </summary>
        public WeighingStationInfo()
        {
        }

        public WeighingStationInfo(IDashboardService dashboardService, bool stateMachineActive)
        {
            _dashboardService = dashboardService;
            _lastSentStateMachineValue = stateMachineActive;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public WeighingDeviceInfo DeviceInfo { get => this.deviceInfo; set => this.Set(ref this.deviceInfo, value); }

        public CameraPreviewModel Camera1Preview { get => this.camera1Preview; set => this.Set(ref this.camera1Preview, value); }

        public CameraPreviewModel Camera2Preview { get => this.camera2Preview; set => this.Set(ref this.camera2Preview, value); }

        public CameraPreviewModel Camera3Preview { get => this.camera3Preview; set => this.Set(ref this.camera3Preview, value); }

        /// <summary>
        /// The handler runs before PropertyChanged, with the field already holding the new value.
        /// </summary>
        public bool IsStateMachineActive { get => this.isStateMachineActive; set => this.SetAndExecute(ref this.isStateMachineActive, value, this.OnIsStateMachineActiveChanged); }

        public TrafficState? TrafficState { get => this.trafficState; set => this.Set(ref this.trafficState, value); }

        public BarrierState? BarrierState { get => this.barrierState; set => this.Set(ref this.barrierState, value); }

        /// <summary>
        /// Being async void, it returns to the setter at the first await that does not complete at
        /// once. PropertyChanged for the new value may then be raised before the service answers.
        /// </summary>
        public async void OnIsStateMachineActiveChanged()
        {
            if (_dashboardService == null)
            {
                return;
            }

            // Skips the call when the value equals the one last sent, given at construction or kept
            // after a refusal, for example when binding pushes the initial state back in.
            if (IsStateMachineActive == _lastSentStateMachineValue)
            {
                return;
            }

            var autoModeEnabled = IsStateMachineActive;
            // Recorded before the await, so assigning the same value again while the call is
            // pending sends nothing.
            _lastSentStateMachineValue = autoModeEnabled;
            // DeviceInfo must be set before the flag changes whenever a service is present.
            if (!await _dashboardService.ChangeAutoMode(DeviceInfo.Id, autoModeEnabled))
            {
                // Refused: the device keeps its mode, and so does the switch, without sending it.
                _lastSentStateMachineValue = !autoModeEnabled;
                // This assignment re-enters the handler. Because _lastSentStateMachineValue now
                // equals the reverted value, the nested call stops at the equality check. Example:
                // the user turns the flag on and is refused, so last and flag both become false,
                // the nested call returns, and PropertyChanged moves the switch back.
                IsStateMachineActive = !autoModeEnabled;
            }
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            this.RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Unlike Set, calls onChanged between storing the value and notifying. A callback that
        /// assigns the same property again raises its own notification first.
        /// </summary>
        private void SetAndExecute<T>(ref T field, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            onChanged();
            this.RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
    }
}
