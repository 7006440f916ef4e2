/*
 * UI package that sets up several editors when the package is initialized. It assigns
 * ActivityLogEditor to the activity log items property, subscribes to failed-save validation so
 * the failing object can be reopened, and registers the pill editor for EnumValuesPills. It also
 * routes tool window creation for the preview window id to that window's own factory.
 */
using Artech.Architecture.Common.Packages;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions.Pills;
using SELDAZO.Packages.Editors.UI.Editor;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.Runtime.InteropServices;

namespace SELDAZO.Packages.Editors.UI
{
	/// <summary>
	/// The Guid attribute fixes the type's GUID, and the static Guid field reads it back through
	/// typeof().GUID, so the two always match.
	/// </summary>
	[Guid("D4B18C0A-2821-4A3F-B79D-615BD8A63812")]
	public class LanviRaEditorsUIPackage : AbstractPackageUI, IGxPackageUI
	{
		public static readonly Guid Guid = typeof(LanviRaEditorsUIPackage).GUID;
		public override string Name { get { return "LanviRaEditorsUI"; } }
		public override void Initialize(IGxServiceProvider services)
		{
			base.Initialize(services);

			// The editor is assigned by type full name, not by type.
			ActivityLogItemsProperty.PropertyDefinition.EditorTypeName = typeof(ActivityLogEditor).FullName;
			// The handler is attached to a static event on KBObjectUtils, and this happens on
			// every call to Initialize.
			KBObjectUtils.ValidationExceptionOnSave += new KBObjectUtils.ValidationExceptionOnSaveHandler(ValidationExeptionOnSaveHandler);
			AddUITypeEditor<EnumValuesPillsEditor, EnumValuesPills>();
		}

		private void ValidationExeptionOnSaveHandler(Artech.Architecture.Common.Objects.KBObject obj)
		{
			// The object is reopened only when the model-level property returns true for the
			// object's model.
			if (LanviRa.Utils.PropertiesDefinition.OpenFailedSaveObjectProperty.Instance.GetValue(obj.Model))
			{
				LanviRa.Utils.UI.Helpers.OpenUnsavedObject(obj);
			}
		}

		public override IToolWindow CreateToolWindow(Guid toolWindowId)
		{
			// The preview window is prepared and returned by its own factory. The base class
			// creates and returns the tool window for every other id.
			if (toolWindowId.Equals(LanviRaPreviewWindow.guid))
				return LanviRaPreviewWindow.GetPreviewWindow(null);

			return base.CreateToolWindow(toolWindowId);
		}
	}
}
