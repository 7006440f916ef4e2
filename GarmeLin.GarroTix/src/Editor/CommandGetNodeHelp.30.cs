/*
 * Supplies a pattern-editor command that opens help for the selected pattern node. Text and Image
 * give the command's label and icon. Query and Exec both map the element's Type string to a help
 * page id through GetNodePageId, where -1 means no help exists. Query enables the command only
 * when a page id is found. Exec turns the same id into a link with
 * LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and hands it to Process.Start. No state is
 * kept between calls, so each call reads BaseElement afresh.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using System.Runtime.CompilerServices;

using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Gets help for a node
    /// </summary>
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Resources.Messages.CmdGetNodeHelp; }
        }

        public override Image Image
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The id is computed again on every query, so the enabled state follows whichever node
            // BaseElement currently points to.
            int nodePageId = GetNodePageId(this.BaseElement);
            // Only -1 disables the command. Any other id enables it, including one that several
            // node types share.
            status.State = (nodePageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Exec(CommandData cmdData)
        {
            int nodePageId;
            nodePageId = GetNodePageId(this.BaseElement);
            // The id is checked again here because Exec does not depend on Query having run first.
            // Without this check, a -1 id would be turned into a link.
            if (nodePageId != -1)
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageId));
        }

        /// <summary>
        /// Maps a node's Type string to a help page id by exact, case-sensitive match. Several
        /// types share one id: for example, "Tabs" and "TabsFilters" both return 19924, and
        /// "Action" and "ActionInCombo" both return 20556. A type with no matching case, or a null
        /// Type, matches no label and falls through to the final -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string nodeType = (string)baseElement.Type;

            switch (nodeType)
            {
                case "Instance":
                    return 20477;
                case "General":
                    return 20480;
                case "Events":
                    return 20513;
                case "Event":
                    return 20516;
                case "Rules":
                    return 20510;
                case "Rule":
                    return 20511;
                case "Variable":
                    return 20006;
                case "Actions":
                    return 20544;
                case "Action":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "ActionInCombo":
                    return 20556;

                case "FormSection":
                    return 20527;
                case "AttributesSection":
                    return 20582;
                case "AttributesInFormSection":
                case "LayoutAttributes":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LayoutContent":
                    return 20896;
                case "LayoutVariable":
                    return 20899;
                case "Tabs":
                case "TabsFilters":
                    return 19924;
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "GroupFilters":
                case "Group":
                    return 19922;
                case "ColumnFilter":
                case "Column":
                    return 19990;
                case "ColumnsFilters":
                case "Columns":
                    return 19923;
                case "FilterAttribute":
                    return 20008;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                case "OrderAttribute":
                    return 20056;
                case "PromptInItem":
                    return 20481;

                case "Attributes":
                    return 20551;
                case "Attribute":
                    // "Attribute" is the only type whose id depends on where the node sits. Under
                    // a parent of type "Attributes" it returns 20007; under any other parent it
                    // returns 19988. The parent is read through BaseElement, which is the same
                    // element that both callers pass in.
                    if ((string)this.BaseElement.Parent.Type == "Attributes")
                        return 20007;
                    return 19988;
                case "ControlInfo":
                    return 20028;
                case "ControlInfoValues":
                    // These control-info types are listed explicitly, but they return the same -1
                    // as unknown types, so the command is disabled on them.
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "Filter":
                    return 20000;
                case "FixedData":
                    return 20485;
                case "Orders":
                    return 20002;
                case "Order":
                    return 20011;
                case "Modes":
                    return 20496;
                case "TabularModes":
                    return 20500;
                case "Link":
                    return 20492;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;

                case "WorkWith":
                    return 20446;
                case "Transaction":
                    return 20435;
                case "EntityManager":
                    return 20448;
                case "ParalelTransaction":
                    return 20501;
                case "SubWorkWith":
                    return 20479;
                case "WebComponent":
                    return 20530;
                case "AdvancedFilters":
                    return 20593;
                case "DataSelector":
                    return 20507;

                // Both conversion message types share a single help page.
                case "GeneXus90WaringInConversion":
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
                case "SimpleOrder":
                    return 21037;

                case "VariablesDefinition":
                    return 20520;
                case "SDTItemDefinition":
                    return 20526;
                case "SDTDefinition":
                    return 20525;
                case "Parameters":
                    return 20505;
                case "Parameter":
                    return 20506;
                case "BusinessComponentDefinition":
                    return 20524;
                case "VariableDefinition":
                    return 20522;

                case "Components":
                    return 20540;
                case "UserDefined":
                    return 20541;

                case "BusinessAnalysisView":
                    return 21393;
                case "QueryObject":
                    return 21394;
                case "PopOver":
                    return 21604;
                case "EntitySummary":
                    return 21605;
            }
            // This is reached for every type not listed above. Query then disables the command,
            // and Exec does nothing.
            return -1;
        }
    }
}
