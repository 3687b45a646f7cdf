using System.Windows.Media;
using Caliburn.Micro;

namespace Torvorix.Hmi.Dialogs.Common.Dialogs
{
    /// <summary>
    /// Shows one camera image at full size.
    /// </summary>
    public class ImagePreviewWindowDialogViewModel : Screen
    {
        public ImageSource Image { get; set; }
    }
}
