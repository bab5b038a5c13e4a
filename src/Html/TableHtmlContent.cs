/*
 * Fills a two-column table template. The headers are HTML-encoded, while the row strings are
 * joined with no separator and inserted as given.
 */
using System.Collections.Generic;
using System.Web;
using WeakPasswords.Properties;

namespace WeakPasswords.Html
{
    public class TableHtmlContent : HtmlContent
    {
        /// <summary>
        /// Encodes both cell values, so rows built with this helper can be passed straight to the
        /// constructor.
        /// </summary>
        public static string createTableRow(string value1, string value2) => $"<tr><td>{HttpUtility.HtmlEncode(value1)}</td><td>{HttpUtility.HtmlEncode(value2)}</td></tr>";
        public TableHtmlContent(string header1, string header2, IEnumerable<string> rows) 
            : base(new Dictionary<string, string>
                {
                    { "___TABLE_HEADER_1___", HttpUtility.HtmlEncode(header1) },
                    { "___TABLE_HEADER_2___", HttpUtility.HtmlEncode(header2) },
                    { "___TABLE_CONTENT___", string.Join(string.Empty, rows) }
                },
                Resources.Table)
        { }
    }
}
