// Stand-in for LabelHtml.Forms.Plugin.Droid.HtmlLabelRenderer: only the Initialize call MainActivity makes; no renderer runs here.
namespace LabelHtml.Forms.Plugin.Droid
{
    public static class HtmlLabelRenderer
    {
        public static void Initialize()
        {
        }
    }
}
