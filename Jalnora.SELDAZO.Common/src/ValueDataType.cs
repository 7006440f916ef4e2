/*
 * Holds one string behind the IValue get and set pair, and the parameterless constructor starts it
 * as an empty string rather than null.
 */
namespace Jalnora.SELDAZO.Common
{
    public class ValueDataType : IValue
    {
        private string _value;

        public ValueDataType()
        {
            _value = string.Empty;
        }

        public ValueDataType(string value)
        {
            _value = value;
        }

        public string GetValue()
        {
            return _value;
        }

        public void SetValue(string value)
        {
            _value = value;
        }
    }
}
