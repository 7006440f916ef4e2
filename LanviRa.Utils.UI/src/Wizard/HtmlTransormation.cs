using System;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace LanviRa.Utils.Wizard
{
    /// <summary>
    /// Base of the HTML page templates (preprocessed text templates): the text being generated and
    /// the helper that writes values with the invariant culture.
    /// </summary>
    public class HtmlTransormation
    {
        private StringBuilder generationEnvironment;
        private readonly ToStringInstanceHelper toStringHelper = new ToStringInstanceHelper();

        /// <summary>
        /// Set to null to start a new text; the next read creates an empty one.
        /// </summary>
        public StringBuilder GenerationEnvironment
        {
            get
            {
                if (generationEnvironment == null)
                {
                    generationEnvironment = new StringBuilder();
                }
                return generationEnvironment;
            }
            set
            {
                generationEnvironment = value;
            }
        }

        public ToStringInstanceHelper ToStringHelper
        {
            get { return toStringHelper; }
        }

        public void Write(string textToAppend)
        {
            if (!string.IsNullOrEmpty(textToAppend))
            {
                GenerationEnvironment.Append(textToAppend);
            }
        }

        public class ToStringInstanceHelper
        {
            private IFormatProvider formatProvider = CultureInfo.InvariantCulture;

            public IFormatProvider FormatProvider
            {
                get { return formatProvider; }
                set
                {
                    if (value != null)
                    {
                        formatProvider = value;
                    }
                }
            }

            /// <summary>
            /// Values that can format themselves with a culture (numbers, dates) use FormatProvider;
            /// others use ToString. A null value throws.
            /// </summary>
            public string ToStringWithCulture(object objectToConvert)
            {
                if (objectToConvert == null)
                {
                    throw new ArgumentNullException(nameof(objectToConvert));
                }
                MethodInfo method = objectToConvert.GetType().GetMethod("ToString", new Type[] { typeof(IFormatProvider) });
                if (method == null)
                {
                    return objectToConvert.ToString();
                }
                return (string)method.Invoke(objectToConvert, new object[] { formatProvider });
            }
        }
    }
}
