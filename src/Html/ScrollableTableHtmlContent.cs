/*
 * Wraps a two-column table, built by TableHtmlContent from the same headers and rows, in the
 * scrollable-table template's placeholder.
 */
using System.Collections.Generic;
using WeakPasswords.Properties;

namespace WeakPasswords.Html
{
    internal class ScrollableTableHtmlContent : HtmlContent
    {
        public ScrollableTableHtmlContent(string header1, string header2, IEnumerable<string> rows)
            : base(new Dictionary<string, string>
            {
                { 
                  "___SCROLLABLE_TABLE_CONTENT___", 
                  new TableHtmlContent(header1, header2, rows).ToString() 
                }
            }, Resources.ScrollableTable)
        { }
    }
}
