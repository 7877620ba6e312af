/*
 * Holds an entered code and a flag named TriggeredOnEnd; despite the BindableBase base, neither
 * raises change notifications.
 */
using Prism.Mvvm;

namespace BelbeVia.Models.Ui
{
    public class CodeEntryModel : BindableBase
    {
        public string Code { get; set; }
        public bool TriggeredOnEnd { get; set; }
    }
}
