/*
 * Generator UI entry point for the dynamic-layout generator. It does no initialisation, refuses
 * template-based creation, and returns a new LayoutExtractionWizard each time a layout extractor
 * is requested.
 */
using System;
using Jalnora.SELDAZO.ObjectDesigner.UI.GeneratorsManagement;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using System.Windows.Forms;
using Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UI.Commands;
using Jalnora.SELDAZO.ObjectDesigner.LayoutExtraction;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutExtraction;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.UI
{
	class SDPanelDesignerDynamicLayoutEntryPoint : IGeneratorUIEntryPoint
	{
		public Guid ObjectGeneratorId
		{
			get
			{
				// The generator this UI entry point is tied to.
				return Jalnora.SELDAZO.SDPanelBuilderGen.SDPanelDesignerDynamicLayoutEntryPoint._Id;
			}
		}

		/// <summary>
		/// Registers nothing, so this generator adds no node commands.
		/// </summary>
		public void InitializeUIGenerator()
		{
		}

		public string CreateBasedOnTemplate(ObjectDesigner.FormDesignerPart formDesignerPart)
		{
			// Template-based creation is not supported and always throws.
			throw new NotSupportedException();
		}

		public DynamicLayoutExtractionWizardImplementation GetDynamicLayoutExtractor()
		{
			// A new wizard instance is returned on every call.
			return new LayoutExtractionWizard();
		}
	}
}
