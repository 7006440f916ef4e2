/*
 * Creates a new web panel that shows the details of an existing knowledge base object, after
 * asking the user through dialogs how to build it. Execute checks the resource version, picks the
 * form generator from the model, shows the attribute and layout dialog, and for transactions alone
 * also shows the grid field dialog. It then fills the panel's form from the source object and
 * opens it. Subclasses supply only the menu name, icon, source object type and datasource kind.
 */
using System;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen;

using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal abstract class AbstractGenerateDetailFromObjectCommand : IGenerateFromKBObjectImplementation
	{
		public abstract string Name { get; }
		public abstract System.Drawing.Image Image { get; }
		public abstract Guid ObjectFromType { get; }

		/// <summary>
		/// Chooses how the source object is read during generation, and whether the grid field
		/// dialog is shown (only for Transaction).
		/// </summary>
		protected abstract Datasource_Enum SelectedDatasource { get; }

		protected AbstractGenerateDetailFromObjectCommand()
		{ }

		public void Execute(KBObject obj)
		{
			bool result = true, generateAttributes = true, useStandardAttributes = true;
			DynamicLayoutDefinition layout = null;
			// If the version check fails, Execute returns before any dialog opens and nothing is
			// created.
			if (!CommandHelpers.CheckResourcesVersion(obj.Model))
				return;
			WebFormGenerators_Enum webFormGenerator = WebFormGenerators_Enum.Bootstrap;
			// Bootstrap is the default, and Responsive replaces it when the model's web form
			// defaults are responsive.
			if (WebFormDefaultsProperty.IsResponsive(obj.Model)) {
				webFormGenerator = WebFormGenerators_Enum.Responsive;
			}

			SelectAttributesRenderDialog chooseAttsForm = new SelectAttributesRenderDialog(obj.Model, webFormGenerator);
			chooseAttsForm.WebFormGenerator = webFormGenerator;
			if (chooseAttsForm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				result = false;
			}
			else
			{
				useStandardAttributes = chooseAttsForm.UseStandardAttributes;
				layout = (DynamicLayoutDefinition)chooseAttsForm.SelectedLayout;
			}

			// Cancelling either dialog leaves result false, so no web panel is created. For
			// non-transaction sources generateAttributes keeps its default of true.
			if (result && SelectedDatasource == Datasource_Enum.Transaction)
			{
				SelectGridFieldControl chooseControl = new SelectGridFieldControl();
				if (chooseControl.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				{
					result = false;
				}
				else
				{
					generateAttributes = chooseControl.UseAttributes;
				}
			}

			if (result)
			{
				WebPanel webPanel = new WebPanel(obj.Model);
				// The new panel is placed under the same parent as the source object.
				webPanel.Parent = obj.Parent;
				webPanel.Name = GenerateObjectCandidateName(obj);

				FormDesignerPart part = webPanel.Parts.Get<FormDesignerPart>();
				// The generator manager is set before GenerateAttributesStructure fills the root
				// element with the chosen attributes and layout.
				part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(WebPanelDesignerEntryPoint._Id));
				AttributesAdditionActionHelper.GenerateAttributesStructure(part.RootElement, SelectedDatasource, obj,
					                                                      generateAttributes, useStandardAttributes,
					                                                      layout);

				// The panel is only opened in the editor here. Nothing in this method saves it.
				UIServices.DocumentManager.OpenDocument(webPanel, new OpenDocumentOptions());
			}
		}

		private string GenerateObjectCandidateName(KBObject obj)
		{
			// For a source named Customer the base candidate is CustomerDetail, and the object
			// type provider's GetDefaultName for the WebPanel type returns the name actually used.
			string defaultDetailName = string.Format("{0}Detail", obj.Name);
			return Package.GetPackage.GetObjectTypeProvider().GetDefaultName(obj.Model, defaultDetailName,
																			 KBObjectDescriptor.Get(Artech.Genexus.Common.ObjClass.WebPanel));
		}
	}
}
