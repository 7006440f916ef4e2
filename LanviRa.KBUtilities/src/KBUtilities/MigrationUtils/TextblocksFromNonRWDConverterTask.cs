/*
 * A task that runs WebPanelDesignerComponentsConverter.ConvertAttributesReferences on the model
 * and always reports success.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace LanviRa.KBUtilities.MigrationUtils
{
    public class TextblocksFromNonRWDConverterTask : Task
    {
        public override bool Execute(KBModel model)
        {
            WebPanelDesignerComponentsConverter.ConvertAttributesReferences(model);
            return true;
        }
    }
}
