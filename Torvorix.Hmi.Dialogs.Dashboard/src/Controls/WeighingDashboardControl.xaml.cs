/*
 * Lays out one WeighingStationControl per station, each in its own equal-width column of MainGrid,
 * based on the observable StationInfos collection. Setting StationInfos detaches from the old
 * collection, clears the grid and builds a column for every item. After that, an Add notification
 * appends columns and a Reset rebuilds them all, while Remove, Replace and Move leave the grid as
 * it is. Each station control binds its commands and sound flag by path to the DataContext it
 * inherits.
 */
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Torvorix.Hmi.Core;
using Torvorix.Hmi.Dialogs.Dashboard.Models;
using System.Collections;

namespace Torvorix.Hmi.Dialogs.Dashboard.Controls
{
    /// <summary>
    /// Interaction logic for WeighingDashboardControl.xaml
    /// </summary>
    public partial class WeighingDashboardControl : UserControl
    {
        /// <summary>
        /// Starts as null, which leaves the grid empty. The callback runs each time a different
        /// collection instance is assigned, not when items change inside one.
        /// </summary>
        public static readonly DependencyProperty StationInfosProperty = DependencyProperty.Register("StationInfos", typeof(IObservableCollection), typeof(WeighingDashboardControl), new PropertyMetadata(null, PropertyChangedCallback));

        public WeighingDashboardControl()
        {
            InitializeComponent();
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as WeighingDashboardControl;
            if (control == null)
                return;

            // Unsubscribing here stops the old collection's later changes from adding columns to
            // this control.
            var oldCollection = e.OldValue as IObservableCollection;
            if (oldCollection != null)
                oldCollection.CollectionChanged -= control.OnCollectionChanged;
            // The replaced collection's columns go with it.
            control.MainGrid.Children.Clear();
            control.MainGrid.ColumnDefinitions.Clear();

            var newCollection = e.NewValue as IObservableCollection;
            if (newCollection != null)
            {
                newCollection.CollectionChanged += control.OnCollectionChanged;

                // The cast to the non-generic IEnumerable lets Cast read the items. Any item that
                // is not a WeighingStationInfo makes Cast throw while the columns are being built.
                control.GenerateControl(((IEnumerable)newCollection).Cast<WeighingStationInfo>());
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Add && e.Action != NotifyCollectionChangedAction.Reset)
                return;

            // An Add appends its columns after the existing ones whatever its NewStartingIndex, so
            // an item inserted at position 0 still appears in the rightmost column.
            if (e.NewItems != null)
                GenerateControl(e.NewItems.Cast<WeighingStationInfo>());
            else
            {
                // A Reset carries no NewItems, so the whole collection is read again from the
                // sender, which must be an IList, in place of the columns shown so far.
                var list = sender as IList;
                if (list == null)
                    return;

                MainGrid.Children.Clear();
                MainGrid.ColumnDefinitions.Clear();

                GenerateControl(list.Cast<WeighingStationInfo>());
            }
        }

        private void GenerateControl(IEnumerable<WeighingStationInfo> infos)
        {
            foreach (var info in infos)
            {
                // Every item gets a star-sized column of weight 1, so n stations share the width
                // equally; three stations, for example, take a third each. The index is the column
                // just added, counted after any columns already present.
                MainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                var index = MainGrid.ColumnDefinitions.Count - 1;

                var control = new WeighingStationControl();
                control.SetValue(Grid.ColumnProperty, index);
                // The station data is bound by Source to the item itself. The bindings below use
                // paths resolved against the DataContext the control inherits once it is added to
                // MainGrid.
                control.SetBinding(WeighingStationControl.StationInfoProperty, new Binding { Source = info });
                control.SetBinding(WeighingStationControl.PreviewDoubleClickProperty, "CameraPreviewDoubleClickedCommand");
                control.SetBinding(WeighingStationControl.SoundEnabledProperty, "SoundNotification.SoundEnabled");
                control.SetBinding(WeighingStationControl.RaiseBarrierUpCommandProperty, "RaiseBarrierUpCommand");
                control.SetBinding(WeighingStationControl.LeaveBarrierDownCommandProperty, "LeaveBarrierDownCommand");
                control.SetBinding(WeighingStationControl.TurnGreenLightCommandProperty, "TurnGreenLightCommand");
                control.SetBinding(WeighingStationControl.TurnRedLightCommandProperty, "TurnRedLightCommand");
                control.SetBinding(WeighingStationControl.CheckChangedCommandProperty, "CheckChangedCommand");

                MainGrid.Children.Add(control);
            }
        }

        public IObservableCollection StationInfos
        {
            get { return (IObservableCollection)GetValue(StationInfosProperty); }
            set { SetValue(StationInfosProperty, value); }
        }
    }
}
