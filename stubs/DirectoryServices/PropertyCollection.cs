// Stand-in for the framework's System.DirectoryServices.PropertyCollection and
// PropertyValueCollection under Mono: an entry's attributes as strings, names compared
// case-insensitively.
using System.Collections.Generic;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
    public class PropertyCollection
    {
        private readonly Dictionary<string, PropertyValueCollection> values =
            new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

        internal PropertyCollection(LdapEntry entry)
        {
            foreach (LdapAttribute attribute in entry.getAttributeSet())
            {
                values[attribute.Name] = new PropertyValueCollection(attribute.StringValueArray);
            }
        }

        /// <summary>
        /// An attribute the entry lacks gives an empty collection, whose Value is null.
        /// </summary>
        public PropertyValueCollection this[string propertyName]
        {
            get
            {
                PropertyValueCollection collection;
                return values.TryGetValue(propertyName, out collection) ? collection : new PropertyValueCollection(new string[0]);
            }
        }

        public bool Contains(string propertyName)
        {
            return values.ContainsKey(propertyName);
        }
    }

    public class PropertyValueCollection
    {
        private readonly string[] values;

        internal PropertyValueCollection(string[] values)
        {
            this.values = values;
        }

        public int Count
        {
            get { return values.Length; }
        }

        /// <summary>
        /// Null when there is no value, the value itself when there is one, else all of them as object[].
        /// </summary>
        public object Value
        {
            get
            {
                if (values.Length == 0)
                {
                    return null;
                }

                return values.Length == 1 ? (object)values[0] : Array.ConvertAll(values, value => (object)value);
            }
        }
    }
}
