/*
 * Narrows the add-item visibility rule: the parameters show only when the add-item properties are
 * visible and the chosen NewItemComponent is not a transaction.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class AddItemComponentParametersResolver : AddItemPropertiesResolver
    {
        public AddItemComponentParametersResolver(IControlInfoResolverProxy proxy) : base(proxy)
        {
        }

        public override string[] GetDependencies()
        {
            // NewItemComponent is appended so that changing the component makes visibility be
            // evaluated again.
            return base.GetDependencies().Append("NewItemComponent").ToArray();
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            // When NewItemComponent is unset, the null-conditional gives null, and null differs
            // from Transaction, so the property stays visible.
            return base.IsVisible(properties) && properties.GetPropertyValue<KBObjectReference>("NewItemComponent")?.EntityKey.Type != ObjClass.Transaction;
        }
    }
}
