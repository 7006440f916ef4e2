/*
 * Maps the type of the selected pattern instance element to a numeric wiki page id and uses that
 * id to drive a help command. Query and Exec each call GetNodePageId on the current base element.
 * The value -1 means there is no help page: Query then hides the command, and Exec returns without
 * doing anything. For any other id, Exec asks the wiki links helper for a link and passes it to
 * Process.Start. Because both methods go through the same lookup, that switch alone decides
 * whether the command appears and which page it opens.
 */
using System;
using System.Diagnostics;
using System.Drawing;

using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;

using Jalnora.Common.Helpers.Reflection;
using GarmeLin.GarroTix.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// This command gets help about the selected element in the EntityServices Wiki.
    /// </summary>
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// The menu caption is read from the localized Messages resources.
        /// </summary>
        public override string Text => Messages.CmdGetNodeHelp;
        /// <summary>
        /// ToBitmap creates a new Bitmap from the icon each time this property is read.
        /// </summary>
        public override Image Image => Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();

        /// <summary>
        /// Sets the command state from the page lookup. The command is shown enabled or hidden,
        /// never disabled.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int pageId = GetNodePageId(this.BaseElement);
            // A -1 comes from ControlInfoValue, ControlInfoValues or any unlisted type. It hides
            // the command instead of greying it out.
            status.State = (pageId == -1) ? CommandState.Invisible : CommandState.Enabled;
        }

        /// <summary>
        /// Repeats the lookup rather than relying on an earlier Query. A -1 here therefore still
        /// ends the command before Process.Start is reached.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            int pageId = GetNodePageId(this.BaseElement);
            if (pageId == -1)
                return;
            else
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
        }

        /// <summary>
        /// A lookup from the element's Type string to a page id. As with any C# string switch,
        /// matching is exact and case-sensitive, so a type spelled differently falls through to -1.
        /// Many types share a page: Group and GroupFilters both give 19922, and Tab and TabFilter
        /// both give 19978.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string baseElementType = baseElement.Type;

            // These two ids are kept in named locals because the switch below refers to them by
            // name rather than by literal.
            int SDTAttributesWikiPageID = 20007;
            int EntityMainTabPageId = 21393;

            switch (baseElementType)
            {
                case "Action":
                    return 20556;
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "Actions":
                    return 20544;
                // Attribute is the only case that looks at context. Under a parent whose Type is
                // "Attributes" it yields 20007 through SDTAttributesWikiPageID, and under any
                // other parent it yields 19988.
                case "Attribute":
                {
                    if (baseElement.Parent.Type == "Attributes")
                        return SDTAttributesWikiPageID;
                    else
                    {
                        return 19988;
                    }
                }
                case "Attributes":
                    return 20551;
                case "ControlInfo":
                    return 20028;
                // These two types map explicitly to -1, the same result as the default. The help
                // command therefore stays hidden for them.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfoValue":
                    return -1;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "PromptInItem":
                    return 20481;
                case "GroupFilters":
                    return 19922;
                case "Group":
                    return 19922;
                case "Tabs":
                    return 19924;
                case "TabsFilters":
                    return 19924;
                case "Tab":
                    return 19978;
                case "TabFilter":
                    return 19978;
                case "Columns":
                    return 19923;
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                    return 19990;
                case "ColumnFilter":
                    return 19990;
                case "FixedData":
                    return 20485;
                case "Link":
                    return 20492;
                case "Modes":
                    return 20496;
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
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "VariablesDefinition":
                    return 20520;
                case "SDTItemDefinition":
                    return 20526;
                case "BusinessComponentDefinition":
                    return 20524;
                case "VariableDefinition":
                    return 20522;
                case "SDTDefinition":
                    return 20525;
                case "WorkWith":
                    return 20446;
                case "SubWorkWith":
                    return 20479;
                case "DataSelector":
                    return 20507;
                case "General":
                    return 20480;
                case "ParalelTransaction":
                    return 20501;
                case "UserDefined":
                    return 20541;
                case "Components":
                    return 20540;
                case "Transaction":
                    return 20435;
                case "EntityManager":
                    return 20448;
                case "Variable":
                    return 20006;
                case "Rule":
                    return 20511;
                case "Rules":
                    return 20510;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
                case "FormSection":
                    return 20527;
                case "WebComponent":
                    return 20530;
                case "AttributesSection":
                    return 20582;
                case "LayoutAttributes":
                    return 19925;
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                    return 19917;
                case "LineSeparatorFilters":
                    return 19917;
                // Both conversion-message types point to the same page, 20504.
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "AdvancedFilters":
                    return 20593;
                case "SimpleOrder":
                    return 21037;
                case "LayoutVariable":
                    return 20899;
                case "LayoutContent":
                    return 20896;
                // Returns 21393 through the EntityMainTabPageId local.
                case "BusinessAnalysisView":
                    return EntityMainTabPageId;
                case "QueryObject":
                    return 21394;
                case "Instance":
                    return 20477;
                case "PopOver":
                    return 21604;
                case "EntitySummary":
                    return 21605;
            }

            // This sentinel is returned for every type not matched above. Both Query and Exec
            // treat it as meaning no help page, so any new element type needs its own case here
            // before help becomes available for it.
            return -1;
        }

    }
}
