/*
 * Restores default content for the KB objects generated from a pattern instance element. Query
 * enables the command only when at least one generated object has a non-default part. Exec applies
 * defaults to every such object and writes an output line for each one where ApplyDefaultAllParts
 * returns true. It then handles the element's description property.
 */
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System.Linq;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandRestoreKBObjectDefaults : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdRestoreKBObjectDefaults;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement elem = (BaseElement as PatternInstanceElement);

            foreach (KBObject o in K2BESPattern.GetGeneratedObjectsForElement(elem).Where(o => KBObjectPartDefaultsHelper.HasNonDefaultPart(o)))
            {
                if (KBObjectPartDefaultsHelper.ApplyDefaultAllParts(o))
                    CommonServices.Output.AddLine(string.Format(Messages.DefaultValueRestoredForObject, o.QualifiedNameString));
            }

            // A default description is simply reset. A customized one is read, reset and written
            // back, so the text the user sees stays the same while the property is cleared and set
            // again.
            if (elem.Attributes.IsPropertyDefault("description"))
                elem.Attributes.ResetProperty("description");
            else
            {
                string description = elem.Attributes.GetPropertyValue<string>("description");
                elem.Attributes.ResetProperty("description");
                elem.Attributes.SetPropertyValue("description", description);
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            status.State = K2BESPattern.GetGeneratedObjectsForElement(BaseElement as PatternInstanceElement).Any(o => KBObjectPartDefaultsHelper.HasNonDefaultPart(o)) ? CommandState.Enabled : CommandState.Disabled;
        }
    }
}
