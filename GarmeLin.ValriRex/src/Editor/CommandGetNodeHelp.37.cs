/*
 * Provides a help command for pattern editor nodes: it maps the selected element's specification
 * name to a numeric page id and opens the link built from that id. Query and Exec both call
 * GetNodePageId on BaseElement, so a node type that maps to -1 disables the command and Exec does
 * nothing for it.
 */
using Artech.Packages.Patterns.Custom;
using System;
using GarmeLin.ValriRex.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using System.Drawing;
using Jalnora.SELDAZO.Common;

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
			get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
		}
		/// <summary>
		/// Enables the command exactly when GetNodePageId finds a page for the current element,
		/// with -1 serving as the no-page sentinel.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
            var nodePgId = GetNodePageId(this.BaseElement);
            if (nodePgId !=-1)
			    status.State = CommandState.Enabled;
            else
                status.State = CommandState.Disabled;
        }


		public override void Exec(CommandData cmdData)
		{

            var nodePgId = GetNodePageId(this.BaseElement);
            // Repeats the -1 check from Query so a node without a page never starts a process;
            // Process.Start passes the built link to the system's default handler.
            if (nodePgId!=-1)
				System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(nodePgId));

        }


        /// <summary>
        /// Picks the page id by the element's specification name, compared exactly and
        /// case-sensitively by the string switch, or returns -1 when no page applies.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {


            string type;

			type = baseElement.Specification.Name;

            switch (type)
            {
                case "Attribute":
                    // An Attribute's page depends on its parent: under an Attributes node it gives
                    // 20007, anywhere else 19988; a null Parent would throw here.
                    if (baseElement.Parent.Specification.Name == "Attributes")
                        return 20007;
                    else
                        return 19988;
                    
                case "LineSeparator":
                    return 19917;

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

                // ControlInfoValues and ControlInfoValue are listed explicitly but give the same
                // -1 as the default, so the command stays disabled on them.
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

                case "AttributesInFormSection":
                    return 19925;

                case "TrnWebComponent":
                    return 19926;

                case "Attributes":
                    return 20551;

                case "Variable":
                    return 20006;

                case "VariableInFormSection":
                    return 19986;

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

                case "BCVariable":
                    return 21163;

                case "PopOver":
                    return 21604;

                default:
                    return -1;


            }

         
        }
    }
}
