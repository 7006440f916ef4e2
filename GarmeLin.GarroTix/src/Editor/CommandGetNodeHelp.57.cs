/*
 * Maps the selected pattern node to a help page id and opens the link built from that id. Query
 * and Exec each call GetNodePageId on the current BaseElement, so the command is enabled exactly
 * when Exec would find a page, and -1 serves as the shared "no page" marker. GetNodePageId is a
 * lookup on the node's type string, and one of its cases also reads the parent node's type.
 */
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Custom;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using System.Drawing;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
	/// Implements the function for the Help option.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// Menu caption, read from the localized message resources each time the property is read.
        /// </summary>
        public override string Text
        {
            get { return Resources.Messages.CmdGetNodeHelp; }
        }

        /// <summary>
        /// Builds a new bitmap from the shared help icon on every read of the property.
        /// </summary>
        public override Image Image
        {
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        /// <summary>
        /// Enables the command only when the selected node's type has a page id. Any unmapped type,
        /// as well as ControlInfoValues and ControlInfoValue, yields -1 and disables it.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int wikipageid = GetNodePageId(this.BaseElement);

            status.State = (wikipageid != -1) ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            // The id is looked up again rather than kept from Query, so Exec acts on whatever
            // element is current when it runs.
            int wikipageid = GetNodePageId(this.BaseElement);
            // Repeats the -1 check, so an Exec reached without a prior Query does nothing for
            // unmapped nodes.
            if (wikipageid != -1)
            {
                // The constants helper turns the page id into a link string, and Process.Start
                // then launches that string as the process target.
                string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikipageid);

                Process.Start(url);
            }
        }


        /// <summary>
        /// Matching is by exact, case-sensitive comparison on Type. Several labels share one page:
        /// for example, Group and GroupFilters both return 19922.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            var type = baseElement.Type;
            switch (type)
            {
                case "Instance":
                    return 20477;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;
                case "Action":
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "Actions":
                    return 20544;
                // An Attribute node gets a different page depending on its parent: under an
                // Attributes node it returns 20007, and anywhere else it returns 19988. The parent
                // is read from BaseElement rather than from the argument, but both callers pass
                // BaseElement, so these are the same object.
                case "Attribute":
                    if (this.BaseElement.Parent.Type == "Attributes")
                        return 20007;
                    return 19988;
                case "Attributes":
                    return 20551;
                case "ControlInfo":
                    return 20028;
                // These two types are listed explicitly as having no page. They return -1 just
                // like unknown types, so the command is disabled on them.
                case "ControlInfoValues":
                case "ControlInfoValue":
                    return -1;
                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "PromptInItem":
                    return 20481;
                case "Group":
                case "GroupFilters":
                    return 19922;
                case "Tabs":
                case "TabsFilters":
                    return 19924;
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Column":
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
                case "AttributesInFormSection":
                case "LayoutAttributes":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparator":
                case "LineSeparatorFilters":
                    return 19917;
                case "GeneXus90ErrorToFixInConversion":
                case "GeneXus90WaringInConversion":
                    return 20504;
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
            }
            // Any type not listed above falls through to -1, the value that both Query and Exec
            // treat as "no help page".
            return -1;
        }
    }
}
