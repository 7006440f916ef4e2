/*
 * Extends the platform conditions converter with one retry: when parsing throws a
 * ValidationException, the input is passed through ConditionsHelper.AddSemicolon and converted
 * again.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Converters;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Strings;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class ConditionsConverter : Artech.Genexus.Common.Converters.ConditionsConverter
    {
        public ConditionsConverter() : base() {}

        /// <summary>
        /// Exceptions other than ValidationException pass straight through without a retry.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            try
            {
                return base.ConvertFrom(context, culture, value);
            }
            catch (ValidationException)
            {
                // Only string and KMString inputs are rewritten; any other value is retried
                // unchanged.
                if (value is String)
                {
                    value = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AddSemicolon((String)value);
                }
                else if (value is KMString)
                {
                    KMString kmstring = (KMString)value;
                    kmstring.Data = Jalnora.SELDAZO.Common.Helpers.ConditionsHelper.AddSemicolon(kmstring.Data);

                }

                // This second attempt has no guard, so a ValidationException thrown here reaches
                // the caller and no further retry is made.
                return base.ConvertFrom(context, culture, value);
            }
        }
    }
}
