using System;

using Jalnora.SELDAZO.ObjectDesigner.UI.GeneratorsManagement;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.UI
{
    /// <summary>
    /// The registration for the Dynamic Layout extraction wizard
    /// </summary>
    public class WebPanelDesignerDynamicLayoutEntryPoint : IGeneratorUIEntryPoint
    {
        /// <summary>
        /// Returns the id declared by the same-named type in the
        /// Jalnora.SELDAZO.WebPanelBuilderGen namespace, which is a different type from this UI
        /// class.
        /// </summary>
        public Guid ObjectGeneratorId
        {
            get { return Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelDesignerDynamicLayoutEntryPoint._Id; }
        }


        public void InitializeUIGenerator()
        { }

        public ObjectDesigner.LayoutExtraction.DynamicLayoutExtractionWizardImplementation GetDynamicLayoutExtractor()
        {
            return new LayoutExtraction.LayoutExtractionWizard();
        }

        public string CreateBasedOnTemplate(ObjectDesigner.FormDesignerPart formDesignerPart)
        {
            // This entry point offers only layout extraction; template-based creation always
            // throws.
            throw new NotImplementedException();
        }
    }
}
