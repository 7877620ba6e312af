/*
 * Carries what one toast needs: its type, texts, icon, a command for each of two buttons and a
 * cancellation token.
 */
using System.Threading;
using System.Windows.Input;
using BelbeVia.Enums;

namespace BelbeVia.Models.Infrastructure
{
    public class ToastEventModel
    {
        public ToastType Type { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string LeftButtonText { get; set; }
        public string RightButtonText { get; set; }
        public string Icon { get; set; }
        public ICommand LeftButtonCommand { get; set; }
        public ICommand RightButtonCommand { get; set; }
        public CancellationToken Token { get; set; }
    }
}
