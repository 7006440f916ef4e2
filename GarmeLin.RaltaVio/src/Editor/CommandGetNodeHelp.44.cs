/*
 * Defines an editor command that opens a help link for the selected pattern instance node. Query
 * enables the command only when GetNodePageId finds a page id for the node's specification name.
 * Exec repeats the same lookup and passes any id other than -1 to the link builder, then starts
 * the resulting link as a process. The two methods share no state, and -1 means no help page
 * throughout.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Errors;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;

using GarmeLin.RaltaVio.Resources;
using Artech.Genexus.Common;



namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		

		public override string Text
		{
			get { return GarmeLin.RaltaVio.Resources.Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			// Icon.ToBitmap creates a new Bitmap on each read of this property.
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query( Jalnora.Common.Framework.Commands.CommandData cmdData, CommandStatus status )
		{
			int id = GetNodePageId(this.BaseElement);
			// Keeps the command's enabled state consistent with Exec, which opens a link only for
			// an id other than -1.
			status.State = (id != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec( Jalnora.Common.Framework.Commands.CommandData cmdData )
		{
			// Repeats the lookup and the -1 check instead of relying on Query's result, so Exec
			// never builds a link for a node without a page.
			int id = GetNodePageId(BaseElement);
			if (id != -1)
			{
				Process.Start( LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(id) );
			}
		}


		/// <summary>
		/// Maps the node's specification name to a page id, returning -1 when no page applies.
		/// Filter variants share their base node's id; for example, "GroupFilters" and "Group" both
		/// return 19922.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string type = baseElement.Specification.Name;

			switch (type)
			{
				case "Instance":
					return 20569;
				case "Transaction":
					return 20570;
				case "Prompt":
					return 20487;
				case "Modes":
					return 20576;
				case "FixedData":
					return 20485;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
				case "Group":
					return 19922;
				case "GroupFilters":
					return 19922;
				case "Columns":
					return 19923;
				case "ColumnsFilters":
					return 19923;
				case "Column":
					return 19990;
				case "ColumnFilters":
					return 19990;
				case "Tabs":
					return 19924;
				case "TabsFilter":
					return 19924;
				case "Tab":
					return 19978;
				case "TabFilter":
					return 19978;
				case "Link":
					return 20492;
				case "PromptInItem":
					return 20481;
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
				case "Parameter":
					return 20506;
				case "InOutParameter":
					return 20506;
				case "Parameters":
					return 20505;
				case "InOutParameters":
					return 20505;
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
				case "Attributes":
					return 20551;
				case "Attribute":
					// Reads the command's BaseElement rather than the parameter; both callers pass
					// BaseElement. An Attribute under an "Attributes" parent returns 20007, and
					// one under any other parent returns 19988.
					if (BaseElement.Parent.Specification.Name != "Attributes")
					{
						return 19988;
					}
					return 20007;
				case "Variable":
					return 20006;
				case "Filter":
					return 20000;
				case "FilterAttribute":
					return 20008;
				case "ControlInfo":
					return 20028;
				case "ControlInfoValues":
					// Both control-info value node types return -1 explicitly, which leaves the
					// command disabled for them.
					return -1;
				case "ControlInfoValue":
					return -1;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "OrderAttribute":
					return 20056;
				case "Action":
					return 20556;
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Actions":
					return 20544;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "DataSelector":
					return 20507;
				case "AdvancedFilters":
					return 20593;
				case "SimpleOrder":
					return 21037;
				case "PopOver":
					return 21604;
			}
			// Any specification name not listed above falls through to -1.
			return -1;
		}

		
		
	}
}
