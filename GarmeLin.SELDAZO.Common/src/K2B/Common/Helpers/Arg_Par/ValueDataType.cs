/*
 * Mutable string holder for IValue. The parameterless constructor starts with an empty string, the
 * other constructor stores the given value as is, and SetValue replaces it.
 */
using Jalnora.SELDAZO.Common;
namespace GarmeLin.SELDAZO.Common.Helpers.Arg_Par
{
    public class ValueDataType : IValue
    {
        private string _value;

        public ValueDataType()
        {
            this._value = string.Empty;
        }

        public ValueDataType(string value)
        {
            this._value = value;
        }

        public string GetValue()
        {
            return (this._value);
        }

        public void SetValue(string value)
        {
            this._value = value;
        }
    }
}
