/*
 * Restores part defaults on the element's generated objects and reports each result to the output.
 * It takes the objects from K2BESPattern.GetGeneratedObjectsForElement and keeps only those where
 * KBObjectPartDefaultsHelper.HasNonDefaultPart is true. Query applies the same test, so the
 * command is Enabled only while at least one such object exists. After the loop the element's name
 * description property is reset so its menu text is rebuilt.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Resources;
using Artech.Packages.Patterns.Custom;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
    class CommandRestoreKBObjectDefaults : PatternEditorCommand
    {

        public CommandRestoreKBObjectDefaults(Artech.Packages.Patterns.Objects.PatternInstanceElement baseElement)
            : base(baseElement)
        { }

        public override string Text
        {
            get
            {
                return Messages.CmdRestoreKBObjectDefaults;
            }
        }

        public override void Exec(CommandData cmdData)
        {
            string errMsg = null;
            // Success writes a line with element type, element name, object type and qualified
            // name. A failure writes an error only when errMsg is non-empty, so a failure without
            // a message produces no output.
            foreach (var o in K2BESPattern.GetGeneratedObjectsForElement(BaseElement).Where(o => KBObjectPartDefaultsHelper.HasNonDefaultPart(o)))
                if (KBObjectPartDefaultsHelper.ApplyDefaultAllParts(o, out errMsg))
                    CommonServices.Output.AddLine(
                        string.Format(Messages.DefaultValueRestoredForObject, BaseElement.Type, BaseElement.Name, o.TypeDescriptor.Name, o.QualifiedNameString));
                else if (!string.IsNullOrEmpty(errMsg))
                    CommonServices.Output.AddErrorLine(string.Format(Messages.ErrorRestoreDefault,
                        o.QualifiedNameString, errMsg));

            // Refreshes BaseElement.Attributes menu because ApplyDefaultAllParts() may change the Description
            if (BaseElement.Attributes.IsPropertyDefault(K2BESPattern.NameDescriptionProperty))
                BaseElement.Attributes.ResetProperty(K2BESPattern.NameDescriptionProperty);
            else // Keep it but refresh menu 
            {
                // The value is read before the reset and written back afterwards, so a description
                // the user set is kept while still passing through ResetProperty.
                var backup = BaseElement.Attributes.GetPropertyValue<string>(K2BESPattern.NameDescriptionProperty);
                BaseElement.Attributes.ResetProperty(K2BESPattern.NameDescriptionProperty);
                BaseElement.Attributes.SetPropertyValue(K2BESPattern.NameDescriptionProperty, backup);
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Query enumerates the generated objects again on every call, using the same filter as
            // Exec.
            status.State = K2BESPattern.GetGeneratedObjectsForElement(BaseElement).Any(o => KBObjectPartDefaultsHelper.HasNonDefaultPart(o)) ?
                CommandState.Enabled : CommandState.None;
        }
    }
}
