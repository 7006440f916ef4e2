/*
 * Describes a container node that arranges its child column nodes side by side in one row. It
 * exposes a Class property and a ResponsiveSizes property, both stored in the property bag. The
 * default for ResponsiveSizes is built by converting the text "[]". GetLayout and GetRowsCells
 * both use the children in their current order as a single row. GetLayout hands that row to
 * SDLayoutHelper, and GetRowsCells returns the children's internal names directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.CustomTypes;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Types;
using LanviRa.Utils;
using LanviRa.Utils.ExtensionMethods;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns",
        false,
        "LanviRa.Resources.Icons, Columns",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = Jalnora.SELDAZO.ObjectDesigner.DescriptionType.ControlName,
        CaptionProperties = "InternalName")]
	[ControlDef("ColumnsControl", ControlType_Enum.Layout, ControlVisibilityType_Enum.Child, "Columns_{InternalName}", false)]
    public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
        /// <summary>
        /// Shows InternalName when it is set and falls back to the base caption when it is null or
        /// empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }

                return InternalName;
            }
        }

		//Class
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
        [NodePropertyDefinition]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Grid)]
        [Category("Appearance")]
		public ClassType Class
		{
			// Reads and writes the bag entry "Class". The attributes declare an empty-string
			// default and a resolver type for it.
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Reads and writes the bag entry "ResponsiveSizes". Its default is produced by
		/// GenerateResponsiveSizesDefaultValue through GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
        {
            get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes"); }
            set { SetPropertyValue("ResponsiveSizes", value); }
        }

        #region Overriden methods

        /// <summary>
        /// Supplies a default only for "ResponsiveSizes". Every other name yields null and false,
        /// so the caller gets no default for it.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "ResponsiveSizes":
                    value = GenerateResponsiveSizesDefaultValue();
                    break;
                default:
                    value = null;
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Returns true for every property name, so this node hides none of its properties,
        /// ResponsiveSizes included.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        /// <summary>
        /// Builds the default by converting the text "[]" with ResponsiveSizesConverter. The
        /// explicit cast throws InvalidCastException if the converter returns any other type.
        /// </summary>
        private Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {

            ResponsiveSizes respsizes = (ResponsiveSizes)(new ResponsiveSizesConverter()).ConvertFrom("[]");
            return respsizes;
        }

        /// <summary>
        /// Copies the child references into one list so the helper sees a table with exactly one
        /// row. For example, children c1, c2 and c3 become allRows = [[c1, c2, c3]]. The root
        /// element must be an SDForm, or the as-cast yields null and the map call throws.
        /// </summary>
        public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
        {
            List<List<BaseDesignerNode>> allRows = new List<List<BaseDesignerNode>>();
            List<BaseDesignerNode> colsRow = new List<BaseDesignerNode>();
            colsRow.AddRange(this.Children);
            allRows.Add(colsRow);

            return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), allRows, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
        }

        public string[][] GetRowsCells()
        {
            // The result always holds exactly one row, whose cells are the children's internal
            // names in child order. For example, children named A and B give [["A", "B"]].
            string [][] res = new string[1][];
            List<string> cells = new List<string>();
            // The foreach casts each child to ColumnNode, so a child of any other type throws
            // InvalidCastException. A child with a null InternalName adds a null cell.
            foreach (ColumnNode col in this.Children)
            {
                cells.Add(col.InternalName);
            }
            res[0] = cells.ToArray();
            return res;
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19923;
        }
        #endregion
    }
}
