/*
 * Exposes how visible a content node's structured data variable is, so code that builds the web
 * panel can read it without knowing the node type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.Common.Collections;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Services;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public interface IContentPageProperties
    {
        /// <summary>
        /// LayoutContentNode answers Internal for every instance.
        /// </summary>
        VariableVisibilityType SDTVariableVisibilityType { get; }
    }
}
