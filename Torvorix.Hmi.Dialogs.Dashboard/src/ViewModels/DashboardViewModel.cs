/*
 * Shows one station per configured scale and keeps it current from the dashboard service.
 * OnInitializeAsync builds the stations, asks the server whether each scale's state machine runs,
 * and takes up to three active cameras per scale. It then requests the output states and starts a
 * one-second preview timer. Service events are marshalled to the UI thread before they touch
 * stations. Events for device ids without a station are dropped, including any that come before
 * initialization has added that station.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Caliburn.Micro;
using Torvorix.Configuration.Devices;
using Torvorix.Configuration.Devices.Connection;
using Torvorix.Devices.Camera.Models;
using Torvorix.Devices.Camera.Services;
using Torvorix.Frontend.Notifications.Enums;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Core.Commands;
using Torvorix.Hmi.Core.Services;
using Torvorix.Hmi.Dialogs.Common;
using Torvorix.Hmi.Dialogs.Common.Dialogs;
using Torvorix.Hmi.Dialogs.Common.Services;
using Torvorix.Hmi.Dialogs.Dashboard.Models;
using Torvorix.Hmi.Dialogs.Dashboard.Services;

namespace Torvorix.Hmi.Dialogs.Dashboard.ViewModels
{
    /// <summary>
    /// One station per configured scale, with its weight, outputs, auto mode and up to three
    /// camera previews refreshed every second.
    /// </summary>
    public class DashboardViewModel : Screen
    {
        private readonly IDashboardService _dashboardService;
        private readonly IUnitTypeService _unitTypeService;
        private readonly DeviceConfiguration _deviceConfiguration;
        private readonly ServerDeviceConfiguration _serverDeviceConfiguration;
        private readonly ICameraService _cameraService = new CameraService();
        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so previews are refreshed from there.
        /// </summary>
        private readonly DispatcherTimer _cameraTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };

        public DashboardViewModel(IDashboardService dashboardService, IDialogService dialogService, IUnitTypeService unitTypeService,
            DeviceConfiguration deviceConfiguration, ServerDeviceConfiguration serverDeviceConfiguration)
        {
            _dashboardService = dashboardService;
            _unitTypeService = unitTypeService;
            _deviceConfiguration = deviceConfiguration;
            _serverDeviceConfiguration = serverDeviceConfiguration;
            DisplayName = "Dashboard";

            // The command parameter is the device id; a non-int parameter throws on the cast.
            RaiseBarrierUpCommand = new DelegateCommand(async id => await _dashboardService.RaiseOrLeaveBarrier((int)id, true));
            LeaveBarrierDownCommand = new DelegateCommand(async id => await _dashboardService.RaiseOrLeaveBarrier((int)id, false));
            TurnGreenLightCommand = new DelegateCommand(async id => await _dashboardService.TurnGreenOrRedLight((int)id, true));
            TurnRedLightCommand = new DelegateCommand(async id => await _dashboardService.TurnGreenOrRedLight((int)id, false));
            // Copies the toggled mode into the station's flag; an unknown device id is ignored.
            CheckChangedCommand = new DelegateCommand(mode =>
            {
                var deviceMode = (DeviceModeModel)mode;
                var station = Station(deviceMode.DeviceId);
                if (station != null)
                {
                    station.IsStateMachineActive = deviceMode.AutoModeEnabled;
                }
            });
            // Opens the preview dialog with the clicked preview's image, or with none if the
            // parameter isn't a CameraPreviewModel.
            CameraPreviewDoubleClickedCommand = new DelegateCommand(async preview =>
                await dialogService.ShowDialogAsync(new ImagePreviewWindowDialogViewModel { Image = (preview as CameraPreviewModel)?.Image }));

            _dashboardService.WeighingValueUpdated += notification => Execute.OnUIThread(() =>
            {
                var station = Station(notification.DeviceId);
                if (station != null)
                {
                    // Each reading replaces the whole info object. Any status other than Online
                    // shows as Disconnected, and the weight is displayed in the current unit.
                    station.DeviceInfo = new WeighingDeviceInfo
                    {
                        Id = notification.DeviceId,
                        DeviceStatus = notification.Status == DeviceConnectionStatus.Online ? WeighingDeviceStatus.Online : WeighingDeviceStatus.Disconnected,
                        MeasuredValue = new UnitOfMeasurement(notification.Value, _unitTypeService)
                    };
                }
            });
            _dashboardService.DeviceStatesUpdated += notification => Execute.OnUIThread(() =>
            {
                var station = Station(notification.DeviceId);
                if (station != null)
                {
                    station.BarrierState = notification.BarrierState;
                    station.TrafficState = notification.TrafficState;
                }
            });
            // The scanner stands at one scale: each code it reads is measured with that scale's
            // current weight.
            _dashboardService.BarcodeScanned += notification => Execute.OnUIThread(async () =>
            {
                // The weight is null when the scale has no station or no reading yet, because the
                // initial UnitOfMeasurement has no value. A code scanned then creates no
                // measurement.
                var scaleId = _deviceConfiguration.BarcodeScanner.WeightMeterId;
                var weight = Station(scaleId)?.DeviceInfo.MeasuredValue?.Value;
                if (weight != null)
                {
                    // The weight is sent in kilograms as stored, whatever unit is displayed.
                    await _dashboardService.CreateDoubleMeasurementWithQrCode(scaleId, weight.Value, notification.Code);
                }
            });
            // Each tick refreshes all previews in turn.
            _cameraTimer.Tick += async (sender, e) => await RefreshCameraPreviewsAsync();
        }

        public ObservableCollectionEx<WeighingStationInfo> StationInfos { get; } = new ObservableCollectionEx<WeighingStationInfo>();

        public SoundNotificationModel SoundNotification { get; } = new SoundNotificationModel();

        public ICommand RaiseBarrierUpCommand { get; }

        public ICommand LeaveBarrierDownCommand { get; }

        public ICommand TurnGreenLightCommand { get; }

        public ICommand TurnRedLightCommand { get; }

        public ICommand CheckChangedCommand { get; }

        public ICommand CameraPreviewDoubleClickedCommand { get; }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            // Scales are handled one at a time, and each station is added only after its server
            // query returns.
            foreach (var scale in _deviceConfiguration.Scales)
            {
                var running = await _dashboardService.IsStateMachineRunning(scale.Id);
                // A camera whose connection isn't HTTP still takes a slot, with a null URL and
                // credentials, so the refresh skips it. Configuration order decides which three
                // cameras are shown.
                var previews = _serverDeviceConfiguration.Cameras.Where(c => c.WeightMeterId == scale.Id && c.IsActive)
                    .Select(c => c.ConnectionConfiguration as HttpConnectionConfiguration)
                    .Select(c => new CameraPreviewModel { ImageUrl = c?.Url, Username = c?.Username, Password = c?.Password }).ToList();
                // Each station starts as Disconnected with an empty weight until its first reading
                // arrives.
                StationInfos.Add(new WeighingStationInfo(_dashboardService, running)
                {
                    DeviceInfo = new WeighingDeviceInfo { Id = scale.Id, DeviceStatus = WeighingDeviceStatus.Disconnected, MeasuredValue = new UnitOfMeasurement() },
                    IsStateMachineActive = running,
                    Camera1Preview = previews.ElementAtOrDefault(0),
                    Camera2Preview = previews.ElementAtOrDefault(1),
                    Camera3Preview = previews.ElementAtOrDefault(2)
                });
            }

            // Sent only once all stations exist, since Station drops updates for ids not yet
            // added.
            await _dashboardService.RequestOutputStatesInfoAsync();
            _cameraTimer.Start();
        }

        /// <summary>
        /// Linear search; null when no station has the id.
        /// </summary>
        private WeighingStationInfo Station(int deviceId) => StationInfos.FirstOrDefault(s => s.DeviceInfo.Id == deviceId);

        /// <summary>
        /// Fetches each camera's image with its credentials; a camera that does not answer keeps
        /// its last image.
        /// </summary>
        private async Task RefreshCameraPreviewsAsync()
        {
            // Empty slots and cameras without a URL are skipped; snapshots are taken one camera
            // after another.
            var previews = StationInfos.SelectMany(s => new[] { s.Camera1Preview, s.Camera2Preview, s.Camera3Preview }).Where(p => p?.ImageUrl != null);
            foreach (var preview in previews)
            {
                try
                {
                    // Snapshot and PNG encoding run on the thread pool to keep the UI thread free;
                    // the stream is rewound so the bitmap reads it from the start.
                    var stream = await Task.Run(() =>
                    {
                        var image = _cameraService.TakeSnapshot(new CameraInfo { CameraAddress = preview.ImageUrl, Username = preview.Username, Password = preview.Password }).Image;
                        var png = new MemoryStream();
                        image.Save(png, System.Drawing.Imaging.ImageFormat.Png);
                        png.Position = 0;
                        return png;
                    });
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // OnLoad reads the whole stream during EndInit, so the bitmap doesn't keep
                    // using the stream afterwards.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.StreamSource = stream;
                    bitmap.EndInit();
                    // Set on the UI thread, since the await resumed on the dispatcher.
                    preview.Image = bitmap;
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
