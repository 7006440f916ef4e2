/*
 * Editor command that offers a help entry for the selected pattern element. Query and Exec both
 * map the element's specification name to a numeric page id through GetNodePageId, where -1 means
 * there is no help page. Query enables the command only when an id exists. Exec checks the id
 * again before asking GetLinkForPageId for a link and handing that link to Process.Start.
 */
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Language.PM.XPath;

using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using GarmeLin.RaltaVio.Wizard;
using Artech.Genexus.Common.Outputs;

using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework;

namespace SELDAZO.Patterns.FendaVio.Editor
{
    class CommandGetNodeHelp : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdGetNodeHelp; }
        }

        public override System.Drawing.Image Image
        {
            get
            {
                // ToBitmap builds a new bitmap from the shared icon on each read of this property.
                return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
            }
        }



        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Example: an element whose specification is named "Menu" yields 20411 and is enabled,
            // while "Instance" yields -1 and is disabled.
            int nodeId = this.GetNodePageId(this.BaseElement);                        
            status.State = nodeId != -1 ? Jalnora.Common.Framework.Commands.CommandState.Enabled : Jalnora.Common.Framework.Commands.CommandState.Disabled;                       
        }

        public override void Exec(CommandData cmdData)
        {
			int pageId = GetNodePageId(this.BaseElement);
			// The -1 guard mirrors Query, so no link is built for an element that has no page.
			if (pageId != -1)
			{
				Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
			}
        }

        /// <summary>
        /// The switch matches the specification name exactly and case-sensitively, so a name
        /// differing only in case falls to -1.
        /// </summary>
        private int GetNodePageId(PatternInstanceElement baseElement)
        {    
            
            var specName = ((Jalnora.Packages.Patterns.Objects.PatternInstanceElement)baseElement).Specification.Name;
            

            switch (specName)
            {
                case  "Menu":       
                    return 20411;
                case  "Instance":       
                    // "Instance" is listed on its own but gives the same -1 as the default case,
                    // so the command stays disabled for it.
                    return -1;
                case  "SubMenu":       
                    return 20405;     
                case  "WebObject":       
                    return 20406;                    
                case  "Argument":       
                    return 20430; 
                case  "Arguments":       
                    return 20414; 
                case  "IncludedMenu":       
                    return 20804; 
                default:
                    return -1;
            }
        }

        

       
    }
}
