/*
 * Reads pill settings from a property bag: the context KBObject, collection context, based-on
 * typed object, pill provider reference, conditional pills and field value expression.
 * GetBasedOnPropertyNames takes no bag and lists property names.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
    public interface IPillPropertiesContextProxy
    {
        KBObject GetContext(IPropertyBag properties);
        bool IsInCollectionContext(IPropertyBag properties);
        ITypedObject GetBasedOnObject(IPropertyBag properties);
        KBObjectReference GetPillProvider(IPropertyBag properties);
        ConditionalPills GetConditionalPills(IPropertyBag properties);
        IEnumerable<string> GetBasedOnPropertyNames();
        string GetFieldValueExpression(IPropertyBag properties);
    }
}
