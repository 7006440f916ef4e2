/*
 * Returns the fixed list of designer commands for a free-style section node: three that add grids,
 * three that add attributes, then one that adds an SDT and one for multiple selection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The IGetCommands part of FreeStyleSectionNode; the rest of the node is in FreeStyleSectionNode.cs.
    public partial class FreeStyleSectionNode : IGetCommands
    {
        #region IGetCommands implementation

        /// <summary>
        /// An iterator: no command is built until the caller enumerates, and each enumeration
        /// creates new command objects in the same order.
        /// </summary>
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            yield return new CommandAddGridFromTransaction();
            yield return new CommandAddGridFromDataProvider();
            yield return new CommandAddGridFromSDT();
            // The attribute commands use the same three sources, in the same order, as the grid
            // commands above.
            yield return new CommandAddAttributesFromTransaction();
            yield return new CommandAddAttributesFromDataProvider();
            yield return new CommandAddAttributesFromSDT();
            yield return new CommandAddSDT();
            yield return new CommandAddMultipleSelection();
        }

        #endregion //IGetCommands implementation

    }
}
