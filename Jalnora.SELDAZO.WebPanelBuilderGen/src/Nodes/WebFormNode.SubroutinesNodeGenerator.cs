/*
 * Supplies the fixed bodies for three generated page subroutines: refresh, start and open. Each is
 * a static method tagged with a BaseDesignerNodeMethodImplementer name and returns one comment
 * line as text. That line is the subroutine's placeholder body; it reads no node state.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.ComponentModel.Design.Serialization;
    using System.Text;

    using Artech.Architecture.Common.Descriptors;
    using Artech.Architecture.Common.Objects;
    using Artech.Architecture.Common.Services;
    using Artech.Architecture.UI.Framework.Services;
    using Artech.Common.Helpers.Structure;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

    partial class WebFormNode
    {
        #region Subroutines
        /// <summary>
        /// Emits only a placeholder comment as the body of the user refresh hook; the user's own
        /// code goes there.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("RefreshPage")]
        public static string GenerateRefreshPageSubroutine()
        {
            return "// This Method Will Be Invoked on Page PostBack";
        }
        /// <summary>
        /// The placeholder text says this hook runs on every page load, unlike the open hook below.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("StartPage")]
        public static string GenerateStartPageSubroutine()
        {
            return "// This Method Will Be Invoked every Page Load";
        }
        /// <summary>
        /// The placeholder text says this hook runs only once on load, unlike StartPage above.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("OpenPage")]
        public static string GenerateOpenPageSubroutine()
        {
            return "// This Method Will Be Invoked on Page Load only once";
        }
        #endregion Subroutines
    }
}
