/*
 * Code-behind for a WPF control that shows one weighing station. It exposes the station model, the
 * action commands and a sound flag as dependency properties for binding. Clicks on camera preview
 * images go through a 0.2 second timer: the first click stores the image and starts the timer. A
 * second click before the tick stops the timer and runs PreviewDoubleClick with the matching
 * camera model. Otherwise the tick shows the stored image in the main preview.
 */
using Torvorix.Hmi.Dialogs.Dashboard.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Torvorix.Hmi.Dialogs.Dashboard.Controls
{
    public partial class WeighingStationControl
    {
        /// <summary>
        /// Holds the camera previews that a double-clicked image is matched against by reference.
        /// </summary>
        public static readonly DependencyProperty StationInfoProperty = DependencyProperty.Register(
            nameof(StationInfo), typeof (WeighingStationInfo), typeof (WeighingStationControl), new PropertyMetadata(default(WeighingStationInfo)));

        public static readonly DependencyProperty PreviewDoubleClickProperty = DependencyProperty.Register(
            nameof(PreviewDoubleClick), typeof (ICommand), typeof (WeighingStationControl), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty RaiseBarrierUpCommandProperty = DependencyProperty.Register(
            nameof(RaiseBarrierUpCommand), typeof (ICommand), typeof (WeighingStationControl), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty LeaveBarrierDownCommandProperty = DependencyProperty.Register(
            nameof(LeaveBarrierDownCommand), typeof (ICommand), typeof (WeighingStationControl), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty TurnGreenLightCommandProperty = DependencyProperty.Register(
            nameof(TurnGreenLightCommand), typeof (ICommand), typeof (WeighingStationControl), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty TurnRedLightCommandProperty = DependencyProperty.Register(
            nameof(TurnRedLightCommand), typeof (ICommand), typeof (WeighingStationControl), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty CheckChangedCommandProperty = DependencyProperty.Register(
            nameof(CheckChangedCommand), typeof (ICommand), typeof (WeighingStationControl), new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// Defaults to true and binds two-way with immediate source updates; each change is passed
        /// on to the inner WeighingControl by the callback.
        /// </summary>
        public static readonly DependencyProperty SoundEnabledProperty = DependencyProperty.Register(
            nameof(SoundEnabled), typeof (bool), typeof (WeighingStationControl),
            new FrameworkPropertyMetadata(true, PropertyChangedCallback)
            {
                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                BindsTwoWayByDefault = true
            });

        /// <summary>
        /// Set on the first click of a pair, which has ClickCount 1, and read later by both the
        /// single-click and double-click paths.
        /// </summary>
        private Image _clickedImage;
        private readonly DispatcherTimer _timer = new DispatcherTimer();
        public WeighingStationControl()
        {
            InitializeComponent();
            // If a second click arrives within this window, the pending single-click action is
            // cancelled.
            _timer.Interval = TimeSpan.FromSeconds(0.2);
            _timer.Tick += OnTimerTick;
        }

        public WeighingStationInfo StationInfo
        {
            get { return (WeighingStationInfo) GetValue(StationInfoProperty); }
            set { SetValue(StationInfoProperty, value); }
        }

        public ICommand PreviewDoubleClick
        {
            get { return (ICommand) GetValue(PreviewDoubleClickProperty); }
            set { SetValue(PreviewDoubleClickProperty, value); }
        }

        public ICommand RaiseBarrierUpCommand
        {
            get { return (ICommand) GetValue(RaiseBarrierUpCommandProperty); }
            set { SetValue(RaiseBarrierUpCommandProperty, value); }
        }

        public ICommand LeaveBarrierDownCommand
        {
            get { return (ICommand) GetValue(LeaveBarrierDownCommandProperty); }
            set { SetValue(LeaveBarrierDownCommandProperty, value); }
        }

        public ICommand TurnGreenLightCommand
        {
            get { return (ICommand) GetValue(TurnGreenLightCommandProperty); }
            set { SetValue(TurnGreenLightCommandProperty, value); }
        }

        public ICommand TurnRedLightCommand
        {
            get { return (ICommand) GetValue(TurnRedLightCommandProperty); }
            set { SetValue(TurnRedLightCommandProperty, value); }
        }

        public ICommand CheckChangedCommand
        {
            get { return (ICommand) GetValue(CheckChangedCommandProperty); }
            set { SetValue(CheckChangedCommandProperty, value); }
        }

        public bool SoundEnabled
        {
            get { return (bool) GetValue(SoundEnabledProperty); }
            set { SetValue(SoundEnabledProperty, value); }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as WeighingStationControl;
            if (control == null) return;
            // The callback runs only on changes, so the default of true is not pushed to the inner
            // control by this path.
            control.WeighingControl.SoundEnabled = (bool) e.NewValue;
        }

        private void OnPreviewClick(object sender, MouseButtonEventArgs e)
        {
            // Stopping the timer first keeps a double click from also switching the main preview.
            if (e.ClickCount == 2)
            {
                _timer.Stop();
                OnImageDoubleClick();
                return;
            }

            // The sender is cast directly, so this handler expects to be attached only to Image
            // elements.
            _clickedImage = (Image) sender;
            _timer.Start();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopped on each tick so that one click causes exactly one single-click action.
            _timer.Stop();
            OnImageSingleClick();
        }

        private void OnImageDoubleClick()
        {
            CameraPreviewModel model = null;
            // The checks run in order, so if two previews share the same image object the later
            // camera wins. If none match, the command executes with null.
            if (_clickedImage.Source == StationInfo.Camera1Preview?.Image) model = StationInfo.Camera1Preview;
            if (_clickedImage.Source == StationInfo.Camera2Preview?.Image) model = StationInfo.Camera2Preview;
            if (_clickedImage.Source == StationInfo.Camera3Preview?.Image) model = StationInfo.Camera3Preview;
            PreviewDoubleClick?.Execute(model);
        }

        private void OnImageSingleClick()
        {
            // The binding uses ElementName, so the clicked image needs a Name. The main preview
            // then follows later changes to that image's Source instead of keeping the current
            // frame.
            var binding = new Binding {ElementName = _clickedImage.Name, Path = new PropertyPath(nameof(Image.Source))};
            MainPreviewImage.SetBinding(Image.SourceProperty, binding);
        }
    }
}
