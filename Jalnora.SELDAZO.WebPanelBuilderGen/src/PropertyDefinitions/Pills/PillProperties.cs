/*
 * Supplies pill properties with the context of a web panel designer node.
 * PillsPropertiesContextProxy is a stateless singleton that reads the owning node from the
 * property bag. The four pill property classes each pass that same instance to their shared base
 * class. The based-on and value-expression answers mirror each other: an attribute node supplies
 * its Attribute reference and value expression, a variable node its BasedOn reference and value
 * expression, and any other node yields null.
 */
using System;
using System.Collections.Generic;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.Pills
{
	#region Private Class
	class PillsPropertiesContextProxy : IPillPropertiesContextProxy
	{
        private PillsPropertiesContextProxy()
		{
		}

        #region IPillPropertiesContextProxy Members

        /// <summary>
        /// The referenced object is resolved in the node's own model and returned only if it is an
        /// ITypedObject; a variable with no BasedOn gives null.
        /// </summary>
        public Artech.Genexus.Common.ITypedObject GetBasedOnObject(IPropertyBag properties)
		{
			  BaseDesignerNode ownerNode = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);
			AttributeNode attNode = ownerNode as AttributeNode;
			if( attNode != null)
				return attNode.Attribute?.GetKBObject(attNode.Model) as ITypedObject;
			VariableNode varNode = ownerNode as VariableNode;
			if(varNode != null)
			{
				if(varNode.BasedOn !=null)
					return varNode.BasedOn.GetKBObject(varNode.Model) as ITypedObject;
			}
			return null;
		}

        /// <summary>
        /// Lists the node properties that GetBasedOnObject reads, one for each supported node kind.
        /// </summary>
        public IEnumerable<string> GetBasedOnPropertyNames()
		{
			return new string[]{"Attribute","BasedOn"};
		}

        public string GetFieldValueExpression(IPropertyBag properties)
		{
			BaseDesignerNode ownerNode = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);
			AttributeNode attNode = ownerNode as AttributeNode;
			if( attNode != null)
				return attNode.ValueExpression;
			VariableNode varNode = ownerNode as VariableNode;
			if(varNode != null)
				return varNode.ValueExpression;
			return null;
		}

        /// <summary>
        /// Reads this project's ConditionalPillsProperty, so the proxy and the property classes
        /// below refer to each other through their singletons.
        /// </summary>
        public ConditionalPills GetConditionalPills(IPropertyBag properties)
		{
			return ConditionalPillsProperty.Instance.GetValue(properties);
		}

        public KBObjectReference GetPillProvider(IPropertyBag properties)
		{
			return PillProviderProperty.Instance.GetValue(properties);
		}

        public KBObject GetContext(IPropertyBag properties)
		{
			return ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties).KBObject;
		}

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is true for any collection variable, and
        /// for a non-collection variable only when it sits inside a FiltersNode with filter type
        /// Range.
        /// </summary>
        public bool IsInCollectionContext(IPropertyBag properties)
        {
            VariableNode variable = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties) as VariableNode;
            return variable != null && (variable.IsCollection || variable.IsInsideParentType<FiltersNode>() && variable.Type == Jalnora.SELDAZO.Common.FilterType.Range);
        }
        #endregion

        /// <summary>
        /// Created once; the private constructor keeps this the only instance, shared by all four
        /// property classes below.
        /// </summary>
        public readonly static PillsPropertiesContextProxy Instance = new PillsPropertiesContextProxy();
	}
    class ConditionalPillsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.ConditionalPillsProperty
    {
        private ConditionalPillsProperty() : base(PillsPropertiesContextProxy.Instance) { }

        /// <summary>
        /// Gets the instance of this property
        /// </summary>
        public static readonly ConditionalPillsProperty Instance = new ConditionalPillsProperty();
    }

    class PillProviderProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderProperty
    {
        private PillProviderProperty() : base(PillsPropertiesContextProxy.Instance) { }

        /// <summary>
        /// Gets the instance of this property
        /// </summary>
        public static readonly PillProviderProperty Instance = new PillProviderProperty();
	}

    class PillProviderParametersProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.PillProviderParametersProperty
	{
        private PillProviderParametersProperty() : base(PillsPropertiesContextProxy.Instance) { }

        /// <summary>
        /// Gets the instance of this property
        /// </summary>
        public static readonly PillProviderParametersProperty Instance = new PillProviderParametersProperty();
	}

    /// <summary>
    /// ShowPillsOnlyProperty
    /// </summary>
    public class ShowPillsOnlyProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.Pills.ShowPillsOnlyProperty
    {
        private ShowPillsOnlyProperty() : base(PillsPropertiesContextProxy.Instance) { }

        /// <summary>
        /// Gets the instance of this property
        /// </summary>
        public static readonly ShowPillsOnlyProperty Instance = new ShowPillsOnlyProperty();
	}
	#endregion
}
