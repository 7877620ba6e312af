// Stand-in for Android.Text.Html/ISpanned and Android.Text.Method.LinkMovementMethod: HTML turned into plain styled text.
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public sealed class SpannedString : Java.Lang.Object, ISpanned
    {
        readonly string text;

        public SpannedString(string text) => this.text = text;

        public override string ToString() => text;
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        // Line breaks and paragraphs become new lines, other tags are dropped and entities decoded.
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var text = Regex.Replace(source ?? "", @"<\s*br\s*/?\s*>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<\s*/\s*(p|div|h[1-6]|li)\s*>", "\n\n", RegexOptions.IgnoreCase);
            // Every other tag is stripped, so no styling or link spans survive, unlike Android,
            // whose result carries spans for them.
            text = Regex.Replace(text, @"<[^>]*>", "");
            return new SpannedString(WebUtility.HtmlDecode(text).Trim('\n'));
        }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        static readonly LinkMovementMethod instance = new LinkMovementMethod();

        public static IMovementMethod Instance => instance;
    }
}
