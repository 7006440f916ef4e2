/*
 * Opens a preview window for WorkWith, SubWorkWith and EntityManager elements. Query keeps the
 * base class state but sets visibility from supportedElements. Exec uses a grid preview provider
 * for the two work-with types and an entity manager provider for the third. Any other Type does
 * nothing.
 */
using System.Linq;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
    class CommandShowPreview : PatternEditorCommand
    {
        /// <summary>
        /// This list has to match the cases in Exec: a type listed here but missing there would
        /// show the command and then do nothing.
        /// </summary>
        private readonly string[] supportedElements = { "WorkWith", "SubWorkWith", "EntityManager" };

        public CommandShowPreview(Artech.Packages.Patterns.Objects.PatternInstanceElement onElement)
            : base(onElement)
        {
            
        }
        public override string Text
        {
            get
            { 
                // The label is a fixed English string, not a resource message.
                return "Show Preview";
            }
        }

        public override void Exec(CommandData cmdData)
        {
            switch (BaseElement.Type)
            {                
                case "WorkWith":
                case "SubWorkWith":
                    LanviRaPreviewWindow.GetPreviewWindow(new GridObjectPreviewProvider(BaseElement));
                    break;
                case "EntityManager":
                    LanviRaPreviewWindow.GetPreviewWindow(new EntityManagerPreviewProvider(BaseElement));
                    break;
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base class sets the state first; only visibility is changed afterwards.
            base.Query(cmdData, status);
            status.Visible(supportedElements.Contains(BaseElement.Type));
        }

    }
}
