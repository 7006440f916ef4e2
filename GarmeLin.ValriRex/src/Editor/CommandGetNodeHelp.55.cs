/*
 * Offers an editor command that opens a wiki help page for the selected pattern element. Query and
 * Exec both map the element's specification name to a page id through GetNodePageId, where -1
 * means no page. Query disables the command in that case, and Exec turns the id into a link and
 * starts it with Process.Start.
 */
using System;
using System.Drawing;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.Specification;
using Jalnora.Common.Helpers;

namespace GarmeLin.ValriRex.Editor
{
	/// <summary>
	/// Menu to go to the help web site.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		#region Properties

		/// <summary>
		/// Text property.
		/// </summary>
		public override string Text
		{
			get { return GarmeLin.ValriRex.Resources.Messages.CmdGetNodeHelp; }
		}

		/// <summary>
		/// Image property.
		/// </summary>
		public override System.Drawing.Image Image
		{
			get { return ((Icon)Jalnora.SELDAZO.Common.Resources.HelpIcon).ToBitmap(); }
		}

		#endregion

		#region OverridedMethods

		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// Enabled only when a page id exists; Exec recomputes the id and checks it again
			// before building the link.
			status.State = (-1 != GetNodePageId(BaseElement)) ? CommandState.Enabled : CommandState.Disabled;
		}


		public override void Exec(CommandData cmdData)
		{
			int idResource = GetNodePageId(BaseElement);
			if (idResource != -1)
			{
				// For example, an element whose specification is TrnForm gives 20584, which is
				// turned into its wiki link here.
				string url = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(idResource);
				Process.Start(url);
			}
		}

		#endregion

		#region AuxiliaryMethods

		/// <summary>
		/// Matching is an exact, case-sensitive string comparison, and any name not listed falls
		/// through to -1.
		/// </summary>
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string typeName = baseElement.Specification.Name;
			switch (typeName)
			{
				// Wiki Topics in TrnForm

				case "TrnForm": return 20584;

				case "UserRegion": return 19931;

				case "Tabs": return 19924;

				case "Tab": return 19978;

				case "Group": return 19922;

				case "LevelFreeStyle": return 20589;

				case "LevelGrid": return 20587;

				case "ControlInfo": return 20028;

				// These two names are listed but map to -1, so the command stays disabled for
				// them.
				case "ControlInfoValues": return -1;

				case "ControlInfoValue": return -1;

				case "Column": return 19990;

				case "Instance": return 20583;

				case "Arguments": return 20414;

				case "Argument": return 20430;

				case "LineSeparator": return 19917;

				case "TrnWebComponent": return 19926;

				case "Attributes": return 20551;

				case "AttributesInFormSection": return 19925;

				case "Attribute":
					// The Attribute type has two pages: one when its parent is an Attributes node
					// and another for any other parent.
					if (BaseElement.Parent.Specification.Name != "Attributes")
					{
						return 19988;
					}
					else
					{
						return 20007;
					}

				case "BCVariable": return 21163;

				case "VariableInFormSection": return 19986;

				case "TrnFormAction": return 20590;

				case "PromptInItem": return 20481;

				case "Link": return 20492;

				case "Columns": return 19923;

				case "Variable": return 20006;
			}

			return -1;
		}

		#endregion

	}
}
