/*
 * Supplies the default object name for a business analysis view node. The default resolver reaches
 * the designer node through the property manager's owner, joins the node's object name with its
 * parent's internal name, and puts that into the model's component name pattern. Names are checked
 * by a non-empty-string validator.
 */
using System;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	//Do not put Resolver attribute, since the default resolver has no dependencies and the resolver after creating the node is not evaluated.
	public class BAVObjectNameProperty : LanviRa.Utils.Property<string>
	{
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		protected BAVObjectNameProperty()
			: base("objectName", "Object name")
		{
			// The default resolver declares no dependencies, so the default is not tied to other
			// properties.
			DefaultResolver = new LocalDefaultResolver();
			ValidResolver = new LanviRa.Utils.NotEmptyStringPropertyValidResolver(EmptyStringArray);
		}

		public static BAVObjectNameProperty Instance { get; } = new BAVObjectNameProperty();

		class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return EmptyStringArray;
			}
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				PropertyManager pm = properties as PropertyManager;
				if (pm != null && (pm).Owner is BaseDesignerNodeAttributes)
				{
					BusinessAnalysisViewNode node = ((BaseDesignerNodeAttributes)(pm).Owner).Node as BusinessAnalysisViewNode;
					if (node != null)
					{
						// For example, an object named "Customer" under a parent with internal
						// name "Grid1" gives "CustomerGrid1".
						string realObjectName = node.KBObject.Name + node.Parent.InternalName;
						// Replaces the "<ObjectName>" keyword in the model's naming pattern with
						// the joined name.
						value = LanviRa.Utils.Helpers.Strings.ReplaceKeyword(GlobalSettings.GetBusinessAnalysisComponentNameStructure(ResolverHelper.GetModel(properties)), "<ObjectName>", realObjectName);
						return true;
					}
				}
				// Any other owner or node type yields no default and returns false.
				value = null;
				return false;
			}
		}
	}
}
