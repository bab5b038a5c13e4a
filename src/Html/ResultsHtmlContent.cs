/*
 * Fills the results template with a pixel scroll height and inner HTML. The inner content is
 * inserted verbatim, without encoding.
 */
using System.Collections.Generic;
using WeakPasswords.Properties;

namespace WeakPasswords.Html
{
    internal class ResultsHtmlContent : HtmlContent
    {
        public ResultsHtmlContent(int scrollHeight, string innerContent) 
            : base(new Dictionary<string, string>
            {
                { "___HEIGHT_FOR_SCROLLING___", $"{scrollHeight}px" },
                { "___RESULTS_CONTENT_PLACE_HOLDER___", innerContent }
            }, Resources.Results)
        { }
    }
}
