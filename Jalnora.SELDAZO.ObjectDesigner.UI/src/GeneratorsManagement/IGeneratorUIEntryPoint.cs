using System;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.GeneratorsManagement
{
	/// <summary>
	/// UI side of a designer generator. GeneratorUIManager.LoadGenerators creates it from its type
	/// name through a public parameterless constructor and keeps it under ObjectGeneratorId.
	/// </summary>
	public interface IGeneratorUIEntryPoint
	{
		Guid ObjectGeneratorId { get; }

		/// <summary>
		/// Called once, before the entry point is registered; it registers the generator's node
		/// commands, object generators and creation processes.
		/// </summary>
		void InitializeUIGenerator();

		/// <summary>
		/// The wizard that extracts a dynamic layout from an object of the generator.
		/// </summary>
		LayoutExtraction.DynamicLayoutExtractionWizardImplementation GetDynamicLayoutExtractor();

		/// <summary>
		/// Runs the generator's wizard that builds a design from a template for the part; returns the design's data, or
		/// null when the wizard is cancelled.
		/// </summary>
		string CreateBasedOnTemplate(FormDesignerPart formDesignerPart);
	}
}
