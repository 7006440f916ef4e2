/*
 * Holds one code string, and the attached CodeConverter lets it convert to and from plain strings.
 */
using System.ComponentModel;

namespace Jalnora.SELDAZO.Common
{
    [TypeConverter(typeof(CodeConverter))]
    public class Code
    {
        private readonly string _StrCode;

        public Code(string strCode)
        {
            this._StrCode = strCode;
        }

        public string StrCode => _StrCode;
    }
}
