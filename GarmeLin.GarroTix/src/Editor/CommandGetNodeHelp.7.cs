/*
 * Adds a pattern editor command that opens a help page for the selected node. GetNodePageId maps
 * the node's type string to a numeric page id. Query enables the command only when that lookup
 * finds an id. Exec repeats the lookup, turns the id into a target string through
 * LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and passes it to Process.Start. No state is
 * kept between calls: both methods read BaseElement afresh each time.
 */
using System;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers.Structure;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using System.Diagnostics;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using GarmeLin.GarroTix.Helpers;
using Jalnora.SELDAZO.Common.Forms;
using System.Windows.Forms;
using Artech.Common.Helpers.TypeSystem;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Editor command whose availability and action both depend only on the type of the current
    /// BaseElement and, for one type, its parent.
    /// </summary>
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text => Messages.CmdGetNodeHelp;

        /// <summary>
        /// Icon.ToBitmap builds a new Bitmap, so every read of this property returns a fresh image.
        /// </summary>
        public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        /// <summary>
        /// Greys the command out for node types with no mapped page, so the menu entry appears
        /// enabled only where Exec would actually open something.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int wikiId = GetNodePageId(this.BaseElement);
            status.State = (wikiId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        /// <summary>
        /// The id is looked up again rather than taken from Query, and the -1 check is repeated, so
        /// calling Exec directly on an unmapped node does nothing instead of building a target for
        /// page -1.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int wikiId = GetNodePageId(this.BaseElement);

            if (wikiId != -1)
            {
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiId));
            }
        }

        /// <summary>
        /// Returns the help page id for a node type, or -1 when the type is not listed; callers
        /// treat -1 as "no help available".
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string nodeType = baseElement.Type;

            // String switch cases match exactly and case-sensitively, so "attribute" or a type
            // with extra spaces falls through to -1, as does a null Type. Several types
            // deliberately share one id, for example Tab and TabFilter both give 19978.
            switch (nodeType)
            {
                case "AdvancedFilters":
                    return 20593;
                case "SimpleOrder":
                    return 21037;
                case "LayoutContent":
                    return 20896;
                case "LayoutVariable":
                    return 20899;
                case "BusinessAnalysisView":
                    return 21393;
                case "QueryObject":
                    return 21394;
                case "PopOver":
                    return 21604;
                case "EntitySummary":
                    return 21605;
                case "SDTDefinition":
                    return 20525;
                case "Actions":
                    return 20544;
                case "ActionGroup":
                    return 20557;
                case "Attribute":
                    // Only "Attribute" depends on context: the parent element is cast to
                    // PatternInstanceElement and its Type decides the page. Under a parent of type
                    // "Attributes" the result is 20007; under any other parent type it is 19988.
                    // This reads BaseElement, not the baseElement parameter.
                    if (((PatternInstanceElement)BaseElement.Parent).Type == "Attributes")
                    {
                        return 20007;
                    }
                    else
                    {
                        return 19988;
                    }
                case "Attributes":
                    return 20551;
                case "Instance":
                    return 20477;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Action":
                    return 20556;
                case "Rules":
                    return 20510;
                case "Rule":
                    return 20511;
                case "DataSelector":
                    return 20507;
                case "LayoutAttributes":
                    return 19925;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
                case "Link":
                    return 20492;
                case "Group":
                    return 19922;
                case "Tabs":
                    return 19924;
                case "ColumnsFilters":
                    return 19923;
                // Columns and ColumnsFilters return the same id, 19923, just as Column and
                // ColumnFilter share 19990.
                case "Columns":
                    return 19923;
                case "Column":
                    return 19990;
                case "ColumnFilter":
                    return 19990;
                case "Tab":
                    return 19978;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "FixedData":
                    return 20485;
                case "Modes":
                    return 21984;
                case "TabularModes":
                    return 20500;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "OrderAttribute":
                    return 20056;
                case "Parameter":
                    return 20506;
                case "Parameters":
                    return 20505;
                case "ParalelTransaction":
                    return 20501;
                case "PromptInItem":
                    return 20481;
                case "General":
                    return 20480;
                case "Components":
                    return 20540;
                case "SDTItemDefinition":
                    return 20526;
                case "SubWorkWith":
                    return 20479;
                case "UserDefined":
                    return 20541;
                case "Variable":
                    return 20006;
                case "VariableDefinition":
                    return 20522;
                case "VariablesDefinition":
                    return 20520;
                case "VariableInFormSection":
                    return 19986;
                case "AttributesInFormSection":
                    return 19925;
                case "WebComponent":
                    return 20530;
                case "WorkWith":
                    return 20446;
                case "Transaction":
                    return 20435;
                case "EntityManager":
                    return 20448;
                case "LineSeparator":
                    return 19917;
                case "TabFilter":
                    return 19978;
                case "LineSeparatorFilters":
                    return 19917;
                // Both conversion node types lead to the same page, 20504.
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
                case "AttributesSection":
                    return 20582;
                case "ControlInfo":
                    return 20028;
                case "TabsFilters":
                    return 19924;
                case "GroupFilters":
                    return 19922;
                case "FormSection":
                    return 20527;
                case "BusinessComponentDefinition":
                    return 20524;
            }
            // Sentinel for unmapped types, checked by both Query and Exec; a newly added node type
            // has no help until a case is added above.
            return -1;
        }
    }
}
