/*
 * Builds accordion HTML by concatenating each card's rendered markup, with no separator, into the
 * accordion template's single placeholder.
 */
using System.Collections.Generic;
using System.Linq;
using WeakPasswords.Properties;

namespace WeakPasswords.Html
{
    internal class AccordionHtmlContent : HtmlContent
    {
        public AccordionHtmlContent(IEnumerable<CollapsableCardHtmlContent> cards) 
            : base(new Dictionary<string, string>
            {
                { "___ACCORDION_CONTENT___", string.Join(string.Empty, cards.Select(c => c.ToString())) }
            }, Resources.Accordion)
        { }
    }
}
