using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Services;
using Jalnora.Common.Framework.Commands;
using Jalnora.Packages.Patterns.Custom;
using GarmeLin.GarroTix.Resources;
using Jalnora.Common.Properties; 
using Jalnora.SELDAZO.Common.Helpers;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Opens the object stored in the element's "dynamicLayout" attribute.
    /// </summary>
    class CommandOpenDynamicLayout : PatternEditorCommand
    {

        public CommandOpenDynamicLayout(Jalnora.Packages.Patterns.Objects.PatternInstanceElement onElement)
            : base(onElement)
        {
           
        }
        public override string Text 
        { 
            get { return Messages.CmdOpenDynamicLayout; } 
        }

        /// <summary>
        /// There is no Query override, so the base class alone decides visibility, and this can run
        /// with a null layout value.
        /// </summary>
        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(BaseElement.Attributes.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
}
