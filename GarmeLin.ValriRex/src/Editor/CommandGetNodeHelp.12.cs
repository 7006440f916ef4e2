/*
 * Adds a pattern editor command that opens a help page for the selected node. GetNodePageId maps
 * the element's Type string to a numeric page id and uses -1 to mean there is no help page. Query
 * uses that sentinel to enable or disable the command. Exec looks the id up again and, only when
 * it is not -1, passes the link built from it to Process.Start so that the system opens it. Both
 * methods read BaseElement, so the enabled state and the page that opens follow the same selected
 * element.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Specification;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;


namespace GarmeLin.ValriRex.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        /// <summary>
        /// The menu caption comes from the localized message resources, not from a literal.
        /// </summary>
        public override string Text { get { return GarmeLin.ValriRex.Resources.Messages.CmdGetNodeHelp;} }
        /// <summary>
        /// The shared help icon is converted to a new bitmap each time this property is read.
        /// </summary>
        public override Image Image { get { return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap(); } }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            int nodePageId = this.GetNodePageId(this.BaseElement);
            // The command is enabled only for types that have a mapped page; every other type
            // shows it greyed out.
            status.State = nodePageId != -1 ? CommandState.Enabled : CommandState.Disabled;
        }
		
        
        public override void Exec(CommandData cmdData)
        {
            int pageId = this.GetNodePageId(this.BaseElement);
            // The id is checked again here instead of relying on Query, so calling Exec without a
            // prior Query still skips unmapped nodes and never builds a link for -1.
            if (pageId != -1)
            {
                System.Diagnostics.Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
        }

        /// <summary>
        /// A lookup keyed on the exact, case-sensitive Type string, with no side effects, so Query
        /// and Exec can both call it on every invocation.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {
            switch (baseElement.Type)
            {
                case "Tabs":
                    return 19924;
                case "Tab":
                    return 19978;
                case "TrnWebComponent":
                    return 19926; 
                case "TrnFormAction":
                    return 20590;
                case "Instance":
                    return 20583;  
                case "Attributes":
                    return 20551; 
                case "Group":
                    {
                        return 19922;
                    }
                case "Attribute":
                    {
                        // Attribute is the only type whose page depends on where it sits: under a
                        // parent whose specification is named "Attributes" it gets 20007, and
                        // under any other parent it gets 19988.
                        if (this.BaseElement.Parent.Specification.Name == "Attributes")
                        {
                            return 20007;
                        }
                        return 19988; 
                    }
                case "AttributesInFormSection":
                    {                                        
                        return 19925; 
                    }
                case "Variable":
                    {                                        
                        return 20006; 
                    }
                case "VariableInFormSection":
                    {                                        
                        return 19986; 
                    }
                case "UserRegion":
                    {                                        
                        return 19931; 
                    }
                case "LineSeparator":                             
                    {                                        
                        return 19917; 
                    }
                case "Columns":                                 
                    {                                        
                        return 19923;
                    }
                case "Column":
                    {
                        return 19990;
                    }
                case "BCVariable":                                 
                    {                                        
                        return 21163; 
                    }
                case "Arguments":                                 
                    {                                        
                        return 20414; 
                    }
                case "Argument":                                 
                    {                                        
                        return 20430; 
                    }
                // These two types return -1 explicitly, which gives the same result as the default
                // branch, so the command is disabled for them.
                case "ControlInfoValues":                                 
                    {                                        
                        return -1;
                    }
                case "ControlInfoValue":                                 
                    {                                        
                        return -1;
                    }
                case "PromptInItem":                                 
                    {  
                        return 20481;
                    }
                case "Link":                                 
                    {  
                        return 20492;
                    }
                case "PopOver":
                    {
                        return 21604;
                    }
                case "TrnForm":
                    {
                        return 20584;
                    }
                case "LevelGrid":
                    {
                        return 20587;
                    }
                case "LevelFreeStyle":
                    {
                        return 20589;
                    }
                case "ControlInfo":
                    {
                        return 20028;
                    }
                default:
                    break;
            }
            // Any Type not matched above reaches this line through the default break, so a node
            // type with no case gets no help until one is added.
            return -1;
        }
    }
}
