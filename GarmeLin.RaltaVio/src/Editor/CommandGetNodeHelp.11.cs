/*
 * Maps the type of the selected pattern element to a numeric help page id and opens the link built
 * from that id. Query and Exec each call GetNodePageId on BaseElement, so the command is enabled
 * exactly when Exec would have something to open. The value -1 marks an unrecognized type and is
 * the only value that disables the command. No state is kept between calls, so the id is worked
 * out again on every query and execution.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Editor;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Errors;
using GarmeLin.RaltaVio.Editor;
using Jalnora.Architecture.Common.Events;
using GarmeLin.RaltaVio.Resources;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		public override Image Image
		{
			get
			{
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		/// <summary>
		/// Sets the command state each time the editor asks for it. For example, a type string such
		/// as "Foo" matches no case, so it yields -1 and the command becomes Disabled.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);

			status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
		}

		/// <summary>
		/// Repeats the lookup instead of relying on Query, so a call for an unrecognized type does
		/// nothing. Otherwise the link string from GetLinkForPageId is passed to Process.Start.
		/// </summary>
		public override void Exec(CommandData cmdData)
		{
			int pageId;
            pageId = GetNodePageId(this.BaseElement);
			if (pageId != -1)
			{
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

    	/// <summary>
    	/// Matches baseElement.Type against the case labels by exact, case-sensitive string
    	/// comparison. Several pairs of types share one id; for example, both "Group" and
    	/// "GroupFilters" return 19922.
    	/// </summary>
    	private int GetNodePageId(PatternInstanceElement baseElement)
    	{
			string type;

            type = baseElement.Type;

			switch (type)
			{
				//Instance
				case ("Instance"):
					return 20569;

				//Prompt
				case ("Prompt"):
					return 20487;

				//Modes
				case ("Modes"):
					return 21985;

				//FixedData
				case ("FixedData"):
					return 20485;

				//AttributesInFormSection
				case ("AttributesInFormSection"):
					return 19925;

				//VariableInFormSection
				case ("VariableInFormSection"):
					return 19986;

				//LineSeparator
				//LineSeparatorFilters
				case ("LineSeparator"):
				case ("LineSeparatorFilters"):
					return 19917;

				//GroupFilters
				//Group
				case ("GroupFilters"):
				case ("Group"):
					return 19922;

				//ColumnsFilters 
				//Columns
				case ("ColumnsFilters"):
				case ("Columns"):
					return 19923;

				//Column
				case ("Column"):
					return 19990;

				//Tabs
				case ("Tabs"):
					return 19924;

				//TabFilter
				//Tab	
				case ("TabFilter"):
				case ("Tab"):
					return 19978;

				//Link
				case ("Link"):
					return 20492;

				//PromptInItem
				case ("PromptInItem"):
					return 20481;

				//VariablesDefinition
				case ("VariablesDefinition"):
					return 20520;

				//BusinessComponentDefinition
				case ("BusinessComponentDefinition"):
					return 20524;

				//SDTItemDefinition
				case ("SDTItemDefinition"):
					return 20526;

				//VariableDefinition
				case ("VariableDefinition"):
					return 20522;

				//SDTDefinition
				case ("SDTDefinition"):
					return 20525;

				//InOutParameter
				case ("InOutParameter"):
					return 20506;

				//InOutParameters
				case ("InOutParameters"):
					return 20505;

				//Argument
				case ("Argument"):
					return 20430;

				//Arguments
				case ("Arguments"):
					return 20414;

				//Rule
				case ("Rule"):
					return 20511;

				//Rules
				case ("Rules"):
					return 20510;

				//FormSection
				case ("FormSection"):
					return 20527;

				//WebComponent
				case ("WebComponent"):
					return 20530;

				//Events
				case ("Events"):
					return 20513;

				//Orders
				case ("Orders"):
					return 20002;

				//Order
				case ("Order"):
					return 20011;

				//SimpleOrder
				case ("SimpleOrder"):
					return 21037;

				//Event
				case ("Event"):
					return 20516;

				//Attributes
				case ("Attributes"):
					return 20551;

				//ActionGroup
				case ("ActionGroup"):
					return 20557;

				//Transaction
				case ("Transaction"):
					return 20570;

				//DataSelector
				case ("DataSelector"):
					return 20507;

				//OrderAttribute
				case ("OrderAttribute"):
					return 20056;

				//Actions
				case ("Actions"):
					return 20544;

				//Action
				case ("Action"):
					return 20556;

				//AttributesSection
				case ("AttributesSection"):
					return 20582;

				//ControlInfo
				case ("ControlInfo"):
					return 20028;

				//Variable
				case ("Variable"):
					return 20006;

				//Filter
				case ("Filter"):
					return 20000;

				//FilterAttribute
				case ("FilterAttribute"):
					return 20008;

				//AdvancedFilters
				case ("AdvancedFilters"):
					return 20593;

				//Attribute
				case ("Attribute"):

					// Attribute is the only type whose id depends on context. It returns 20007
					// when the parent's specification is named "Attributes" and 19988 otherwise,
					// so this case reads baseElement.Parent.Specification and needs both to exist.
					if(baseElement.Parent.Specification.Name == "Attributes")
						return 20007;

					return 19988;

                case ("PopOver"):
                    return 21604;
			}
			// Reached for any type not listed above, including a null Type, since a null switch
			// value matches no case. -1 is the sentinel that Query and Exec test for.
			return -1;
		}
	}
}
