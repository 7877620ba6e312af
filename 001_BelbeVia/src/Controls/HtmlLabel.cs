using Xamarin.Forms;

namespace BelbeVia.Controls
{
    /// <summary>
    /// A label whose Text is HTML; the Android HtmlFormattedLabelRenderer formats it.
    /// </summary>
    public class HtmlLabel : Label
    {
    }
}
