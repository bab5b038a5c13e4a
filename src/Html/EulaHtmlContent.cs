/*
 * Fills the EULA template's scroll-height placeholder with the pixel height, written for example
 * as "400px".
 */
using System.Collections.Generic;
using WeakPasswords.Properties;

namespace WeakPasswords.Html
{
    internal class EulaHtmlContent : HtmlContent
    {
        public EulaHtmlContent(int scrollHeight) 
            : base(new Dictionary<string, string>
            {
                { "___HEIGHT_FOR_SCROLLING___", $"{scrollHeight}px" }
            }, Resources.Eula)
        { }
    }
}
