/*
 * Derives a default caption from the element's code by inserting a space before each capital
 * letter that does not follow a space, so MyMenuItem becomes My Menu Item.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using System;
using System.Linq;
using System.Text;

namespace SELDAZO.Patterns.FendaVio.Resolvers
{
    public class SubMenuResolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = null;
            var code = properties.GetPropertyValue<string>("code");
            if (!string.IsNullOrEmpty(code))
            {
                value = AddSpacesToSentence(code);
                return true;
            }
            // A null or empty code gives no default.
            return false;
        }

        public string[] GetDependencies()
        {
            return new string[] { "code" };
        }

        public bool IsNullOrWhiteSpace(string text)
        {
            return string.IsNullOrEmpty(text) || text.Trim().Length == 0;
        }
        public string AddSpacesToSentence(string text)
        {
            // A whitespace-only code yields an empty caption, while GetDefaultValue still returns
            // true.
            if (IsNullOrWhiteSpace(text))
                return "";
            StringBuilder newText = new StringBuilder(text.Length * 2);
            // The first character is copied as is, so a leading capital gets no space; consecutive
            // capitals are each split, so ABC becomes A B C.
            newText.Append(text[0]);
            for (int i = 1; i < text.Length; i++)
            {
                if (char.IsUpper(text[i]) && text[i - 1] != ' ')
                    newText.Append(' ');
                newText.Append(text[i]);
            }
            return newText.ToString();
        }

    }
}
