/*
 * Defines the designer node for a container of columns, with a class property and responsive sizes
 * that default to an empty list. Its layout puts every child into one row before handing them to
 * SDLayoutHelper. Its row/cell grid matches that layout: one row whose cells are the children's
 * internal names, in child order.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Resolvers;
using LanviRa.Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [ControlDef("ColumnsControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.VisibleSwitchableParm, "Columns_{InternalName}")]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
    {
        public override string InternalCaption
        {
            get
            {
				return (!string.IsNullOrEmpty(this.InternalName)) ? this.InternalName : base.InternalCaption;
            }
        }

        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.SDPanelClass)]
        [DefaultValue("")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [Category("Appearance")]
        public ClassType Class
        {
            get
            {
                return GetPropertyValue<ClassType>("Class");
            }
            set
            {
                SetPropertyValue("Class", value);
            }
        }

        [NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
        {
            get
            {
                return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
            }
            set
            {
                SetPropertyValue("ResponsiveSizes", value);
            }
        }
		
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only ResponsiveSizes gets a default here; any other property returns false with a
			// null value.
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
			// Every property is reported as visible, whatever its name or the bag's contents.
			return true;
        }

        private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
        {   
            // Parses the text "[]" through the converter, which gives a ResponsiveSizes built from
            // an empty list rather than a null value.
            return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The outer list holds the rows and each inner list holds one row's nodes. Here there
            // is one row with all the children, so three child columns become one row of three
            // cells.
            List<List<BaseDesignerNode>> cols = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> col= new List<BaseDesignerNode>();
			col.AddRange(this.Children);

			cols.Add(col);
            return SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes, s, layoutRoot, GetControlNameFromId("ColumnsControl"), cols, null);
        }

		public string[][] GetRowsCells()
        {
			// A single row is allocated. For children named A and B, the result is [["A", "B"]].
			string[][] rc = new string[1][];
			List<string> col = new List<string>();
			// The foreach casts each child to ColumnNode, so a child of any other type throws
			// InvalidCastException.
			foreach (ColumnNode column in this.Children)
			{
				col.Add(column.InternalName);
			}

			rc[0] = col.ToArray();
			return rc;
		}

		public override int GetHelpPageId()
		{
			return 19923;
		}
    }
}
