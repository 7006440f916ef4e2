/*
 * Shows a help page for the pattern node selected in the editor. Query and Exec both call
 * GetNodePageId, which maps the node's specification name to a page id, with -1 meaning no page.
 * Query uses that result to enable or disable the command. Exec turns a valid id into a link and
 * starts it as a process. The command holds no state of its own, so each call recomputes the id
 * from the current BaseElement.
 */
using System;
using GarmeLin.RaltaVio.Resources;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Selection;
using Jalnora.Architecture.UI.Framework.Events;
using Jalnora.Architecture.UI.Framework.Editor;
using Jalnora.Architecture.UI.Framework.Explorer;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Packages.Patterns;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Interfaces;
using Jalnora.Common.Framework.Properties;
using Jalnora.Architecture.UI.Framework;
using System.Drawing;
using Jalnora.Packages.Patterns.Specification;
using Jalnora.Packages.Patterns.Misc;
using Jalnora.Packages.Patterns.History;
using Jalnora.Packages.Patterns.Bindings;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Marks;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.RaltaVio.Editor
{
	#region CommandGetNodeHelp

	/// <summary>
	/// Editor command whose label and icon come from resources and whose target is the current
	/// BaseElement.
	/// </summary>
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		public override System.Drawing.Image Image
		{
			get
			{
				// Converts the shared help icon to a new bitmap on every read of Image.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The command is enabled only when the node maps to a page, so unmapped nodes show it
			// disabled.
			int pageId = GetNodePageId(this.BaseElement);
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			// Exec looks the id up again instead of trusting Query, and does nothing when it gets
			// -1.
			int pageId = GetNodePageId(this.BaseElement);
			if (pageId != -1)
			{
				// GetLinkForPageId builds the link from the page id, and Process.Start hands it to
				// the operating system to open.
				string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId);
				System.Diagnostics.Process.Start(url);
			}
		}

        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // The specification name is matched by exact, case-sensitive string comparison against
            // the cases below.
            string nodeType = baseElement.Specification.Name;
            switch (nodeType)
            {
                case "Instance": return 20569;
                case "Transaction": return 20570;
                case "Prompt": return 20487;
                case "Modes": return 20576;
                case "FixedData": return 20485;
                case "AttributesInFormSection": return 19925;
                case "VariableInFormSection": return 19986;
                // Some related names share one id, for example LineSeparator and
                // LineSeparatorFilters both give 19917.
                case "LineSeparator": return 19917;
                case "LineSeparatorFilters": return 19917;
                case "Group": return 19922;
                case "GroupFilters": return 19922;
                case "Columns": return 19923;
                case "ColumnsFilters": return 19923;
                case "Column": return 19990;
                case "ColumnFilters": return 19990;
                case "Tabs": return 19924;
                case "TabsFilter": return 19924;
                case "Tab": return 19978;
                case "TabFilter": return 19978;
                case "Link": return 20492;
                case "PromptInItem": return 20481;
                case "VariablesDefinition": return 20520;
                case "SDTItemDefinition": return 20526;
                case "BusinessComponentDefinition": return 20524;
                case "VariableDefinition": return 20522;
                case "SDTDefinition": return 20525;
                case "InOutParameter": return 20506;
                case "Parameter": return 20506;
                case "InOutParameters": return 20505;
                case "Parameters": return 20505;
                case "Rule": return 20511;
                case "Rules": return 20510;
                case "Event": return 20516;
                case "Events": return 20513;
                case "FormSection": return 20527;
                case "WebComponent": return 20530;
                case "AttributesSection": return 20582;
                case "Attributes": return 20551;
                // Only Attribute depends on context: the parent of this.BaseElement is checked,
                // not the baseElement argument. A parent named "Attributes" gives 20007, and any
                // other parent gives 19988.
                case "Attribute":
                    if (this.BaseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    return 19988;
                case "Variable": return 20006;
                case "Filter": return 20000;
                case "FilterAttribute": return 20008;
                case "ControlInfo": return 20028;
                // These two names return -1 explicitly, which disables the command just as an
                // unlisted name would.
                case "ControlInfoValues": return -1;
                case "ControlInfoValue": return -1;
                case "Order": return 20011;
                case "Orders": return 20002;
                case "OrderAttribute": return 20056;
                case "Action": return 20556;
                case "ActionInCombo": return 20556;
                case "ComboAction": return 20557;
                case "Actions": return 20544;
                case "Arguments": return 20414;
                case "Argument": return 20430;
                case "DataSelector": return 20507;
                case "AdvancedFilters": return 20593;
                case "SimpleOrder": return 21037;
            }
            // Any name not listed falls through to -1.
            return -1;
        }
    }
    #endregion

}
