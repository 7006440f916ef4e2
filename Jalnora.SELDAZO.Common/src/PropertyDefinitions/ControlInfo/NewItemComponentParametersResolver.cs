/*
 * Extends the add-item visibility rule so these parameters show only when the base rule passes and
 * the chosen NewItemComponent is not a Transaction object. NewItemComponent is appended to the
 * inherited dependency list because the result now also depends on it.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public class NewItemComponentParametersResolver : AddItemPropertiesResolver
    {
        public NewItemComponentParametersResolver(IControlInfoResolverProxy proxy) : base(proxy)
        {
        }

        #region IResolver implementation

        public override string[] GetDependencies()
        {
            return base.GetDependencies()
                .Append("NewItemComponent")
                .ToArray();
        }

        public override bool IsVisible(IPropertyBag properties)
        {
            Guid? dependentTypeGUID = null;
            Guid dependentRefType = ObjClass.Transaction;
			KBObjectReference? newItemComponent = properties.GetPropertyValue<KBObjectReference?>("NewItemComponent");
			
			if (newItemComponent != null)
            {
                dependentTypeGUID = newItemComponent.EntityKey.Type;
            }

            // Example: with no component chosen, the type stays null and the result follows the
            // base rule alone. With a Transaction chosen, the result is false even when the base
            // rule passes.
            if (base.IsVisible(properties))
            {
                if (dependentTypeGUID == null)
                    return true;
				if (dependentTypeGUID != dependentRefType) 
					return true;
            }

            return false;
        }

		#endregion
    }
}
