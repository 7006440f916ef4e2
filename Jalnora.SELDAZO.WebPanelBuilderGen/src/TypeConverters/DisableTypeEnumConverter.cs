/*
 * Passes the enum type straight to EnumConverter and adds no behaviour of its own.
 */
using System;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.TypeConverters
{
    public class DisableTypeEnumConverter : EnumConverter
    {
        public DisableTypeEnumConverter(Type type) : base(type)
        { }
    }
}
