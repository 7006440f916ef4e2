/*
 * Three property definitions for confirmation on an item: the confirm type, a flag for generating
 * a confirm-no subroutine, and the confirm message, each exposing its own singleton through a
 * hiding Instance.
 */
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
		internal class ConfirmProperty : LanviRa.Utils.Property<ConfirmTypeEnum>
		{
			static ConfirmProperty()
			{
				ConfirmCategory = "item\\Confirm";
				PropertyName = "Confirm";
				Instance = new ConfirmProperty();
			}

			static public new ConfirmProperty Instance { get; }
		}

		internal class GenerateConfirmNoSubroutineProperty : LanviRa.Utils.Property<bool>
		{
			static GenerateConfirmNoSubroutineProperty()
			{
				PropertyName = "GenerateConfirmNoSubroutine";
				Instance = new GenerateConfirmNoSubroutineProperty();
			}

			static public new GenerateConfirmNoSubroutineProperty Instance { get; }
		}

		internal class ConfirmMessageProperty : LanviRa.Utils.Property<String>
		{
			static ConfirmMessageProperty()
			{
				PropertyName = "ConfirmMessage";

				Instance = new ConfirmMessageProperty();
			}
			static public new ConfirmMessageProperty Instance { get; }

			public class LocalDefaultResolver : Artech.Common.Properties.IDefaultResolver
			{
				/// <summary>
				/// Takes the default message from the WebPanelDesignerSettings of the owning node's
				/// form designer part, and returns true even when ConfirmMessage is null.
				/// </summary>
				public bool GetDefaultValue(Artech.Common.Properties.IPropertyBag properties, out object value)
				{
					var _node = CommonHelpers.GetOwnerNode<ObjectDesigner.UDM.BaseDesignerNode>(properties);
					Nodes.Settings.WebPanelDesignerSettings _properties = ((ObjectDesigner.FormDesignerPart)_node.FormDesignerPart).GetSettingsProperties<Nodes.Settings.WebPanelDesignerSettings>();
					value = _properties.ConfirmMessage;
					return true;
				}

				public string[] GetDependencies()
				{
					// Returns null, so no dependency names are listed.
					return null;
				}
			}
	}
}
