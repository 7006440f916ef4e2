using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Activity-log class for actions. It inherits the nearest ancestor node's setting and falls
	/// back to a fixed default.
	/// </summary>
	public class ActionActivityLogClassProperty : Jalnora.SELDAZO.Common.ActivityLogClassProperty
	{
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }
		protected ActionActivityLogClassProperty()
		{
			DefaultResolver = new DefaultResolverClass();
		}

		public static ActionActivityLogClassProperty Instance { get; } = new ActionActivityLogClassProperty();

		class DefaultResolverClass : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}
			/// <summary>
			/// Resuelve el default del Acitivity Log Class
			/// </summary>
			/// <param name="properties"></param>
			/// <param name="value"></param>
			/// <returns></returns>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				if (properties is PropertyManager)
				{
					object propOwner = (properties as PropertyManager).Owner;
					// Only designer nodes have parents to inherit from. Any other owner goes
					// straight to the fixed default.
					if (propOwner is Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNodeAttributes)
					{	//If the owner has parents, search up on the parents for the ActivityLogClass property
						// Walks from the immediate parent to the root, and the first parent with a
						// non-null value wins.
						for (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent = (propOwner as Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNodeAttributes)?.Node?.Parent; parent != null; parent = parent.Parent)
						{
							value = parent.Attributes.GetPropertyValue<string>(Jalnora.SELDAZO.Common.ActivityLogClassProperty.Instance.Name);
							if (value != null) break;
						}
					}
				}
				// This default is used when no parent sets the property, and also when the owner
				// is not a designer node.
				if (value == null)
				{	//All types of objects have the same default.
					value = "ObjectAccess";
				}
				// Always returns true, so the property is never left without a default.
				return true;
			}
		}
	}
}
