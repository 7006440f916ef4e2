/*
 * Property that holds a reference to a user-control object, limited to the user-control object
 * type, with nested resolvers for its default value and its visibility.
 */
using LanviRa.Utils;
using Jalnora.Common.Properties;
using System;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class AttributesComponentUserControlProperty : Property<KBObjectReference>
	{
		static AttributesComponentUserControlProperty()
		{
			Instance = new AttributesComponentUserControlProperty();
			Instance.ObjectTypes = new System.Guid[] { Jalnora.Common.Helpers.ModuleEntryPointHelper.UserControlGuid };
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			/// <summary>
			/// Takes the default from the model's general settings; when the settings or their
			/// ComponentUserControl are null, it returns false and no default is given.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings((KBModel)Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties));
				value = settings != null ? settings.ComponentUserControl : null;
				return value != null;
			}

			public string[] GetDependencies()
			{
				return new string[0];
			}
		}
		private class LocalVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return new string[0];
			}

			/// <summary>
			/// Visible only when the root element of the owning attributes node's form designer
			/// part is a web form whose generator is WebComponent.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				return ((Nodes.WebFormNode)(((ObjectDesigner.UDM.BaseDesignerNode)CommonHelpers.GetOwnerNode<Nodes.AttributesNode>(properties)).FormDesignerPart.RootElement as Nodes.WebFormNode)).WebFormGenerator == ObjectDesigner.Interop.WebFormGenerators_Enum.WebComponent;
			}
		}
	}
}
