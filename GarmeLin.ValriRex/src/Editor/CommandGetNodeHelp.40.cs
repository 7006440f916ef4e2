/*
 * Adds an editor command that opens a help page for the selected pattern instance node. Query and
 * Exec both turn the node's specification name into a numeric page id through GetNodePageId, where
 * -1 means there is no page. Query disables the command on -1, and Exec skips opening on -1, so
 * the command never runs while it is disabled. Exec passes the id to
 * LanviRaPatternsConstants.WikiLinks.GetLinkForPageId and starts the returned string with
 * Process.Start.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns.Analysis;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Formalization;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.PersistentModel;
using Artech.Packages.Patterns.Properties;
using Artech.Packages.Patterns.Rules;
using Artech.Packages.Patterns.Specification;
using Artech.Packages.Patterns.StatementEditor;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Templates;
using Artech.Packages.Patterns.Attributes.Standard;
using GarmeLin.K2B.Common.Helpers;
using Artech.Packages.Patterns.Objects.Wizards;
using Artech.Genexus.Common.Entities;
using Artech.Common.Framework.Selection;
using Artech.Packages.Patterns.Util;
using Artech.Packages.Patterns.Attributes.GeneXus;
using Jalnora.SELDAZO.Common.Server;
using System.Diagnostics;

namespace GarmeLin.ValriRex.Editor
{
    internal class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Patterns.ValriRex.Resources.Messages.CmdGetNodeHelp;
            }

        }
        public override Image Image
        {
            get
            {
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }

        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The id is worked out again on each query, so the enabled state follows whichever
            // element is current when the menu is queried.
            int idHelpPageId = GetNodePageId(BaseElement);
            status.State = (idHelpPageId == -1) ? CommandState.Disabled : CommandState.Enabled;
        }
        public override void Exec(CommandData cmdData)
        {
            int idHelpPageId = GetNodePageId(BaseElement);
            if (idHelpPageId != -1)
            {
                // This line is reached only for ids other than -1, which matches the enabled state
                // set in Query.
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(idHelpPageId));
            }
        }

        /// <summary>
        /// Maps a specification name to a page id. Names that are not listed give -1, and so do
        /// ControlInfoValues and ControlInfoValue, which are listed on purpose. Names are matched
        /// exactly and with case, because a C# switch on strings uses ordinal comparison.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            string specification = baseElement.Specification.Name;

            switch (specification)
            {
                case "Group": return 19922;
                case "Columns": return 19923;
                case "Column": return 19990;
                case "TrnWebComponent": return 19926;
                case "UserRegion": return 19931;
                case "Tab": return 19978;
                case "Tabs": return 19924;
                case "ControlInfoValues": return -1;
                case "ControlInfoValue": return -1;
                case "LineSeparator": return 19917;
                case "ControlInfo": return 20028;
                case "Arguments": return 20414;
                case "Argument": return 20430;
                case "Link": return 20492;
                case "PromptInItem": return 20481;
                case "LevelFreeStyle": return 20589;
                case "LevelGrid": return 20587;
                case "TrnForm": return 20584;
                case "TrnFormAction": return 20590;
                case "Attributes": return 20551;
                // Attribute is the only name whose id depends on where the node sits: under a
                // parent named Attributes it gets 20007, and under any other parent it gets 19988.
                case "Attribute":
                    {
                        // This reads the parent of the BaseElement property, not of the
                        // baseElement argument. The two are the same object only when the caller
                        // passes BaseElement, as both Query and Exec do here.
                        string parentName = BaseElement.Parent.Specification.Name;
                        if (parentName == "Attributes") return 20007;
                        else return 19988;
                    }
                case "Variable": return 20006;
                case "BCVariable": return 21163;
                case "Instance": return 20583;
                case "AttributesInFormSection": return 19925;
                case "VariableInFormSection": return 19986;
                case "PopOver": return 21604;
            }
            // This fallback covers any name without a case, and it leaves the command disabled.
            return -1;
        }

    }

}
