/*
 * Maps the pattern node selected in the editor to a help page number and opens that page. Query
 * and Exec both compute the number from the node's specification name. The command is disabled
 * whenever the lookup yields -1, and Exec only launches a page when the lookup succeeds. The
 * Attribute node is the one case where the number also depends on its parent node.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns;
using GarmeLin.ValriRex.Resources;
using GarmeLin.ValriRex.Editor;
using GarmeLin.ValriRex.Definition;

using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.ValriRex.Editor
{
	/// <summary>
	/// Custom pattern editor command, opens the help page for the selected node. 
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
        #region Properties

        /// <summary>
        /// The caption comes from the resource messages rather than a literal.
        /// </summary>
        public override string Text
		{
			get
			{
				return Messages.CmdGetNodeHelp;
			}
		}

		/// <summary>
		/// A new bitmap is converted from the help icon on each read of this property.
		/// </summary>
		public override Image Image
		{
			get
			{
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}

        #endregion

        #region Overriden Methods

		/// <summary>
		/// Runs the same lookup as Exec, so the menu entry is enabled exactly when Exec would open
		/// a page. For example, a ControlInfoValue node yields -1 and leaves the entry disabled.
		/// </summary>
		public override void Query(Jalnora.Common.Framework.Commands.CommandData cmdData, Jalnora.Common.Framework.Commands.CommandStatus status)
        {
            int pageId = GetNodePageId(this.BaseElement);
            status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
        }


        public override void Exec(CommandData cmdData)
		{
			int pageId=-1;

			// The number is recomputed here because Query stores nothing for Exec to reuse.
			pageId=GetNodePageId(this.BaseElement);
			if(pageId!=-1)
			{
				// The page number is turned into a link and handed to Process.Start, which opens
				// it with the system's default handler for that link.
				Process.Start(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
		}

        #endregion

        #region Auxiliary Methods

        /// <summary>
        /// Returns -1 for node kinds without help. This covers the names listed explicitly
        /// (ControlInfoValues, ControlInfoValue) and any name not listed, which the default branch
        /// catches.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            switch (baseElement.Specification.Name)
            {
                case "Group":
                    return 19922;
                case "PromptInItem":
                    return 20481;
                case "PopOver":
                    return 21604;
                case "Columns":
                    return 19923;
                case "AttributesInFormSection":
                    return 19925;
                case "ControlInfoValues":
                    return -1;
                case "Attributes":
                    return 20551;
                case "Instance":
                    return 20583;
                case "LineSeparator":
                    return 19917;
                case "VariableInFormSection":
                    return 19986;
                case "BCVariable":
                    return 21163;
                case "Arguments":
                    return 20414;
                case "ControlInfoValue":
                    return -1;
                case "LevelFreeStyle":
                    return 20589;
                case "Tabs":
                    return 19924;
                case "TrnFormAction":
                    return 20590;
                case "TrnWebComponent":
                    return 19926;
                case "TrnForm":
                    return 20584;
                case "ControlInfo":
                    return 20028;
                case "Tab":
                    return 19978;
                case "Column":
                    return 19990;
                case "LevelGrid":
                    return 20587;
                case "Variable":
                    return 20006;
                case "Attribute":
                    // An Attribute whose parent is an Attributes node gets 20007, and an Attribute
                    // under any other parent gets 19988.
                    if (this.BaseElement.Parent.Specification.Name == "Attributes")
                    {
                        return 20007;
                    }
                    return 19988;
                case "Argument":
                    return 20430;
                case "UserRegion":
                    return 19931;
                case "Link":
                    return 20492;
                default:
                    return -1;
            }
        }
        #endregion
    }
}
