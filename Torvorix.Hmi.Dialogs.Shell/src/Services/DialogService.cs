/*
 * Wraps Caliburn.Micro's window manager behind IDialogService, so view models open a modal dialog
 * by handing over its view model and get its nullable result back unchanged.
 */
using System.Threading.Tasks;
using Caliburn.Micro;
using Torvorix.Hmi.Core.Services;

namespace Torvorix.Hmi.Dialogs.Shell.Services
{
    /// <summary>
    /// Shows dialogs through Caliburn's window manager.
    /// </summary>
    public class DialogService : IDialogService
    {
        private readonly IWindowManager _windowManager;

        public DialogService(IWindowManager windowManager)
        {
            _windowManager = windowManager;
        }

        public Task<bool?> ShowDialogAsync(object viewModel) => _windowManager.ShowDialogAsync(viewModel);
    }
}
