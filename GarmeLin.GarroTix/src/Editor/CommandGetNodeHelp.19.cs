/*
 * Adds a help command to the pattern editor for the currently selected pattern element. Query and
 * Exec each look up an integer page id for BaseElement through GetNodePageId, where -1 means there
 * is no help page. Query uses that value to enable or disable the command. Exec turns a valid id
 * into a link through LanviRaPatternsConstants.WikiLinks and passes it to Process.Start.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;



namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{		

		public override string Text
		{
			get { return Resources.Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			// Icon.ToBitmap builds a new bitmap each time this property is read.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

        public override void Query(CommandData cmdData, CommandStatus status)
        {
			// The page id is worked out again on every query, so the state follows whichever
			// element is selected at that moment.
			int pageId = GetNodePageId(BaseElement);
            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}


		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(BaseElement);
			// Exec repeats the -1 check instead of relying on Query, so running it on an element
			// without a page does nothing.
			if (pageId != -1)
			{
				string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
				Process.Start(url);
			}
		}

	    private int GetNodePageId(PatternInstanceElement baseElement)
	    {
	        // Matching uses the exact, case-sensitive type string. Several node types share one
	        // id, either through stacked case labels or by repeating the number; for example, Tabs
	        // and TabsFilters both give 19924.
	        switch (baseElement.Type)
	        {
	            #region DataViewFormPattern WikiLinks
	            case "WebComponent": return 20530;
	            case "Actions": return 20544;
	            case "Action": return 20556;
	            case "ActionGroup": return 20557;
	            case "DataSelector": return 20507;
	            case "Arguments": return 20414;
	            case "Argument": return 20430;
	            case "Event": return 20516;
	            case "Events": return 20513;
	            case "Tabs": return 19924;
	            case "Tab": return 19978;
	            case "TabsFilters": return 19924;
	            case "TabFilter": return 19978;
	            case "AttributesSection": return 20582;
	            case "Group": return 19922;
	            case "GroupFilters": return 19922;
	            case "Columns":
	            case "ColumnsFilters": return 19923;
	            case "Column":
	            case "ColumnFilter": return 19990;
	            case "FormSection": return 20527;

                case "AttributesInFormSection":
	            case "LayoutAttributes": return 19925;
	            case "VariableInFormSection": return 19986;
	            case "LineSeparatorFilters":
	            case "LineSeparator": return 19917;
	            case "AdvancedFilters": return 20593;
	            #endregion

	            #region DataProviderPattern WikiLinks
			    case "Transaction": return 20435;
			    case "EntityManager": return 20448;
			    case "Orders":	return 20002;
			    case "Order":   return 20011;
			    case "OrderAttribute":	return 20056;
			    case "SimpleOrder":	return 21037;
			    case "Parameters":	return 20505;
			    case "Parameter":	return 20506;
			    case "FilterAttribute":	return 20008;
			    case "Filter":	return 20000;
			    case "VariablesDefinition":	return 20520;
			    case "VariableDefinition":	return 20522;
			    case "SDTDefinition":	return 20525;
			    case "SDTItemDefinition":	return 20526;
			    case "BusinessComponentDefinition":	return 20524;
			    case "Rules":	return 20510;
			    case "Rule":	return 20511;
			    case "Modes":	return 21984;
			    case "TabularModes":	return 20500;
			    case "WorkWith":	return 20446;
			    case "SubWorkWith":	return 20479;
			    case "UserDefined":	return 20541;
			    case "Components":	return 20540;
			    case "ParalelTransaction":	return 20501;
			    case "GeneXus90ErrorToFixInConversion":	return 20504;
			    case "GeneXus90WaringInConversion":	return 20504;
			    // These two types are listed explicitly but still map to -1, so the command stays
			    // disabled for them, just as it does for unlisted types.
			    case "ControlInfoValues":	return -1;
			    case "ControlInfoValue":	return -1;
			    case "LayoutVariable":	return 20899;
			    case "LayoutContent":	return 20896;
			    // Attribute is the only case that depends on context: under a parent of type
			    // Attributes it yields 20007, and under any other parent it yields 19988.
			    case "Attribute":
					if (baseElement.Parent.Type == "Attributes") return 20007; else return 19988;
                case "Attributes":	return 20551;
			    case "Link":	return 20492;
			    case "Variable":	return 20006;
			    case "Instance":	return 20477;
			    case "PromptInItem":	return 20481;
			    case "ControlInfo":	return 20028;
			    case "FixedData":	return 20485;
			    case "General":	return 20480;
			    case "BusinessAnalysisView": return 21393;
			    case "QueryObject": return 21394;
			    case "PopOver": return 21604;
			    case "EntitySummary": return 21605;
	            #endregion

                // Any type not listed above returns -1, which disables the command in Query and
                // makes Exec do nothing.
                default: return -1;
            }
        }
	}
}
