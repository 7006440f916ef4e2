// Stand-in for the host IDE SDK: converter of parseable text values; finds the object a value belongs to.
using System;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;

namespace Artech.Genexus.Common.Converters
{
    public class ParseableStringConverter : TypeConverter
    {
        /// <summary>The kind of expression the converted texts are.</summary>
        public Artech.Architecture.Language.Parser.ParserType Type { get; set; }

        /// <summary>The object being edited: the context instance, or the object owning the edited part or bag.</summary>
        public static KBObject GetParentFromContext(ITypeDescriptorContext context)
        {
            object instance = context?.Instance;
            if (instance is KBObject obj)
                return obj;
            if (instance is KBObjectPart part)
                return part.KBObject;
            if (instance is Artech.Common.Properties.PropertyManager bag)
                return bag.Owner as KBObject;
            return null;
        }
    }
}
