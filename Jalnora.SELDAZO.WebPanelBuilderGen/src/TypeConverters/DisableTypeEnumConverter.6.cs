/*
 * Plain EnumConverter for the enum type given to the constructor, adding no behavior of its own.
 */
using System;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.TypeConverters
{
    public class DisableTypeEnumConverter : EnumConverter
    {
        public DisableTypeEnumConverter(Type type) : base(type) { }
    }
}
