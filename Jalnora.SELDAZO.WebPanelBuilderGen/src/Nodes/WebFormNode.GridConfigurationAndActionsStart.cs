/*
 * Builds generated event source text into a caller-supplied StringBuilder. One method adds a "Do"
 * call for a grid's configuration subroutine. The other adds Start-event initialization lines for
 * the action groups and actions found under this form node. Neither method clears the builder, and
 * each appends nothing when there is nothing to emit.
 */
using System;
using System.Text;

using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Framework.Commands;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// WebForm design node declaration.
    /// </summary>
    public partial class WebFormNode
    {
#region Code update methods
        protected void AppendApplyGridConfigurationInvokation(StringBuilder sb, BaseGridNode baseGridNode)
        {
            // Only GridNode instances qualify, and only when the grid asks for configuration code;
            // other BaseGridNode kinds produce no line.
            if (baseGridNode is GridNode)
                if (((GridNode)baseGridNode).ShouldGenerateGridConfiguration())
                {
                    // The call target is the event name this grid derives from the
                    // "ApplyGridConfiguration" id.
                    sb.AppendLine("Do " + baseGridNode.GetEventNameFromId("ApplyGridConfiguration"));
                }
        }
        /// <summary>
        /// Three separate passes cover ActionGroup, Action and Actions descendants, so the output
        /// is grouped by element kind rather than by position in the form.
        /// </summary>
        protected void AppendStandaloneActionStartEventInitializationCode(StringBuilder sb)
        {
            foreach (ActionGroupNode aux in this.SelectElements<ActionGroupNode>(".//ActionGroup"))
            {
                // Each Initialize result becomes its own line.
                sb.AppendLine(aux.Initialize("", Event_Type.Start, null, null));
            }
            foreach (IInitialize act in this.SelectElements<IInitialize>(".//Action"))
            {
                sb.AppendLine(act.Initialize("", Event_Type.Start, null, null));
            }
            foreach (IInitialize act in this.SelectElements<IInitialize>(".//Actions"))
            {
                sb.AppendLine(act.Initialize("", Event_Type.Start, null, null));
            }

        }
        #endregion
    }
}
