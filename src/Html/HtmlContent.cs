/*
 * Base for the HTML pieces: copies a template and replaces each placeholder key with its value, in
 * dictionary enumeration order, once at construction.
 */
using System.Collections.Generic;

namespace WeakPasswords.Html
{
	public class HtmlContent
	{
		private string content;

		public HtmlContent(Dictionary<string, string> replacement, string htmlResource)
		{
			content = htmlResource;

			foreach (KeyValuePair<string, string> pair in replacement)
			{
				content = content.Replace(pair.Key, pair.Value);
			}
		}


		public override string ToString() { return content; }
	}
}
