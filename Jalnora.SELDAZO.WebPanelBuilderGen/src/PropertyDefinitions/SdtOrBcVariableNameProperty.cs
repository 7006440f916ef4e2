/*
 * Defines two singleton variable-name properties that both pass "InternalName" to their shared
 * base and differ only in how visibility is decided. The first borrows the visibility rule of
 * GridSdtOrBcProperty. The second shows itself only for an AttributesNode owner with a BasedOnSDT
 * that SDTHandlingHelper says is not inherited from the node's parent, and it reports BasedOnSDT
 * as its dependency. The base class also nests a default resolver that takes the value from the
 * owning node's SDTVariable variable name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class SdtOrBcVariableNameProperty : SdtOrBcVariableNamePropertyBase
	{
		SdtOrBcVariableNameProperty()
			: base("InternalName")
		{
			VisibleResolver = GridSdtOrBcProperty.VisibleRelatedProperty;
		}

		static SdtOrBcVariableNameProperty()
		{
			Instance = new SdtOrBcVariableNameProperty();
		}
	}

	public class BasedOnSdtOrBcVariableNameProperty : SdtOrBcVariableNamePropertyBase
	{
		BasedOnSdtOrBcVariableNameProperty()
			: base("InternalName")
		{
			VisibleResolver = new LocalVisibleResolver();
		}

		static BasedOnSdtOrBcVariableNameProperty()
		{
			Instance = new BasedOnSdtOrBcVariableNameProperty();
		}

		class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return _dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				AttributesNode node = ObjectDesignerResolverHelper.GetOwnerNode<AttributesNode>(properties);

				if (node != null && node.BasedOnSDT != null)
				{
					// A missing owner node or an unset BasedOnSDT keeps the property hidden;
					// otherwise visibility is the negation of the inheritance check.
					return !SDTHandlingHelper.MustInheritedSDT(node.Parent, node.BasedOnSDT);
				}
				else
					return false;
			}
		}

		static string[] _dependencies = { "BasedOnSDT" };
	}

	public partial class SdtOrBcVariableNamePropertyBase : Property<string>
	{
		class LocalDefaultResolver : IDefaultResolver
		{
			string[] dependencies;

			public LocalDefaultResolver(string dependsOnProperty)
			{
				dependencies = new string[] { dependsOnProperty };
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				BaseDesignerNode node = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);

				if (node != null)
				{
					// The lookup id is always SDTVariable; the constructor argument only sets the
					// reported dependency.
					value = node.GetVariableNameFromId("SDTVariable");
					return value != null;
				}
				else
				{
					value = null;
				}
				return false;
			}

			public string[] GetDependencies()
			{
				return dependencies;
			}
		}
	}
}
