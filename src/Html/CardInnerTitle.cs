/*
 * Fills the card inner-title template with a count, a total and a description. The description is
 * inserted exactly as given, without HTML encoding.
 */
using System.Collections.Generic;
using WeakPasswords.Properties;

namespace WeakPasswords.Html
{
    public class CardInnerTitle : HtmlContent
    {
        public CardInnerTitle(int count, int outOfCount, string description)
            : base(new Dictionary<string, string>
            {
                { "___CARD_TITLE_COUNT___", count.ToString() },
                { "___CARD_TITLE_TOTAL_COUNT___", outOfCount.ToString() },
		        { "___CARD_TITLE_TOTAL_DESCRIPTION___", description },
            }, Resources.CardInnerTitle)
        { }
    }
}
