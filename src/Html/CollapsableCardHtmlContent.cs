/*
 * Renders the collapsible card template. The first constructor renders a CardInnerTitle to a
 * string and delegates to the second constructor.
 */
using System;
using System.Collections.Generic;
using System.Web;
using WeakPasswords.Properties;

namespace WeakPasswords.Html
{
    internal class CollapsableCardHtmlContent : HtmlContent
    {
        public CollapsableCardHtmlContent(string title, CardInnerTitle innerTitle, bool startCollapsed,
            string innerContent) : this(title, innerTitle.ToString(), startCollapsed, innerContent)
        {
        }

        /// <summary>
        /// Each instance gets a fresh GUID in 32-digit N format as its collapse id, so cards don't
        /// collide. Only the title is HTML-encoded. An open card inserts " in", and a collapsed one
        /// inserts nothing.
        /// </summary>
        public CollapsableCardHtmlContent(string title, string innerTitle, bool startCollapsed, string innerContent) 
            : base(new Dictionary<string, string>
            {
                { "___COLLAPSE_ID___", Guid.NewGuid().ToString("N") },
                { "___COLLAPSABLE_CARD_TITLE___", HttpUtility.HtmlEncode(title) },
                { "___COLLAPSABLE_CARD_INNER_TITLE___", innerTitle },
                { "___IS_COLAPSED___", startCollapsed ? string.Empty : " in" },
                { "___COLLAPSABLE_CARD_CONTENT___", innerContent },
            }, Resources.CollapsableCard)
        { }
    }
}
