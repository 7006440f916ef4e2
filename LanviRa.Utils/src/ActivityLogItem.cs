/*
 * Holds one user-defined activity log item, a name and a value expression serialized to JSON by
 * field, and validates both parts. Each validator appends one message to the list and returns
 * false at the first failed check.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils
{
    public class ActivityLogItem
    {
        public ActivityLogItem() { }
        public ActivityLogItem(string name, string value) : this()
        {
            Name = name;
            Value = value;
        }

        [Newtonsoft.Json.JsonProperty("Name")]
        public string Name;

        [Newtonsoft.Json.JsonProperty("Value")]
        public string Value;

        public static bool ValidateActivityItemName(string name, List<string> messages)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                messages.Add("Name cannot be empty.");
                return false;
            }

            // Accepts a letter followed by letters, digits or underscores, for example "Order_1"
            // passes and "1Order" or "Order Id" fail.
            if (!Regex.IsMatch(name, "^[a-zA-Z][a-zA-Z0-9_]*$"))
            {
                messages.Add("Name must start with a letter and, not contain spaces or special characters.");
                return false;
            }

            return true;
        }
        public static bool ValidateActivityItemValue(string value, KBObject kbObject, List<string> messages)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                messages.Add("Value cannot be empty.");
                return false;
            }
            else
            {
                // A non-blank value must also pass assignment validation against the object. That
                // check may add its own messages, and this method adds none.
                if(!ExpressionValidation.ValidAssignment(value, kbObject, messages))
                    return false;
            }
            return true;
        }
    }
}
