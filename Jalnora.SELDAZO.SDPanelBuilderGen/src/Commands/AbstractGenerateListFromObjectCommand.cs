/*
 * Creates a new SD panel whose form holds a grid built from a source KB object, then opens it in
 * the editor. Execute first makes sure the designer resources and theme definition are current. It
 * then asks for a grid render and layout, and for transaction sources it also asks whether to use
 * attributes. Cancelling any of these steps returns without creating a panel. Subclasses supply
 * only the name, icon, source object type and datasource kind, and the datasource kind decides
 * both the extra dialog and how the grid is generated.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Controls.Basic;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using System.Diagnostics.Contracts;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Packages.Patterns.WorkWithDevices.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.SDPanelBuilderGen.MobileDesignSystemConfiguration;
using Jalnora.SELDAZO.SDPanelBuilderGen.Services;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Commands
{
	internal abstract class AbstractGenerateListFromObjectCommand : IGenerateFromKBObjectImplementation
	{
		public abstract String Name { get; }
		public abstract Image Image { get; }
		public abstract Guid ObjectFromType { get; }
		/// <summary>
		/// Datasource kind passed to grid generation; only Transaction adds the attribute choice
		/// dialog in Execute.
		/// </summary>
		protected abstract Datasource_Enum SelectedDatasource { get; }

		public void Execute(KBObject obj)
		{
			if (!CheckResourcesVersion(obj.Model))
				return;

			// Stays true unless a transaction source's dialog says otherwise, so other datasources
			// always generate with attributes enabled.
			bool generateAttributes = true;
			GridRenderEnum gridRenderEnum = GridRenderEnum.FreeStyleGrid;
			DynamicLayoutDefinition dynamicLayoutDefinition = null;
			// The chosen render and layout are read only on OK; any other result aborts the
			// command.
			using (SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog(obj.Model))
			{
				if (selectGridRenderDialog.ShowDialog() == DialogResult.OK)
				{
					gridRenderEnum = selectGridRenderDialog.GridRender;
					dynamicLayoutDefinition = selectGridRenderDialog.SelectedLayout;
				}
				else
					return;
			}

			if (this.SelectedDatasource == Datasource_Enum.Transaction)
			{
				using (SelectGridFieldControl selectgf = new SelectGridFieldControl())
				{
					if (selectgf.ShowDialog() == DialogResult.OK)
					{
						generateAttributes = selectgf.UseAttributes;
					}
					else
						return;
				}
			}

			SDPanel sdPanel = new SDPanel(obj.Model);
			// The panel is placed under the same parent as the source object.
			sdPanel.Parent = obj.Parent;
			sdPanel.Name = GenerateObjectCandidateName(obj);

			FormDesignerPart formPart = sdPanel.Parts.Get<FormDesignerPart>();
			// Binds the form part to the same designer generator manager whose resources
			// CheckResourcesVersion checked, before the grid is generated into its root element.
			formPart.SetGeneratorManager(formPart.GeneratorManagers.GetGeneratorManager(SDPanelDesignerEntryPoint._Id));

			GridAdditionActionHelper.GenerateGridStructure(formPart.RootElement, this.SelectedDatasource, obj, generateAttributes, gridRenderEnum, dynamicLayoutDefinition);

			UIServices.DocumentManager.OpenDocument(sdPanel, new OpenDocumentOptions());
		}

		/// <summary>
		/// Returns true at once when nothing is outdated and the theme definition is current.
		/// Otherwise it warns the user: OK updates the outdated resources and checks the theme
		/// before returning true, while Cancel returns false so Execute stops.
		/// </summary>
		private bool CheckResourcesVersion(KBModel model)
		{
			Package pkg = Artech.Architecture.Common.Packages.PackageManager.Manager.GetPackage(Package.Guid) as Package;
			IGeneratorManager manager = pkg.GetIGeneratorsManagers().GetGeneratorManager(SDPanelDesignerEntryPoint._Id);
			if (!manager.ContainsOutdatedResources(model) && MobileDSCController.IsUpToDateThemeDefinition(model))
			{
				return true;
			}

			if (StandardMessageBox.WarningOkCancel("Web Panel Designer basic objects are outdated. If you choose to continue, these objects will be consolidated in the KB."))
			{
				manager.UpdateOutdatedResourceObjects(model);
				MobileDSCController.CheckThemeDefinition(model);
			}
			else
			{
				return false;
			}
			return true;
		}

		private string GenerateObjectCandidateName(KBObject obj)
		{
			// For a source named Customer the candidate is CustomerList; the object type
			// provider's GetDefaultName then derives the final SD panel name from it for this
			// model.
			string candidateName = string.Format("{0}List", obj.Name);

			return Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage.GetObjectTypeProvider().GetDefaultName(obj.Model, candidateName, KBObjectDescriptor.Get(Artech.Genexus.Common.ObjClass.SDPanel));
		}

		#region Constructors
		protected AbstractGenerateListFromObjectCommand()
		{
			
		}
		#endregion
	}
}
