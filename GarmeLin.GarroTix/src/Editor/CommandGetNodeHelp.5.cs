/*
 * Supplies a help command for nodes in the pattern editor: it maps the current element's Type
 * string to a numeric page id and, when one is found, turns that id into a link and starts it.
 * Query and Exec each call GetNodePageId on the current BaseElement, so the command is enabled
 * exactly when Exec would have a page to open. No state is kept between calls, and -1 is the
 * shared "no help page" result that both methods test.
 */
using System;
using System.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Helpers;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Holds no fields; every member works from the inherited BaseElement, so each lookup reflects
    /// whichever element is set at the time of the call.
    /// </summary>
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// The caption is read from the Messages resources on each access rather than cached.
        /// </summary>
        public override string Text
        {
            get { return GarmeLin.GarroTix.Resources.Messages.CmdGetNodeHelp; }
        }

        public override System.Drawing.Image Image
        {
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(BaseElement);
            // Only a recognised element type enables the command; for example, an element of type
            // "Rules" maps to 20510 and enables it, while an unlisted type yields -1 and disables
            // it.
            status.State = (pageId != -1) ? CommandState.Enabled: CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is recomputed rather than carried over from Query, so Exec stays consistent
            // if the element changed or Exec runs without a prior Query.
            int pageId = GetNodePageId(BaseElement);
        
            // This guard keeps unknown types from reaching GetLinkForPageId with the -1 sentinel.
            if (pageId != -1)
            {
                // The link string is handed to Process.Start, which launches whatever handler the
                // system associates with it.
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Matches Type with an ordinal, case-sensitive string switch; a null Type falls through to
        /// the final return, as does any name not listed.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {           
            string type = baseElement.Type;
            
            // Several names share one id: "Tabs" and "TabsFilters" both give 19924, and "Column"
            // and "ColumnFilter" both give 19990, so a node and its filter counterpart open the
            // same page.
            switch (type)
            {
                case "Rule":
                    return 20511;
                case "Rules":
                    return 20510;
                case "Parameter":
                    return 20506;
                case "Parameters":
                    return 20505;
                case "LayoutVariable":
                    return 20899;
                case "LayoutContent":
                    return 20896;
                case "LayoutAttributes":
                    return 19925;
                case "EntityManager":
                    return 20448;
                case "Actions":
                    return 20544;
                case "Action":
                    return 20556;
                case "ActionGroup":
                    return 20557;
                case "PromptInItem":
                    return 20481;
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "TabsFilters":
                    return 19924;
                case "Tabs":
                    return 19924;
                case "TabFilter":
                    return 19978;
                case "Tab":
                    return 19978;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "OrderAttribute":
                    return 20056;
                case "SimpleOrder":
                    return 21037;
                case "LineSeparatorFilters":
                    return 19917;
                case "LineSeparator":
                    return 19917;
                case "Components":
                    return 20540;
                case "Columns":
                    return 19923;
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                    return 19990;
                case "ColumnFilter":
                    return 19990;
                case "Transaction":
                    return 20435;
                case "ParalelTransaction":
                    return 20501;
                case "WorkWith":
                    return 20446;
                case "SubWorkWith":
                    return 20479;
                case "DataSelector":
                    return 20507;
                case "WebComponent":
                    return 20530;
                case "SDTItemDefinition":
                    return 20526;
                case "SDTDefinition":
                    return 20525;
                case "BusinessComponentDefinition":
                    return 20524;
                case "VariableDefinition":
                    return 20522;
                case "VariablesDefinition":
                    return 20520;
                case "VariableInFormSection":
                    return 19986;
                case "Variable":
                    return 20006;
                case "EntitySummary":
                    return 21605;
                case "PopOver":
                    return 21604;
                case "BusinessAnalysisView":
                    return 21393;
                case "QueryObject":
                    return 21394;
                case "FormSection":
                    return 20527;
                case "AttributesSection":
                    return 20582;
                case "AttributesInFormSection":
                    return 19925;
                case "Modes":
                    return 21984;
                case "TabularModes":
                    return 20500;
                case "General":
                    return 20480;
                case "Instance":
                    return 20477;
                case "UserDefined":
                    return 20541;
                case "Events":
                    return 20513;
                case "Event":
                    return 20516;
                case "FixedData":
                    return 20485;
                case "ControlInfo":
                    return 20028;
                case "Link":
                    return 20492;
                case "Group":
                    return 19922;
                case "GroupFilters":
                    return 19922;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "AdvancedFilters":
                    return 20593;
                case "Argument":
                    return 20430;
                case "Arguments":
                    return 20414;
                case "Attributes":
                    return 20551;
                case "Attribute":
                    // This is the only case that looks beyond the element itself: an Attribute
                    // whose parent has type "Attributes" gives 20007, and any other parent gives
                    // 19988. Because it reads Parent.Type, it relies on the element having a
                    // parent.
                    if (baseElement.Parent.Type == "Attributes") return 20007;
                    return 19988;
            }
            // This is the sentinel for "no help page". Query and Exec both compare against this
            // exact value, so changing it means changing them too.
            return -1;
        }
    }
}
