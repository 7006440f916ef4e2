/*
 * Implements a pattern editor command that opens the help page for the selected pattern instance
 * node. GetNodePageId maps the node's Type string to a numeric page id, and -1 means the node has
 * no help page. Query uses that mapping to enable or disable the command. Exec runs the same
 * mapping again, builds the link with LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and
 * passes it to Process.Start. No state is kept between calls, so each call reads the current
 * BaseElement.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Wizards;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Editors;
using Artech.Common.Helpers;
using Artech.Packages.Patterns.Editors.Elements;
using Artech.Packages.Patterns.Layout;
using Artech.Packages.Patterns.Editors.Forms;
using Artech.Packages.Patterns.Editors.Forms.Designer;
using Artech.Architecture.Language.Helpers;
using Artech.Packages.Patterns.Editors.ElementLanguage;
using Artech.Packages.Patterns.Editors.SourceEditors;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Tree;
using GarmeLin.GarroTix.Resources;
using System.Drawing;
using System.Diagnostics;
using Jalnora.SELDAZO.Common.Utils;

namespace GarmeLin.GarroTix.Editor
{
	#region CommandGetNodeHelp
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		/// <summary>
		/// Menu caption, read from the Messages resource.
		/// </summary>
		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}


		/// <summary>
		/// Builds a new bitmap from the shared help icon on each read of the property.
		/// </summary>
		public override System.Drawing.Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		/// <summary>
		/// The command is enabled only when the node type maps to a page id. Unmapped types and
		/// those mapped to -1, such as ControlInfoValue, leave it disabled.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = this.GetNodePageId(base.BaseElement);
			
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		/// <summary>
		/// Looks up the page id again instead of relying on Query. If the node's type has no page,
		/// Exec does nothing.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			int pageId = -1;
			pageId = this.GetNodePageId(base.BaseElement);
			
			if (pageId != -1)
				Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
		}
		
		
		/// <summary>
		/// Matches the Type string exactly and with case, so "action" would not match "Action". A
		/// null Type matches no case and falls through to -1. Several types share one page id: for
		/// example, Tabs and TabsFilters both give 19924, and Action and ActionInCombo both give
		/// 20556.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			
			string nodeType = baseElement.Type;
			
			switch (nodeType)
			{
				case "Actions":
					return 20544;
				case "Action":
					return 20556;
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "Modes":
					return 20496;
				case "TabularModes":
					return 20500;
				case "TabsFilters":
					return 19924;
				case "TabFilter":
					return 19978;
				// Listed types whose result is -1 behave the same as unlisted types: the command
				// stays disabled for them.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "ControlInfo":
					return 20028;
				case "Filter":
					return 20000;
				case "AdvancedFilters":
					return 20593;
				case "FilterAttribute":
					return 20008;
				// The page for Attribute depends on its parent. Under a parent of type
				// "Attributes" it gives 20007; under any other parent, such as a Filter node, it
				// gives 19988. This reads base.BaseElement, the same element both callers pass in.
				case "Attribute":
					if (base.BaseElement.Parent.Type == "Attributes")
						return 20007;
					return 19988;
				case "Attributes":
					return 20551;
				case "LayoutAttributes":
					return 19925;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "GroupFilters":
					return 19922;
				case "Group":
					return 19922;
				case "ColumnsFilters":
					return 19923;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "ColumnFilter":
					return 19990;
				case "DataSelector":
					return 20507;
				case "EntityManager":
					return 20448;
				case "BusinessComponentDefinition":
					return 20524;
				case "VariableDefinition":
					return 20522;
				case "VariablesDefinition":
					return 20520;
				case "SDTDefinition":
					return 20525;
				case "SDTItemDefinition":
					return 20526;
				// Both conversion error and warning nodes share one page.
				case "GeneXus90ErrorToFixInConversion":
					return 20504;
				case "GeneXus90WaringInConversion":
					return 20504;
				case "General":
					return 20480;
				case "Transaction":
					return 20435;
				case "ParalelTransaction":
					return 20501;
				case "UserDefined":
					return 20541;
				case "WorkWith":
					return 20446;
				case "SubWorkWith":
					return 20479;
				case "Instance":
					return 20477;
				case "Components":
					return 20540;
				case "Link":
					return 20492;
				case "FixedData":
					return 20485;
				case "PromptInItem":
					return 20481;
				case "Variable":
					return 20006;
				case "OrderAttribute":
					return 20056;
				case "Orders":
					return 20002;
				case "Order":
					return 20011;
				case "SimpleOrder":
					return 21037;
				case "QueryObject":
					return 21394;
				case "BusinessAnalysisView":
					return 21393;
				case "PopOver":
					return 21604;
				case "EntitySummary":
					return 21605;
				case "Parameters":
					return 20505;
				case "Parameter":
					return 20506;
				case "Event":
					return 20516;
				case "AttributesSection":
					return 20582;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "Events":
					return 20513;
				case "FormSection":
					return 20527;
				case "WebComponent":
					return 20530;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "LineSeparatorFilters":
					return 19917;
				case "LineSeparator":
					return 19917;
				case "LayoutVariable":
					return 20899;
				case "LayoutContent":
					return 20896;

			}
			// Sentinel meaning no help page, checked by both Query and Exec.
			return -1;	
		}
		
		
	}
	#endregion
}
