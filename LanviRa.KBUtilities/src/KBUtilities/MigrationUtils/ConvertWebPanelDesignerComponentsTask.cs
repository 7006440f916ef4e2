/*
 * A Task whose Execute calls WebPanelDesignerComponentsConverter.ConvertAttributesReferences on
 * the model and always returns true.
 */
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;

namespace LanviRa.KBUtilities.MigrationUtils
{
    public class ConvertWebPanelDesignerComponentsTask : Task
    {

        public override bool Execute(KBModel model)
        {

            WebPanelDesignerComponentsConverter.ConvertAttributesReferences(model);

            return true;
        }
    }
}
