/*
 * Opens a help page for the pattern node the editor command acts on. Query and Exec each map the
 * node's Type string to a page id through GetNodePageId, where -1 means no help is available.
 * Query uses that value to enable or disable the command. Exec turns a valid id into a link with
 * GetLinkForPageId and passes it to Process.Start.
 */
namespace GarmeLin.RaltaVio.Editor
{
	using System;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.Packages.Patterns.Definitions;
	using Jalnora.Packages.Patterns.Custom;
	using Jalnora.Packages.Patterns.Objects;
	using Jalnora.Common.Framework.Commands;
	using Jalnora.Common.Framework.Actions;
	using GarmeLin.RaltaVio.Resources;
	using Jalnora.SELDAZO.Common.Interfaces;
	using Jalnora.SELDAZO.Common;
	
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override String Text { get { return Messages.CmdGetNodeHelp; } }
		public override System.Drawing.Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }
		
		/// <summary>
		/// The id is recomputed on every query, so the command is only enabled for node types that
		/// have a mapped page.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			status.State = pageId != -1 ? CommandState.Default : CommandState.Disabled;
		}
		public override void Exec(CommandData cmdData)
		{
			// Exec repeats the lookup instead of trusting Query's earlier result, so it still does
			// nothing when the id is -1.
			int pageId = GetNodePageId(this.BaseElement);
			if (pageId != -1)
			{
				String url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
				System.Diagnostics.Process.Start(url);
			}
		}
		
		/// <summary>
		/// Compares Type with exact, case-sensitive string equality, and the first matching branch
		/// wins. Several types share an id: Tab and TabFilter both give 19978, Columns and
		/// ColumnsFilters give 19923, and Group and GroupFilters give 19922.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			String type = baseElement.Type;
			if (type == "Attributes")
				return 20551;
			if (type == "Transaction")
				return 20570;
			if (type == "Instance")
				return 20569;
			if (type == "TabFilter")
				return 19978;
			if (type == "Orders")
				return 20002;
			if (type == "Tabs")
				return 19924;
			if (type == "DataSelector")
				return 20507;
			if (type == "Actions")
				return 20544;
			if (type == "GroupFilters")
				return 19922;
			if (type == "Action")
				return 20556;
			if (type == "Filter")
				return 20000;
			if (type == "BusinessComponentDefinition")
				return 20524;
			if (type == "Rule")
				return 20511;
			if (type == "WebComponent")
				return 20530;
			if (type == "AttributesInFormSection")
				return 19925;
			if (type == "Group")
				return 19922;
			if (type == "Prompt")
				return 20487;
			if (type == "Column")
				return 19990;
			if (type == "Rules")
				return 20510;
			if (type == "Link")
				return 20492;
			if (type == "Variable")
				return 20006;
			// ControlInfoValue, and ControlInfoValues further down, return -1 on purpose, so these
			// nodes are treated like unknown types and the command is disabled.
			if (type == "ControlInfoValue")
				return -1;
			if (type == "VariablesDefinition")
				return 20520;
			if (type == "VariableDefinition")
				return 20522;
			if (type == "Event")
				return 20516;
			if (type == "Events")
				return 20513;
			if (type == "Modes")
				return 21985;
			if (type == "FixedData")
				return 20485;
			if (type == "AdvancedFilters")
				return 20593;
			if (type == "LineSeparatorFilters")
				return 19917;
			if (type == "AttributesSection")
				return 20582;
			if (type == "VariableInFormSection")
				return 19986;
			if (type == "FormSection")
				return 20527;
			if (type == "Order")
				return 20011;
			if (type == "ControlInfoValues")
				return -1;
			if (type == "PromptInItem")
				return 20481;
			if (type == "InOutParameters")
				return 20505;
			if (type == "InOutParameter")
				return 20506;
			if (type == "SimpleOrder")
				return 21037;
			if (type == "OrderAttribute")
				return 20056;
			if (type == "Arguments")
				return 20414;
			if (type == "FilterAttribute")
				return 20008;
			if (type == "SDTDefinition")
				return 20525;
			if (type == "ColumnsFilters")
				return 19923;
			if (type == "ActionGroup")
				return 20557;
			if (type == "LineSeparator")
				return 19917;
			if (type == "Argument")
				return 20430;
			if (type == "Columns")
				return 19923;
			if (type == "ControlInfo")
				return 20028;
			if (type == "Tab")
				return 19978;
			if (type == "PopOver")
				return 21604;
			if (type == "SDTItemDefinition")
				return 20526;
			// Attribute is the only type whose id also depends on context. When the parent's
			// specification is named "Attributes" the result is 20007; any other parent gives
			// 19988. This branch reads this.BaseElement rather than the parameter, and both
			// callers pass BaseElement.
			if (type == "Attribute")
			{
				if (this.BaseElement.Parent.Specification.Name == "Attributes")
					return 20007;
				return 19988;
			}
			// Any type not listed falls through to the -1 value that Query and Exec check for.
			return -1;
		}
	}
}
