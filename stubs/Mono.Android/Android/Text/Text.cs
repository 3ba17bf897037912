// Stand-in for Mono.Android's Android.Text text types: ITextWatcher, IEditable, ISpanned,
// SpannableString with its spans, SpanTypes, TextChangedEventArgs and Html.FromHtml.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    public interface ITextWatcher
    {
        void AfterTextChanged(IEditable s);

        void BeforeTextChanged(ICharSequence s, int start, int count, int after);

        void OnTextChanged(ICharSequence s, int start, int before, int count);
    }

    public interface IEditable : ICharSequence
    {
        void Clear();
    }

    public interface ISpanned : ICharSequence
    {
    }

    public class SpannableString : Java.Lang.Object, ISpanned
    {
        readonly string text;

        public SpannableString(string source)
        {
            text = source;
        }

        internal List<Java.Lang.Object> Spans { get; } = new List<Java.Lang.Object>();

        public int Length()
        {
            return text.Length;
        }

        /// <summary>
        /// Range and flags are dropped once checked.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > text.Length || start > end)
                throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + text.Length);
            Spans.Add(what);
        }

        public override string ToString()
        {
            return text;
        }
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33,
    }

    public class TextChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Arguments are dropped, unlike Mono.Android's, which exposes them as properties.
        /// </summary>
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
        }
    }

    public static class Html
    {
        /// <summary>The text of the HTML: spaces collapse, &lt;br&gt; breaks the line, other tags are dropped.</summary>
        public static ISpanned FromHtml(string source)
        {
            // Unlike Android, no style or link spans and no <p> paragraph breaks.
            string text = Regex.Replace(Regex.Replace(source, @"\s+", " "), @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<[^>]*>", "");
            return new SpannableString(WebUtility.HtmlDecode(text));
        }
    }
}
