/*
 * Opens an external help page for the pattern node selected in the editor. Query and Exec both
 * pass the node to GetNodePageId, which maps the node's specification name to a page id. A result
 * of -1 means the node has no page. For other ids, Exec turns the id into a link and hands it to
 * Process.Start.
 */
using System.Drawing;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.Editors.UI;
using GarmeLin.ValriRex.Resources;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;
namespace GarmeLin.ValriRex.Editor
{
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		#region Overrides of Member
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				return Messages.CmdGetNodeHelp; 
			}

		}
		public override Image Image
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				// Converts the shared icon into a new Bitmap on every read of this property.
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); 
			}

		}
		#endregion
		
		#region Commands
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			int pageId = GetNodePageId(this.BaseElement);
			// A node without a page hides the command entirely rather than showing it disabled.
			status.State = (pageId != -1 ? CommandState.Enabled : CommandState.Invisible);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			int wikiPageId = GetNodePageId(this.BaseElement);
			// Exec recomputes the id instead of trusting Query, so a -1 result never reaches the
			// link builder or Process.Start.
			if (wikiPageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(wikiPageId));
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			// Names are matched exactly and case-sensitively, and any name not listed falls
			// through to the default of -1.
			string spec = baseElement.Specification.Name;
			switch (spec)
			{
				case "Instance":
					return 20583;
				case "TrnForm":
					return 20584;
				case "TrnFormAction":
					return 20590;
				case "LevelFreeStyle":
					return 20589;
				case "LevelGrid":
					return 20587;
				case "Attributes":
					return 20551;
				case "Attribute":
					// Attribute nodes depend on their parent: under an "Attributes" parent the
					// result is 20007, and under any other parent it is 19988.
					if (this.BaseElement.Parent.Specification.Name != "Attributes")
					{
						return 19988;
					}
					return 20007;
				case "AttributesInFormSection":
					return 19925;
				case "Variable":
					return 20006;
				case "VariableInFormSection":
					return 19986;
				case "BCVariable":
					return 21163;
				case "UserRegion":
					return 19931;
				case "Group":
					return 19922;
				case "Tabs":
					return 19924;
				case "Tab":
					return 19978;
				case "Columns":
					return 19923;
				case "Column":
					return 19990;
				case "ControlInfo":
					return 20028;
				// These two names are listed explicitly but return -1, so the command stays hidden
				// for them just as for unknown names.
				case "ControlInfoValues":
					return -1;
				case "ControlInfoValue":
					return -1;
				case "Link":
					return 20492;
				case "Arguments":
					return 20414;
				case "Argument":
					return 20430;
				case "PromptInItem":
					return 20481;
				case "LineSeparator":
					return 19917;
				case "TrnWebComponent":
					return 19926;
				case "PopOver":
					return 21604;
				default:
					return -1;
			}
		}
		#endregion
	}
}
