/*
 * Adds a pattern-editor command that opens a help page for the selected node of a pattern
 * instance. Query and Exec both pass BaseElement to GetNodePageId, which maps the node's type name
 * to a numeric page id, with -1 meaning no page. Query uses that id to enable or disable the
 * command. Exec turns a valid id into a link through LanviRaPatternsConstants.WikiLinks and starts
 * a process with it. Nothing is stored between calls, so the id is looked up again on every query
 * and every execution.
 */
namespace GarmeLin.GarroTix.Editor
{
	using System;
	using System.Drawing;
	using System.Diagnostics ;

	using Artech.Common.Framework.Commands;
	using Artech.Packages.Patterns.Custom ;
	using Artech.Packages.Patterns.Objects ;
	using Jalnora.SELDAZO.Common.Helpers ;
	using Jalnora.SELDAZO.Common ;
    using GarmeLin.GarroTix.Resources ;

	
	internal class CommandGetNodeHelp : PatternEditorCommand
	{	

		public override string Text
		{
			// The caption comes from the Messages resource class rather than a literal string.
			get { return Messages.CmdGetNodeHelp ; }
		}


        public override Image Image
        {
            // Icon.ToBitmap creates a new Bitmap, so each read of this property returns a separate
            // Image object.
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap() ; }
        }


        public override void Query(CommandData cmdData, CommandStatus status)
		{
			int helpId = GetNodePageId( BaseElement ) ;

			// Only -1 disables the command. Every other id enables it, including ids that several
			// node types share.
			status.State = (helpId != -1) ? CommandState.Enabled : CommandState.Disabled ;
		}

        public override void Exec(CommandData cmdData)
        {
            // Exec repeats the lookup and the -1 check itself, so it does nothing for a node
            // without a page even when Query has not run first.
            int pageId = GetNodePageId(BaseElement);

            if (pageId != -1)
            {
                // The page id becomes a link through GetLinkForPageId, and Process.Start is given
                // that returned string.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// Maps the node's Type string to a page id, with -1 meaning no page. The Attribute case
        /// reads the BaseElement property's parent rather than the parameter. Both callers pass
        /// BaseElement, so the two agree.
        /// </summary>
        int GetNodePageId(PatternInstanceElement baseElement)
        {
            string type = baseElement.Type ;
            // A string switch compares case-sensitively. A null Type matches no case and reaches
            // the final return of -1.
            switch (type)
            {
                // For example, a node whose Type is exactly "WorkWith" yields 20446, while
                // "workwith" matches nothing and disables the command.
                case "WorkWith":
                    return 20446;
                case "SimpleOrder":
                    return 21037;
                case "Argument":
                    return 20430;
                case "GeneXus90ErrorToFixInConversion":
                    return 20504;
                case "WebComponent":
                    return 20530;
                case "Tab":
                    return 19978;
                case "Group":
                    return 19922;
                // Listing these types with -1 gives the same result as leaving them out: the
                // command is disabled for them.
                case "ControlInfoValues":
                    return -1;
                case "ControlInfo":
                    return 20028;
                case "Filter":
                    return 20000;
                case "Attribute":
                    // An Attribute directly under an "Attributes" node gets page 20007. An
                    // Attribute under any other parent, such as a filter or order node, gets
                    // 19988.
                    if (BaseElement.Parent.Type == "Attributes")
                    {
                        return 20007;
                    }
                    return 19988;
                case "Attributes":
                    return 20551;
                case "ControlInfoValue":
                    return -1;
                case "PromptInItem":
                    return 20481;
                case "Actions":
                    return 20544;
                case "AttributesSection":
                    return 20582;
                case "BusinessAnalysisView":
                    return 21393;
                case "AdvancedFilters":
                    return 20593;
                case "Arguments":
                    return 20414;
                // Several types share one page. GroupFilters uses Group's 19922, TabFilter uses
                // Tab's 19978, and ColumnFilter uses Column's 19990.
                case "GroupFilters":
                    return 19922;
                case "Modes":
                    return 20496;
                case "TabFilter":
                    return 19978;
                case "Tabs":
                    return 19924;
                case "ComboAction":
                    return 20557;
                case "LayoutAttributes":
                    return 19925;
                case "SubWorkWith":
                    return 20479;
                case "DataSelector":
                    return 20507;
                case "Link":
                    return 20492;
                case "Variable":
                    return 20006;
                case "VariableDefinition":
                    return 20522;
                case "Event":
                    return 20516;
                case "QueryObject":
                    return 21394;
                case "Column":
                    return 19990;
                case "ColumnFilter":
                    return 19990;
                case "FilterAttribute":
                    return 20008;
                case "AttributesInFormSection":
                    return 19925;
                case "Parameters":
                    return 20505;
                case "Transaction":
                    return 20435;
                case "Rules":
                    return 20510;
                case "ParalelTransaction":
                    return 20501;
                case "FixedData":
                    return 20485;
                case "Columns":
                    return 19923;
                case "Orders":
                    return 20002;
                case "OrderAttribute":
                    return 20056;
                case "LayoutContent":
                    return 20896;
                case "LayoutVariable":
                    return 20899;
                case "Action":
                    return 20556;
                case "ActionInCombo":
                    return 20556;
                case "Order":
                    return 20011;
                case "ColumnsFilters":
                    return 19923;
                case "PopOver":
                    return 21604;
                case "Parameter":
                    return 20506;
                case "TabularModes":
                    return 20500;
                case "UserDefined":
                    return 20541;
                case "Components":
                    return 20540;
                case "EntityManager":
                    return 20448;
                case "General":
                    return 20480;
                case "TabsFilters":
                    return 19924;
                case "LineSeparatorFilters":
                    return 19917;
                case "SDTDefinition":
                    return 20525;
                case "EntitySummary":
                    return 21605;
                // This type returns the same 20504 as GeneXus90ErrorToFixInConversion, so both
                // conversion nodes open one page.
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "FormSection":
                    return 20527;
                case "Instance":
                    return 20477;
                case "Rule":
                    return 20511;
                case "SDTItemDefinition":
                    return 20526;
                case "BusinessComponentDefinition":
                    return 20524;
                case "VariableInFormSection":
                    return 19986;
                case "Events":
                    return 20513;
                case "LineSeparator":
                    return 19917;
                case "VariablesDefinition":
                    return 20520;
            }
            // Any type not listed above falls through to -1, which Query turns into a disabled
            // command and Exec ignores.
            return -1;
        }
    }
}
