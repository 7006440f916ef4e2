/*
 * Offers a pattern-editor command that opens a help page for the selected node. Query and Exec
 * each call GetNodePageId on BaseElement, which maps the node's Type string to an integer page id,
 * with -1 meaning there is no page. Query disables the command when the id is -1. Exec turns the
 * id into a link with LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and passes it to
 * Process.Start. No state is kept between calls, so the id is recomputed on every query and
 * execution.
 */
using System;
using GarmeLin.GarroTix.Resources;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Help;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			// The caption shown for the command comes from the Messages resources rather than a
			// literal.
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			get { return global::Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}

		public override void Query ( CommandData cmdData, CommandStatus status ) 
		{
			// This uses the same lookup as Exec, so the command is enabled exactly when Exec would
			// open a link. For example, Type "Rule" gives 20511 and the command is Enabled, while
			// "ControlInfoValue" gives -1 and it is Disabled.
			int idPage = GetNodePageId ( BaseElement );
			status.State = ( idPage != -1 ) ? CommandState.Enabled : CommandState.Disabled;
		}
		public override void Exec ( CommandData cmdData ) 
		{
			int idPage = GetNodePageId ( BaseElement );
			// The id is checked again here, so an unmapped node does nothing instead of producing
			// a link for -1.
			if ( idPage != -1 )
			{
				string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(idPage);
				System.Diagnostics.Process.Start(url);
			}
		}

		/// <summary>
		/// Compares Type by exact, case-sensitive string equality, testing each branch in order,
		/// and returns the id from the first match. Several types share one id, either through
		/// separate branches (Action and ActionInCombo both give 20556) or through an || pair (Tab
		/// and TabFilter both give 19978). Any type not listed falls through to -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string nodeTypeName = baseElement.Type;
			if (nodeTypeName == "EntityManager")
			{
				return 20448;
			}
			else if (nodeTypeName == "Arguments")
			{
				return 20414;
			}
			else if (nodeTypeName == "Argument")
			{
				return 20430;
			}
			else if (nodeTypeName == "Action")
			{
				return 20556;
			}
			else if (nodeTypeName == "ActionInCombo")
			{
				return 20556;
			}
			else if (nodeTypeName == "ComboAction")
			{
				return 20557;
			}
			else if (nodeTypeName == "Actions")
			{
				return 20544;
			}
			else if (nodeTypeName == "Event")
			{
				return 20516;
			}
			else if (nodeTypeName == "Events")
			{
				return 20513;
			}
			else if (nodeTypeName == "Rule")
			{
				return 20511;
			}
			else if (nodeTypeName == "Rules")
			{
				return 20510;
			}
			else if (nodeTypeName == "Attribute")
			{
				// Attribute is the only type whose id depends on where the node sits. This step
				// requires Parent to be a PatternInstanceElement, because the direct cast throws
				// InvalidCastException for any other type.
				PatternInstanceElement parentElement = (PatternInstanceElement)baseElement.Parent;
				string parentType = parentElement.Type;
				// An Attribute under a parent of type "Attributes" gives 20007. Under any other
				// parent, for example "FormSection", it gives 19988.
				if (parentType == "Attributes")
				{
					return 20007;
				}
				return 19988;
			}
			else if (nodeTypeName == "SDTDefinition")
			{
				return 20525;
			}
			else if (nodeTypeName == "SDTItemDefinition")
			{
				return 20526;
			}
			else if (nodeTypeName == "VariableDefinition")
			{
				return 20522;
			}
			else if (nodeTypeName == "BusinessComponentDefinition")
			{
				return 20524;
			}
			else if (nodeTypeName == "VariablesDefinition")
			{
				return 20520;
			}
			else if (nodeTypeName == "Parameter")
			{
				return 20506;
			}
			else if (nodeTypeName == "SubWorkWith")
			{
				return 20479;
			}
			else if (nodeTypeName == "WorkWith")
			{
				return 20446;
			}
			else if (nodeTypeName == "Parameters")
			{
				return 20505;
			}
			else if (nodeTypeName == "DataSelector")
			{
				return 20507;
			}
			else if (nodeTypeName == "General")
			{
				return 20480;
			}
			else if (nodeTypeName == "ParalelTransaction")
			{
				return 20501;
			}
			else if (nodeTypeName == "UserDefined")
			{
				return 20541;
			}
			else if (nodeTypeName == "Components")
			{
				return 20540;
			}
			else if (nodeTypeName == "Transaction")
			{
				return 20435;
			}
			else if (nodeTypeName == "PromptInItem")
			{
				return 20481;
			}
			else if (nodeTypeName == "Variable")
			{
				return 20006;
			}
			else if (nodeTypeName == "LayoutAttributes" || nodeTypeName == "AttributesInFormSection")
			{
				return 19925;
			}
			else if (nodeTypeName == "LineSeparator" || nodeTypeName == "LineSeparatorFilters")
			{
				return 19917;
			}
			else if (nodeTypeName == "VariableInFormSection")
			{
				return 19986;
			}
			else if (nodeTypeName == "GeneXus90ErrorToFixInConversion" || nodeTypeName == "GeneXus90WaringInConversion")
			{
				return 20504;
			}
			else if (nodeTypeName == "Instance")
			{
				return 20477;
			}
			else if (nodeTypeName == "Column")
			{
				return 19990;
			}
			else if (nodeTypeName == "ColumnFilter")
			{
				return 19990;
			}
			else if (nodeTypeName == "Columns" || nodeTypeName == "ColumnsFilters")
			{
				return 19923;
			}
			else if (nodeTypeName == "GroupFilters" || nodeTypeName == "Group")
			{
				return 19922;
			}
			else if (nodeTypeName == "Tabs" || nodeTypeName == "TabsFilters")
			{
				return 19924;
			}
			else if (nodeTypeName == "Tab" || nodeTypeName == "TabFilter")
			{
				return 19978;
			}
			else if (nodeTypeName == "Filter")
			{
				return 20000;
			}
			else if (nodeTypeName == "FilterAttribute")
			{
				return 20008;
			}
			else if (nodeTypeName == "FixedData")
			{
				return 20485;
			}
			else if (nodeTypeName == "Link")
			{
				return 20492;
			}
			else if (nodeTypeName == "Modes")
			{
				return 20496;
			}
			else if (nodeTypeName == "TabularModes")
			{
				return 20500;
			}
			else if (nodeTypeName == "FormSection")
			{
				return 20527;
			}
			else if (nodeTypeName == "WebComponent")
			{
				return 20530;
			}
			else if (nodeTypeName == "AttributesSection")
			{
				return 20582;
			}
			else if (nodeTypeName == "Attributes")
			{
				return 20551;
			}
			else if (nodeTypeName == "AdvancedFilters")
			{
				return 20593;
			}
			else if (nodeTypeName == "SimpleOrder")
			{
				return 21037;
			}
			else if (nodeTypeName == "LayoutContent")
			{
				return 20896;
			}
			else if (nodeTypeName == "LayoutVariable")
			{
				return 20899;
			}
			else if (nodeTypeName == "BusinessAnalysisView")
			{
				return 21393;
			}
			else if (nodeTypeName == "QueryObject")
			{
				return 21394;
			}
			else if (nodeTypeName == "Order")
			{
				return 20011;
			}
			else if (nodeTypeName == "OrderAttribute")
			{
				return 20056;
			}
			else if (nodeTypeName == "Orders")
			{
				return 20002;
			}
			else if (nodeTypeName == "ControlInfo")
			{
				return 20028;
			}
			else if (nodeTypeName == "ControlInfoValues")
			{
				// ControlInfoValues and ControlInfoValue are named explicitly but return the same
				// -1 as unknown types. The command is therefore disabled on these nodes, while
				// their ControlInfo node has page 20028.
				return -1;
			}
			else if (nodeTypeName == "ControlInfoValue")
			{
				return -1;
			}

			// This fallback covers every type not matched above, and -1 is the value that Query
			// and Exec treat as "no help page".
			return -1;
		}
	}
}
