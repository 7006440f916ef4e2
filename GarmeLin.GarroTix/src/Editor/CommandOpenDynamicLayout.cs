/*
 * Opens, in the editor, the KB object stored in the element's dynamicLayout attribute. There is no
 * Query override, so availability comes from PatternEditorCommand. Exec passes the attribute value
 * to OpenDocument as it is.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using Artech.Common.Properties; 
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenDynamicLayout : PatternEditorCommand
    {

        public CommandOpenDynamicLayout(Artech.Packages.Patterns.Objects.PatternInstanceElement onElement)
            : base(onElement)
        {
           
        }
        public override string Text 
        { 
            get { return Messages.CmdOpenDynamicLayout; } 
        }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Artech.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
