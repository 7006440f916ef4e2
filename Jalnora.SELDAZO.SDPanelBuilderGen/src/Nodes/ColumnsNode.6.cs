/*
 * Defines the designer node that groups column sections into one row of a panel layout. Its Class
 * property takes its default from the control class resolver. ResponsiveSizes defaults to a value
 * converted from the literal "[]". For layout generation, all children form a single row that is
 * passed to SDLayoutHelper with the form's grid scroll height map. GetRowsCells reports the same
 * single-row shape, but lists only the names of ColumnNode children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Xml;
using Artech.Common.Framework.IO;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnsControl",
        Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Section,
        Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.FromParamsOrDefault,
        "Columns_{InternalName}")]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption, so an unnamed
                // container still shows a label.
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return InternalName;
                }
            }
        }

        [NodePropertyDefinition]
        [DefaultResolver(typeof(Genexus.Common.Resolvers.ControlClassDefaultResolver))]
        [BaseClassType(BaseClassTypesEnum.Control)]
        [Category("Appearance")]
        [DefaultValue("")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // ResponsiveSizes is the only property given a default here; every other name returns
            // false with a null value.
            if (propertyName == "ResponsiveSizes")
            {
                value = GenerateResponsiveSizesDefaultValue();
                return true;
            }
            value = null;
            return false;
        }

        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Every property is reported visible, whatever its name or the bag's contents.
            return true;
        }

        private Genexus.Common.CustomTypes.ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {
            // The default is produced by running the literal "[]" through the type's own converter
            // instead of constructing the object directly; the cast assumes the converter returns
            // a ResponsiveSizes.
            return (Genexus.Common.CustomTypes.ResponsiveSizes)new Genexus.Common.CustomTypes.ResponsiveSizesConverter().ConvertFrom("[]");
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            List<List<BaseDesignerNode>> rows;
            List<BaseDesignerNode> cells;

            // Every child goes into one row in child order, whatever its node type; for children
            // X, Y and Z the rows list is [[X, Y, Z]].
            rows = new List<List<BaseDesignerNode>>();
            cells = new List<BaseDesignerNode>();
            cells.AddRange(this.Children);
            rows.Add(cells);
            // The root element must be an SDForm to supply the grid scroll height map, and the
            // control name is derived from the "ColumnsControl" id.
            return Helpers.SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), rows, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            string[][] rowsCells;
            List<string> cells;

            cells = new List<string>();
            // Unlike GetLayout, only ColumnNode children contribute here, so other child types are
            // skipped; columns named A and B give [["A","B"]].
            foreach (ColumnNode col in this.Children.OfType<ColumnNode>())
            {
                cells.Add(col.InternalName);
            }
            // The result always has exactly one row; with no ColumnNode children that row is an
            // empty array.
            rowsCells = new string[1][];
            rowsCells[0] = cells.ToArray();
            return rowsCells;
        }

		public override int GetHelpPageId()
		{
            return 19923;
		}

    }
}
