/*
 * Offers a help command on pattern instance elements: it maps the current element's type name to a
 * numeric page id and starts the link built from that id. Query and Exec each recompute the id
 * from BaseElement through GetNodePageId, with -1 meaning no page, so unmapped types get a
 * disabled command and Exec does nothing. No state is kept between calls; the only inputs are
 * BaseElement and, for attributes, the type of its parent.
 */
using System;
using System.Diagnostics;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Documents;
using Jalnora.Common.Framework.Commands;
using GarmeLin.SELDAZO.Common.Editor.PatternSpecific;
using GarmeLin.GarroTix.Objects;
using GarmeLin.SELDAZO.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.UI.Custom;
using Jalnora.Architecture.Common.Packages;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Common.Framework.Editor;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Editor command whose availability and action both depend only on the type of the element it
    /// is invoked on.
    /// </summary>
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            // The menu caption comes from the localized message resources.
            get { return GarmeLin.GarroTix.Resources.Messages.CmdGetNodeHelp; }
        }

        public override System.Drawing.Image Image
        {
            // Builds a new bitmap from the shared help icon each time the property is read.
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Availability is decided per element on every query, not cached, so it follows the
            // current selection.
            int nodePageId = GetNodePageId(this.BaseElement);
            // For example, an element of type "Column" yields 19990 and the command is enabled,
            // while an unlisted type yields -1 and it is disabled.
            status.State = (nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int nodePageId = GetNodePageId(this.BaseElement);

            // Repeats the -1 check because Exec can be reached without a preceding Query; an
            // unmapped type must not start a process.
            if (nodePageId != -1)
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
        }

        /// <summary>
        /// Pure lookup from element type name to page id, returning -1 for any type not listed;
        /// matching is exact and case-sensitive.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string elementType = baseElement.Type;
            // Several types share an id, such as "Tab" and "TabFilter" (19978), "Tabs" and
            // "TabsFilters" (19924), and "Group" and "GroupFilters" (19922), so they open the same
            // page.
            switch (elementType)
            {
                case "Parameter": return 20506;
                case "Parameters": return 20505;
                case "QueryObject": return 21394;
                case "Rules": return 20510;
                case "TabularModes": return 20500;
                case "Order": return 20011;
                case "Orders": return 20002;
                case "FormSection": return 20527;
                case "Column": return 19990;
                case "Columns": return 19923;
                case "Event": return 20516;
                case "AttributesInFormSection": return 19925;
                case "OrderAttribute": return 20056;
                case "EntityManager": return 20448;
                case "Tab": return 19978;
                case "Tabs": return 19924;
                case "Argument": return 20430;
                case "PromptInItem": return 20481;
                case "GroupFilters": return 19922;
                case "TabsFilters": return 19924;
                case "ColumnsFilters": return 19923;
                case "ColumnFilter": return 19990;
                case "FilterAttribute": return 20008;
                case "Filter": return 20000;
                case "FixedData": return 20485;
                case "LineSeparatorFilters": return 19917;
                case "LineSeparator": return 19917;
                case "GeneXus90WaringInConversion": return 20504;
                case "GeneXus90ErrorToFixInConversion": return 20504;
                case "Transaction": return 20435;
                case "Variable": return 20006;
                case "Rule": return 20511;
                case "WebComponent": return 20530;
                case "ParalelTransaction": return 20501;
                case "WorkWith": return 20446;
                case "SubWorkWith": return 20479;
                case "Action": return 20556;
                case "Link": return 20492;
                case "Actions": return 20544;
                case "ActionGroup": return 20557;
                case "BusinessAnalysisView": return 21393;
                case "AdvancedFilters": return 20593;
                case "Arguments": return 20414;
                case "SDTDefinition": return 20525;
                case "SDTItemDefinition": return 20526;
                case "VariablesDefinition": return 20520;
                case "VariableDefinition": return 20522;
                case "BusinessComponentDefinition": return 20524;
                case "DataSelector": return 20507;
                case "General": return 20480;
                case "Modes": return 21984;
                case "Events": return 20513;
                case "Components": return 20540;
                case "SimpleOrder": return 21037;
                case "AttributesSection": return 20582;
                case "ControlInfo": return 20028;
                case "Attributes": return 20551;
                case "Group": return 19922;
                // "Attribute" is the only case that depends on context rather than on the type
                // alone.
                case "Attribute":
                    {
                        // The parent is read from BaseElement, not from the parameter; both
                        // callers pass BaseElement, so they refer to the same element here.
                        string groupType = this.BaseElement.Parent.Type;
                        // An attribute directly under an "Attributes" node maps to 20007; under
                        // any other parent it maps to 19988.
                        if (groupType == "Attributes")
                            return 20007;
                        else
                            return 19988;
                    }
                case "PopOver": return 21604;
                case "Instance":
                    {
                        return 20477;
                    }

                case "UserDefined":
                    {
                        return 20541;
                    }
                case "EntitySummary":
                    {
                        return 21605;
                    }
                case "VariableInFormSection":
                    {
                        return 19986;
                    }
                case "TabFilter":
                    {
                        return 19978;
                    }
                case "LayoutAttributes":
                    {
                        return 19925;
                    }
                case "LayoutContent":
                    {
                        return 20896;
                    }
                case "LayoutVariable":
                    {
                        return 20899;
                    }
                // Any type not matched above reports -1, which both Query and Exec treat as no
                // help available.
                default: return -1;
            }
        }
    }
}
