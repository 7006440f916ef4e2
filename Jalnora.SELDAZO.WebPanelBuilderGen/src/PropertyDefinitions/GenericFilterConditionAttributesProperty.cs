/*
 * Defines the generic filter's list of condition attributes. The list is limited to Attribute
 * objects and is shown only while the generic filter is included. Its default comes from the
 * owning filters node.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class GenericFilterConditionAttributesProperty : Property<AttributeReferenceList>
	{
		public static readonly GenericFilterConditionAttributesProperty Instance = new GenericFilterConditionAttributesProperty();

		private GenericFilterConditionAttributesProperty()
			: base("GenericFilterConditionAttributes", "Generic filter condition attributes")
		{
			Category = "item\\Generic filter";
			ObjectTypes = new Guid[] { ObjClass.Attribute };
			ReferenceAttribute.DeclareReferences = ReferenceType.Undefined;
			// An empty list is allowed, but references to objects that are missing from the model
			// are not.
			ReferenceAttribute.AllowNone = true;
			ReferenceAttribute.AllowMissingObject = false;
			VisibleResolver = IncludeGenericFilterProperty.GenericFilterPropertyVisibility;
			DefaultResolver = new MyDefaultResolver();
		}

		private class MyDefaultResolver : IDefaultResolver
		{
			/// <summary>
			/// The default is resolved again whenever the include-generic-filter flag changes,
			/// because that flag chooses between the context's list and an empty one.
			/// </summary>
			static readonly string[] dependencies = { ((Property<bool>)IncludeGenericFilterProperty.Instance).Name };
			public string[] GetDependencies()
			{
				return dependencies;
			}

			/// <summary>
			/// Returns false and leaves no default when the owner is not a FiltersNode or the
			/// context gives null. Otherwise the default is the filter context's default attribute
			/// list when the generic filter is included, and an empty list when it is not.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				FiltersNode node = ObjectDesignerResolverHelper.GetOwnerNode(properties) as FiltersNode;
				if (node != null)
					value = node.IncludeGenericFilter ?
						node.FilterContext.GetConditionAttributesDefaultList() :
						AttributeReferenceList.Empty;
				return value != null;
			}
		}
	}
}
