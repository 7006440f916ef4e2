/*
 * Editor command that opens a help page for the selected pattern element. Query and Exec both call
 * GetNodePageId, which maps the element's specification name to a page id, with -1 meaning there
 * is no page. Query enables the command only when an id exists. Exec turns that id into a link and
 * starts it.
 */
using System;
using System.Drawing;


using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Connectors;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.CommandAttributes;
using Artech.Common.Resources;

using GarmeLin.ValriRex.Resources;
using Artech.Packages.Common.Controls;
using Artech.Common.Util.FileSystem;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Proyection;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using System.Diagnostics;

namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdGetNodeHelp; } 
        }

        public override Image Image
        {
            get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // A result of -1 leaves the command visible but disabled.
            int pageId = GetNodePageId(base.BaseElement);
            status.State = pageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }

        public override void Exec(CommandData cmdData)
        {
            int pageId;

            // The id is looked up again from the current BaseElement, and the guard below keeps -1
            // from ever being turned into a link.
            pageId = GetNodePageId(this.BaseElement);

            if (pageId != -1)
            {
                // GetLinkForPageId builds the link string from the id, and Process.Start opens it.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            // Matching is an exact, case-sensitive comparison on the specification name, so a name
            // with any other spelling falls through to the default.
            string types = baseElement.Specification.Name;

            switch (types)
            {

                case "Instance": return 20583;
                case "TrnForm": return 20584;
                case "TrnFormAction": return 20590;
                case "LevelFreeStyle": return 20589;
                case "LevelGrid": return 20587;

                case "Attribute":
                    {
                        // An Attribute gets one of two ids depending on its parent: 20007 under an
                        // "Attributes" node, 19988 anywhere else. The check reads
                        // base.BaseElement, which is the element both callers pass in.
                        if (base.BaseElement.Parent.Specification.Name == "Attributes")
                            return 20007;
                        else
                            return 19988;
                    }
                case "BCVariable": return 21163;
                case "PopOver": return 21604;
                case "UserRegion" : return 19931;



                case "Columns": return 19923;
                case "Column": return 19990;
                case "ControlInfo": return 20028;
                // These two names return -1 explicitly, the same as the default, so the command
                // stays disabled for them.
                case "ControlInfoValue": return -1;
                case "ControlInfoValues": return -1;
                case "Group": return 19922;
                case "LineSeparator": return 19917;

                case "Tab": return 19978;
                case "Tabs": return 19924;
                case "PromptInItem": return 20481;

                case "Arguments": return 20414;
                case "Argument": return 20430;
                case "Attributes": return 20551;
                case "AttributesInFormSection": return 19925;
                case "TrnWebComponent": return 19926;

                case "VariableInFormSection": return 19986;

                case "Variable": return 20006;

                case "Link": return 20492;

                // Any name not listed gives -1, so Query disables the command and Exec does
                // nothing.
                default:
                    return -1;
            }

        }
    }
}
