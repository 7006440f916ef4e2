/*
 * Converts values of the enum type given to its constructor, relying entirely on the standard
 * EnumConverter behaviour without adding any of its own.
 */
using System;
using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.ObjectDesigner;
using Jalnora.Common.TypeConvertors;
using Jalnora.Common.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.TypeConverters
{
    public class DisableTypeEnumConverter : EnumConverter
    {
        public DisableTypeEnumConverter(Type type) : base(type) { }
    }
}
