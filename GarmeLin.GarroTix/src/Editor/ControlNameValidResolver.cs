/*
 * Validates a proposed control name: it must start with an ASCII letter, followed only by ASCII
 * letters, digits or underscores.
 */
using Artech.Common.Properties;
using System.Text.RegularExpressions;

namespace GarmeLin.GarroTix.Editor
{
    internal class ControlNameValidResolver: IValidResolver
    {
        /// <summary>
        /// Example: Col_1 is valid, while 1Col and Col-1 are not.
        /// </summary>
        static Regex validControlNameRegexp = new Regex(@"^[A-Za-z][A-Za-z0-9_]*$");
        public string[] GetDependencies()
        {
            return null;
        }

        public bool IsValid(IPropertyBag propertyBag, object value)
        {
            string newControlName = value as string;

            return validControlNameRegexp.IsMatch(newControlName);
        }
    }
}
