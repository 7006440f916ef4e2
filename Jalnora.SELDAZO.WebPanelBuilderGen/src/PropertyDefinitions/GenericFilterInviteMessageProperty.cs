/*
 * Defines the generic filter's invite message. It is shown only while the generic filter is
 * included, and its default comes from the web panel designer settings of the owning node's form
 * part.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class GenericFilterInviteMessageProperty : Property<string>
	{
		public static readonly GenericFilterInviteMessageProperty Instance = new GenericFilterInviteMessageProperty();

		private GenericFilterInviteMessageProperty()
			: base("GenericFilterInviteMessage", "Generic filter invite message")
		{
			Category = "item\\Generic filter";
			VisibleResolver = IncludeGenericFilterProperty.GenericFilterPropertyVisibility;
			DefaultResolver = new MyDefaultResolver();
		}

		private class MyDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return null;
			}

			/// <summary>
			/// The null-conditional skips the whole chain when there is no owner node, so the value
			/// stays null and false is returned. A null message in the settings gives the same
			/// result.
			/// </summary>
			public bool GetDefaultValue(Artech.Common.Properties.IPropertyBag properties, out object value)
			{
				value = ObjectDesignerResolverHelper
					.GetOwnerNode(properties)
					?.FormDesignerPart
					.GetSettingsProperties<WebPanelDesignerSettings>()
					.GenericFilterInviteMessage;
				return value != null;
			}
		}
	}
}
