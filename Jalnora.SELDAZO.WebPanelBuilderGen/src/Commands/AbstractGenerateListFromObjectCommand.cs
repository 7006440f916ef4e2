/*
 * Creates a list web panel from a source knowledge-base object. Subclasses fix which object type
 * is accepted and which datasource kind the grid is built from. Execute runs in a fixed order:
 * resource version check, generator choice, render and layout dialog, an extra field dialog for
 * transactions only, then panel creation, grid generation and opening. A failed check or cancelled
 * dialog returns before any web panel is created.
 */
using System;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Utils.PropertiesDefinition;
using GXtra = Artech.Architecture.UI.Framework.Services.UIServices;
using GridRenderEnum = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridRenderEnum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal abstract class AbstractGenerateListFromObjectCommand : IGenerateFromKBObjectImplementation
	{
		public abstract string Name { get; }
		public abstract System.Drawing.Image Image { get; }

		public abstract Guid ObjectFromType { get; }

		protected abstract Datasource_Enum SelectedDatasource { get; }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Execute(KBObject obj)
		{
			// Stops here, without showing a message of its own, when the model's resources fail
			// the version check.
			if (!CommandHelpers.CheckResourcesVersion(obj.Model))
				return;

			WebFormGenerators_Enum webFormGenerator = WebFormGenerators_Enum.LayoutGenerator;
			// Responsive models get the web panel generator; all others keep the layout generator.
			if (WebFormDefaultsProperty.IsResponsive(obj.Model))
				webFormGenerator = WebFormGenerators_Enum.WebPanelGenerator;

			// Only the transaction branch can change this, so data provider and SDT sources always
			// generate with true.
			bool generateAttributes = true;
			SelectGridRenderDialog selectGridRenderDialog = new SelectGridRenderDialog(obj.Model, webFormGenerator);
			selectGridRenderDialog.WebFormGenerator = webFormGenerator;
			if (selectGridRenderDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				return;

			GridRenderEnum gridRenderEnum = selectGridRenderDialog.GridRenderEnum;
			// The cast throws if the chosen layout is not a DynamicLayoutDefinition.
			DynamicLayoutDefinition dynamicLayout = (DynamicLayoutDefinition)selectGridRenderDialog.SelectedLayout;
			if (SelectedDatasource == Datasource_Enum.Transaction)
			{
				SelectGridFieldControl selectGridFieldControl = new SelectGridFieldControl();
				if (selectGridFieldControl.ShowDialog() != System.Windows.Forms.DialogResult.OK)
					return;

				generateAttributes = selectGridFieldControl.UseAttributes;
			}

			WebPanel webPanel = new WebPanel(obj.Model);
			webPanel.Parent = obj.Parent;
			webPanel.Name = GenerateObjectCandidateName(obj);
			FormDesignerPart container = webPanel.Parts.Get<FormDesignerPart>();
			// The generator manager is set on the form part before the grid is generated into its
			// root element.
			container.SetGeneratorManager(container.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));

			GridAdditionActionHelper.GenerateGridStructure(container.RootElement, SelectedDatasource, obj, generateAttributes, gridRenderEnum, dynamicLayout);

			GXtra.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateObjectCandidateName(KBObject obj)
		{
			// For a source named Customer the candidate is CustomerList, which goes to the
			// provider's GetDefaultName for web panels.
			string name = $"{obj.Name}List";
			return Package.GetPackage.GetObjectTypeProvider().GetDefaultName(obj.Model, name, KBObjectDescriptor.Get(ObjClass.WebPanel));
		}
	}
}
