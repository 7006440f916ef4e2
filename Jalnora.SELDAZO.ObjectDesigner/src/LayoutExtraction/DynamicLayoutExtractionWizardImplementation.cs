/*
 * Base for wizards that extract a dynamic layout from a knowledge base object.
 */
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.ObjectDesigner.LayoutExtraction
{
    public abstract class DynamicLayoutExtractionWizardImplementation
    {
        public abstract void Execute(KBObject kbo);
    }
}
