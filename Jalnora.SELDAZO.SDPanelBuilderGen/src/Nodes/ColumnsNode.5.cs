/*
 * Defines the designer node that groups columns side by side. Its ResponsiveSizes default is
 * parsed from a literal rather than computed from the tree, and IsVisibleProperty hides nothing.
 * GetLayout builds a single row from all children and hands it to SDLayoutHelper together with the
 * control name and the root form's grid scroll height map. GetRowsCells reports that same single
 * row as the InternalNames of its ColumnNode children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using LanviRa.Resources;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Common.Properties;

using System.Drawing.Design;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    /// <summary>
    /// The control id "ColumnsControl" matches the id GetLayout passes to GetControlNameFromId.
    /// </summary>
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName"), ControlDefAttribute("ColumnsControl", ControlType_Enum.Container_Embodied, ControlVisibilityType_Enum.Visible, "Columns_{InternalName}", false)]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {
        /// <summary>
        /// Same rule as the column caption: a non-empty InternalName, else the base caption.
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (!string.IsNullOrEmpty(this.InternalName))
                    return this.InternalName;
                else
                    return base.InternalCaption;
            }
        }

        [NodePropertyDefinition]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.GxUserControlList)]
        [System.ComponentModel.DefaultValue("")]
        public ClassType Class
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ClassType>("Class"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Both the default-value resolver and the visibility resolver are keyed to
        /// "OnParentChange"; GetDefaultValue supplies the default for this property name.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = this.GenerateResponsiveSizesDefaultValue();
                    break;
                default:
                    value = null;
                    return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // All children, of any node type, go into one row in their current order: children A,
            // B and C become rows = [[A, B, C]].
            List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();
            List<BaseDesignerNode> currentRow = new List<BaseDesignerNode>();
            currentRow.AddRange(this.Children);
            rows.Add(currentRow);

            // As in the column layout, the root element must be an SDForm to supply the grid
            // scroll height map.
            return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"),
                                            rows, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string[][] GetRowsCells()
        {
            // There is exactly one row. Only ColumnNode children contribute their InternalName, in
            // child order: ColumnNode children "Left" and "Right" give [["Left", "Right"]]. With
            // no such children, the result is one empty row, not an empty array.
            string[][] rowCells = new string[1][];

            List<string> cells = new List<string>();
            foreach (var c in this.Children.OfType<ColumnNode>())
            {
                cells.Add(c.InternalName);
            }
            rowCells[0] = cells.ToArray();

            return rowCells;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19923;
        }
    }
}
