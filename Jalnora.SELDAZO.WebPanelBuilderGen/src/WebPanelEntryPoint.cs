/*
 * Names newly created designer nodes for the web panel entry point by handing back the requested
 * base name unchanged.
 */
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    internal partial class WebPanelEntryPoint : IEntryPointWithTargetNodes
    {
        #region IRenameNodeResolver Members

        /// <summary>
        /// The parent node is ignored, so a new node under any parent gets the same base name.
        /// </summary>
        public string GetNameForNewNode(BaseDesignerNode parentNode, string baseName)
        {
            return baseName;
        }

        #endregion
    }
}
