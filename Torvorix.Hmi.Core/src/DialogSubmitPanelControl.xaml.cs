/*
 * Code-behind for a user control exposing two bindable commands, Submit and Cancel, each held in
 * its own WPF dependency property so a parent view can bind them independently.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Torvorix.Hmi.Core.Controls
{
    public partial class DialogSubmitPanelControl : UserControl
    {
        /// <summary>
        /// Both commands default to null until bound.
        /// </summary>
        public static readonly DependencyProperty SubmitProperty = DependencyProperty.Register(
            "Submit", typeof(ICommand), typeof(DialogSubmitPanelControl), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty CancelProperty = DependencyProperty.Register(
            "Cancel", typeof(ICommand), typeof(DialogSubmitPanelControl), new PropertyMetadata(default(ICommand)));

        
        public DialogSubmitPanelControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// WPF bindings call SetValue directly, so logic added to these wrappers would not run for
        /// bound values.
        /// </summary>
        public ICommand Submit
        {
            get => (ICommand)GetValue(SubmitProperty);
            set => SetValue(SubmitProperty, value);
        }
        
        public ICommand Cancel
        {
            get => (ICommand)GetValue(CancelProperty);
            set => SetValue(CancelProperty, value);
        }
    }
}
