/*
 * Supplies a Help command for a pattern instance element that opens a help page chosen by the
 * element's Type. Query and Exec both call GetNodePageId on BaseElement. A result of -1 means no
 * page is mapped. In that case Query disables the command and Exec does nothing. Otherwise Exec
 * passes the page id to LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and starts a process
 * on the returned link. No state is kept between calls.
 */
using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get{ return Resources.Messages.CmdGetNodeHelp; }
		}

		public override Image Image
		{
			get{ return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		/// <summary>
		/// The page id is recomputed on every status query. Nothing is cached, so the enabled state
		/// always follows the element's current Type.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int helpPageId = GetNodePageId(this.BaseElement);
			// -1 is the only value that disables the command. Any mapped id, whatever its value,
			// enables it.
			status.State = (helpPageId != -1)? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int helpPageId = GetNodePageId(this.BaseElement);
			// Exec repeats Query's test on its own, so an element without a mapped page never
			// reaches Process.Start.
			if (helpPageId != -1)
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(helpPageId));
		}

		/// <summary>
		/// Maps the Type string to a help page id by exact, case-sensitive match. Any type not
		/// listed falls through to the default and yields -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Type)
			{
				case "General"			      : return 20480; 
				case "Argument"			      : return 20430; 
				case "Arguments"		      : return 20414; 
				case "Event"			        : return 20516; 
				case "Variable"			      : return 20006; 
				// Attribute is the only case that looks beyond the element itself. It reads
				// baseElement.Parent, so an Attribute element needs a parent here. With a parent
				// of Type "Attributes" it returns 20007; with any other parent Type it returns
				// 19988.
				case "Attribute"		      : return (baseElement.Parent.Type == "Attributes") ? 20007 : 19988; 
				case "ControlInfo"		    : return 20028; 
				// These two types are listed explicitly but return -1, the same as the default.
				// The Help command is therefore disabled for them.
				case "ControlInfoValue"   : return -1;    
				case "ControlInfoValues"  : return -1;    
				case "Filter"			        : return 20000; 
				case "FilterAttribute"    : return 20008; 
				case "Events"			        : return 20513; 
				case "Order"			        : return 20011; 
				case "Orders"			        : return 20002; 
				case "OrderAttribute"     : return 20056; 
				case "Instance"			      : return 20477; 
				case "Action"			        : return 20556; 
				// Several types share one id. For example, Action and ActionInCombo both give
				// 20556, and Tab and TabFilter both give 19978, so they open the same page.
				case "ActionInCombo"	    : return 20556; 
				case "Actions"			      : return 20544; 
				case "ComboAction"		    : return 20557; 
				case "LayoutVariable"	    : return 20899; 
				case "BusinessComponentDefinition" : return 20524; 
				case "EntityManager"    	: return 20448; 
				case "EntitySummary"    	: return 21605; 
				case "SubWorkWith"      	: return 20479; 
				case "SDTDefinition"    	: return 20525; 
				case "SDTItemDefinition"	: return 20526; 
				case "VariableDefinition"	: return 20522; 
				case "PromptInItem"     	: return 20481; 
				case "DataSelector"     	: return 20507; 
				case "ParalelTransaction"	: return 20501; 
				case "Transaction"      	: return 20435; 
				case "Components"       	: return 20540; 
				case "UserDefined"      	: return 20541; 
				case "WorkWith"         	: return 20446; 
				case "Modes"            	: return 21984; 
				case "QueryObject"      	: return 21394; 
				case "BusinessAnalysisView" : return 21393; 
				case "LayoutContent"    	: return 20896; 
				case "FormSection"      	: return 20527; 
				case "WebComponent"     	: return 20530; 
				case "GroupFilters" 		  : return 19922; 
				case "Group"        		  : return 19922; 
				case "FixedData"   			  : return 20485; 
				case "Link"   			      : return 20492; 
				case "Parameter"   			  : return 20506; 
				case "Parameters"   		  : return 20505; 
				case "Rule"   			      : return 20511; 
				case "Rules"   			      : return 20510; 
				case "AttributesSection"	: return 20582; 
				case "TabularModes"       : return 20500; 
				case "TabsFilters"        : return 19924; 
				case "Tab"                : return 19978; 
				case "TabFilter"          : return 19978; 
				case "Tabs"               : return 19924; 
				case "Columns"            : return 19923; 
				case "ColumnsFilters"     : return 19923; 
				case "Column"             : return 19990; 
				case "ColumnFilter"       : return 19990; 
				case "LineSeparator"	  	: return 19917; 
				case "LineSeparatorFilters"		: return 19917; 
				case "AttributesInFormSection"	: return 19925; 
				case "LayoutAttributes"	        : return 19925; 
				case "VariableInFormSection"	  : return 19986; 
				case "Attributes"								: return 20551; 
				case "EldeRen90WaringInConversion"		: return 20504; 
				case "EldeRen90ErrorToFixInConversion": return 20504; 
				case "PopOver"                        : return 21604; 
				case "VariablesDefinition"            : return 20520; 
				case "SimpleOrder"                    : return 21037; 
				case "AdvancedFilters"                : return 20593; 
				// -1 is the sentinel that Query and Exec test for.
				default 							              : return -1;   
			}
		}
	}
}
