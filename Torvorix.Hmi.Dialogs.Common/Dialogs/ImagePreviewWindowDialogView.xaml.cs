/*
 * Code-behind of the image preview dialog; it only builds the controls defined in XAML.
 */
using System.Windows.Controls;

namespace Torvorix.Hmi.Dialogs.Common.Dialogs
{
    public partial class ImagePreviewWindowDialogView : UserControl
    {
        public ImagePreviewWindowDialogView()
        {
            InitializeComponent();
        }
    }
}
