/*
 * Adds a help command to the pattern editor that maps the selected instance element's
 * specification name to a wiki page id and opens that page. Query and Exec both call GetNodePageId
 * on BaseElement, so the command is enabled exactly when Exec would open a page. A result of -1
 * means the element has no help page.
 */
using System;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using SELDAZO.Packages.Editors.UI;

using System.Diagnostics;

using Jalnora.SELDAZO.Common.Helpers;

using GarmeLin.ValriRex.Resources;


namespace GarmeLin.ValriRex.Editor
{
	class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text
		{
			get { return Messages.CmdGetNodeHelp; }
		}

		public override System.Drawing.Image Image
		{
			get 
			{
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); 
			}
		}

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// An element with no mapped page disables the command instead of letting Exec run with
			// nothing to open.
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// Checked again here so Exec never builds a link for -1.
			if (pageId != -1)
			{
				// The link string from GetLinkForPageId is passed directly to Process.Start.
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

		/// <summary>
		/// Matches on the element's specification name, not its type. Any name not listed falls
		/// through to -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			switch (baseElement.Specification.Name)
			{
				case "TrnForm":
					return 20584;
				case "TrnWebComponent":
					return 19926;
                case "Instance":
                    return 20583;
				case "Attributes":
					return 20551;
				case "Attribute":
					// Attribute is the only name whose page depends on context. Under an
					// Attributes parent it returns 20007; under any other parent it returns 19988.
					if (baseElement.Parent.Specification.Name == "Attributes") 
						return 20007;
					return 19988;
						
				case "VariableInFormSection":
					return 19986;

				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;

				case "LineSeparator":
					return 19917;
					
				case "AttributesInFormSection":
					return 19925;

				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;

				case "TrnFormAction":
					return 20590;

				case "Variable":
					return 20006;
					
				case "PromptInItem":
					return 20481;

				case "Group":
					return 19922;
	
				case "UserRegion":
					return 19931;

				case "ControlInfo":
					return 20028;
	
				// These two names are listed but return -1, the same as an unlisted name, so the
				// command stays disabled for them.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;

				case "PopOver":
					return 21604;

				case "BCVariable":
					return 21163;	

				case "Link":
					return 20492;
					
				case "LevelGrid":
                    return 20587;

				case "LevelFreeStyle":
					return 20589;
			}
			return -1;
		}
	}
}
