/*
 * A ParseableString subtype bound to ConditionsConverter, so condition properties of this type are
 * converted through it. Its constructors build an empty value, take a parent and text, or copy the
 * parent and data of another ParseableString.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.TypeConverters;
using System.ComponentModel;

namespace Jalnora.SELDAZO.ObjectDesigner.Types
{
    [TypeConverter(typeof(ConditionsConverter))]
    public class ConditionType : ParseableString
    {
        public ConditionType(){}

        public ConditionType(KBObject kbObject, string data)
            :base(kbObject, data)
        {}

        public ConditionType(ParseableString parseableString)
            :base(parseableString.Parent, parseableString.Data)
        {}
    }
}
