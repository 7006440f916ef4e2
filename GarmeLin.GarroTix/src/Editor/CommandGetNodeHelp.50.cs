/*
 * Adds an editor command that opens a help page for the pattern element currently selected in the
 * editor. Both Query and Exec first turn the selected element's Type string into a numeric page
 * id, where -1 means no help is available. Query uses that id to enable or disable the command.
 * Exec passes a valid id to LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and launches the
 * returned string through the shell.
 */
namespace GarmeLin.GarroTix.Editor
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Windows.Forms;

	using Artech.Common.Framework.Commands;
	using Jalnora.SELDAZO.Common.Helpers;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;

	using Resources = GarmeLin.GarroTix.Resources.Messages;

	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		#region Properties

		public override string Text
		{
			get
			{
				return Resources.CmdGetNodeHelp;
			}
		}

		public override Image Image
		{
			get
			{
				var helpIcon = Jalnora.SELDAZO.Common.Resources.HelpIcon;
				// ToBitmap builds a new Bitmap from the icon on every read of this property.
				return helpIcon.ToBitmap();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// The command is enabled only when GetNodePageId finds a page for the selected element's
		/// type. For example, a "Filter" node gives 20000 and is enabled, while a
		/// "ControlInfoValue" node gives -1 and is disabled.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int nodePageid = this.GetNodePageId(this.BaseElement);
			status.State = (nodePageid != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification="It is not neccesary to check permissions here.")]
		public override void Exec(CommandData cmdData)
		{
			int nodePageid = this.GetNodePageId(this.BaseElement);
			
			// Exec repeats the lookup and the -1 check itself, so calling it on an unmapped
			// element does nothing rather than building a link for -1.
			if (nodePageid != -1)
			{
				string helpUrl = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePageid);

				// Process.Start with a single string lets the operating system shell choose what
				// opens the link. Any exception it throws propagates out of Exec.
				Process.Start(helpUrl);
			}
		}

		/// <summary>
		/// Matches the element type exactly, including case, against fixed labels. Several types
		/// share one page, such as "Tabs" and "TabsFilters", which both give 19924, and "Action"
		/// and "ActionInCombo", which both give 20556.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeType = baseElement.Type;
			switch (nodeType)
			{
				case "Instance":
					return 20477;
				case "Arguments":
					return 20414;
				case "Attributes":
					return 20551;
				case "Argument":
					return 20430;
				case "Action":
					return 20556;
				case "ActionInCombo":
					return 20556;
				case "ComboAction":
					return 20557;
				case "Actions":
					return 20544;
				case "Attribute":
					// The result for "Attribute" also depends on the parent's type. Under an
					// "Attributes" parent it gives 20007, and under any other parent, such as
					// "Order", it gives 19988.
					if (this.BaseElement.Parent.Type == "Attributes")
						return 20007;
					return 19988;
				case "ControlInfo":
					return 20028;
				// These two types return -1 explicitly, which is the same as not being listed, so
				// the command stays disabled on them.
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
				case "TabsFilters":
					return 19924;
				case "Tabs":
					return 19924;
				case "TabFilter":
					return 19978;
				case "Tab":
					return 19978;
				case "ColumnsFilters":
					return 19923;
				case "Columns":
					return 19923;
				case "ColumnFilter":
					return 19990;
				case "Column":
					return 19990;
				case "FixedData":
					return 20485;
				case "Link":
					return 20492;
				case "Modes":
					return 20496;
				case "TabularModes":
					return 20500;
				case "EntityManager":
					return 20448;
				case "Events":
					return 20513;
				case "Event":
					return 20516;
				case "Group":
					return 19922;
				case "Rules":
					return 20510;
				case "Rule":
					return 20511;
				case "Order":
					return 20011;
				case "Orders":
					return 20002;
				case "OrderAttribute":
					return 20056;
				case "Parameters":
					return 20505;
				case "Parameter":
					return 20506;
				case "Variable":
					return 20006;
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
				case "General":
					return 20480;
				case "DataSelector":
					return 20507;
				case "PopOver":
					return 21604;
				case "EntitySummary":
					return 21605;
				case "SimpleOrder":
					return 21037;
				case "GeneXus90ErrorToFixInConversion":
					return 20504;
				case "GeneXus90WaringInConversion":
					return 20504;
				case "LineSeparator":
					return 19917;
				case "LineSeparatorFilters":
					return 19917;
				case "AdvancedFilters":
					return 20593;
				case "FormSection":
					return 20527;
				case "WebComponent":
					return 20530;
				case "Components":
					return 20540;
				case "UserDefined":
					return 20541;
				case "AttributesSection":
					return 20582;
				case "AttributesInFormSection":
					return 19925;
				case "VariableInFormSection":
					return 19986;
				case "LayoutAttributes":
					return 19925;
				case "LayoutVariable":
					return 20899;
				case "Transaction":
					return 20435;
				case "ParalelTransaction":
					return 20501;
				case "BusinessAnalysisView":
					return 21393;
				case "QueryObject":
					return 21394;
				case "LayoutContent":
					return 20896;
			}
			// Any Type not listed above, including null, reaches this line and yields -1.
			return -1;
		}
		#endregion
	}
}
