/*
 * Lists the grid's customizable columns. Attribute columns come first, and then, only when runtime
 * column selection is allowed, the hideable attribute, variable and SDT columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CodeTranslation;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid
    {
        /// <summary>
        /// This is a lazy iterator, so the checks and lookups run again on each enumeration and not
        /// when the method is called.
        /// </summary>
        public IEnumerable<ICustomizableColumn> EnumerateDataSource()
        {
            foreach (ICustomizableColumn item in GetAttributeColumns())
                yield return item;

            if (GetAllowRuntimeColumnSelectionValue())
            {
                IEnumerable<AttributeNode> colAttributes;
                IEnumerable<SDTVariableNode> colSDTs;
                IEnumerable<VariableNode> colVariables;
                // The hideable columns arrive already split by kind, so each child is checked only
                // against the list for its own type.
                GetHideableColumns(out colAttributes, out colVariables, out colSDTs);
                // Walking the columns node's children keeps the designer order across all three
                // kinds and skips any child that is not in a hideable list.
                foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().Children)
                {
                    if (child is AttributeNode && colAttributes.Contains(child as AttributeNode))
                    {
                        yield return child as AttributeNode;
                    }
                    else if (child is VariableNode && colVariables.Contains(child as VariableNode))
                    {
                        yield return child as VariableNode;
                    }
                    else if (child is SDTVariableNode && colSDTs.Contains(child as SDTVariableNode))
                    {
                        yield return child as SDTVariableNode;
                    }
                }
            }
        }
    }
}
