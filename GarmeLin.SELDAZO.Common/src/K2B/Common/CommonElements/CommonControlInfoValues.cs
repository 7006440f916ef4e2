/*
 * Joins the name and value pairs that a subclass returns from GetControlInfoValues into one string
 * of "name:value" items separated by commas. For example, pairs (a, 1) and (b, 2) give "a:1,b:2",
 * and an empty collection gives an empty string.
 */
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    public abstract class CommonControlInfoValues
    {
        public abstract IBaseCollection<CommonControlInfoValue> GetControlInfoValues();

        public CommonControlInfoValues()
        {
        }

        public string GenerateValues
        {
            get
            {
                StringBuilder methodArguments = new StringBuilder();
                bool first = true;
                foreach (CommonControlInfoValue controlInfoValue in GetControlInfoValues())
                {
                    // Every pair after the first gets a leading comma, so the result never starts
                    // or ends with a comma.
                    if (!first)
                    {
                        methodArguments.Append(string.Format(",{0}:{1}", controlInfoValue.GetName(), controlInfoValue.GetValue()));
                    }
                    else
                    {
                        methodArguments.Append(string.Format("{0}:{1}", controlInfoValue.GetName(), controlInfoValue.GetValue()));
                    }
                    first = false;
                }

                return methodArguments.ToString();
            }
        }
    }
}
