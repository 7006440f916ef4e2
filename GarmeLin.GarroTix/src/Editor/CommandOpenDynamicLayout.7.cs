/*
 * Opens the dynamic layout object referenced by a pattern instance element in the IDE document
 * manager.
 */
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Validation;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Services;
using Artech.Architecture.Common.Packages;

namespace GarmeLin.GarroTix.Editor
{
    #region Command OpenDynamicLayout
    internal class CommandOpenDynamicLayout : PatternEditorCommand
    {
        public override string Text
        {
            get { return Resources.Messages.CmdOpenDynamicLayout; }
        }

        public override void Exec(CommandData cmdData)
        {
            // Reads the "dynamicLayout" property as a KBObject and opens it with default options.
            // With no Query override in this class, it sets no enabled state of its own.
            UIServices.DocumentManager.OpenDocument(((PropertiesObject)((PatternInstanceElement)BaseElement).Attributes).GetPropertyValue<KBObject>("dynamicLayout"), new OpenDocumentOptions());
        }
    }
    #endregion
}
