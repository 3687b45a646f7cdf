/*
 * Code-behind for a user control exposing one bindable command, Ok, held in a WPF dependency
 * property so XAML can bind it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Torvorix.Hmi.Core.Controls
{
    public partial class DialogOkPanelControl : UserControl
    {
        /// <summary>
        /// Defaults to null until a command is bound or set.
        /// </summary>
        public static readonly DependencyProperty OkProperty = DependencyProperty.Register(
            "Ok", typeof(ICommand), typeof(DialogOkPanelControl), new PropertyMetadata(default(ICommand)));

        
        public DialogOkPanelControl()
        {
            InitializeComponent();
        }
        
        public ICommand Ok
        {
            get => (ICommand)GetValue(OkProperty);
            set => SetValue(OkProperty, value);
        }
    }
}
