/*
 * Read-only wrapper around a code string. Its type converter lets designers edit it as text.
 */
using Jalnora.SELDAZO.ObjectDesigner.TypeConverters;
using System.ComponentModel;

namespace Jalnora.SELDAZO.ObjectDesigner.Types
{
    [TypeConverter(typeof(CodeConverter))]
    public class Code
    {
        private readonly string _StrCode;

        public Code(string strCode)
        {
            _StrCode = strCode;
        }

        public string StrCode
        {
            get { return _StrCode; }
        }
    }
}
