/*
 * Joins name:value pairs from a collection that subclasses supply through GetControlInfoValues
 * into one comma-separated string, exposed by GenerateValues.
 */
using System.Text;

namespace Jalnora.SELDAZO.Common
{
    public abstract class CommonControlInfoValue
    {
        public abstract string GetName();
        public abstract string GetValue();
    }

    public abstract class CommonControlInfoValues
    {
        public abstract Artech.Common.Collections.IBaseCollection<CommonControlInfoValue> GetControlInfoValues();

        public CommonControlInfoValues()
        {
        }

        public string GenerateValues
        {
            get
            {
                StringBuilder jsonData = new StringBuilder();
                // Only the first pair goes in without a leading comma, so pairs (a,1) and (b,2)
                // give "a:1,b:2". An empty collection gives an empty string.
                bool isFirstValue = true;
                foreach (CommonControlInfoValue value in GetControlInfoValues())
                {
                    if (isFirstValue)
                    {
                        // Name and value are inserted exactly as returned, with no quoting added.
                        jsonData.Append(string.Format("{0}:{1}", value.GetName(), value.GetValue()));
                        isFirstValue = false;
                        continue;
                    }

                    jsonData.Append(string.Format(",{0}:{1}", value.GetName(), value.GetValue()));
                }
                return jsonData.ToString();
            }
        }
    }
}
