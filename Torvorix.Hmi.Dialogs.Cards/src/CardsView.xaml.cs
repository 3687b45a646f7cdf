/*
 * Code-behind for a WPF user control whose content is defined in its XAML markup.
 */
using Torvorix.Hmi.Dialogs.Cards.Views;
using System.Dynamic;
using System.Windows;
using System.Windows.Controls;

namespace Torvorix.Hmi.Dialogs.Cards.Views
{
	/// <summary>
	/// CardsView.xaml
	/// </summary>
	public partial class CardsView : UserControl
	{
		public CardsView()
		{
			// Loads the XAML-defined layout; without this call the control shows none of its
			// markup.
			this.InitializeComponent();
		}
	}
}
