/*
 * Describes a container that lays out its ColumnNode children side by side in a single row.
 * GetLayout wraps all children into one row and hands it to SDLayoutHelper. GetRowsCells reports
 * the same shape as one row of child InternalNames. ResponsiveSizes defaults to the value the
 * converter parses from "[]". Every property is reported as visible.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.Architecture.BL.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("ColumnsControl", ControlType_Enum.Server, ControlVisibilityType_Enum.All, "Columns_{InternalName}", false)]
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), InternalNameVisible=true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue, IGetRowsCells
	{
		#region Properties

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Panel)]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get
			{
				return base.GetPropertyValue<ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				SetPropertyValue("ResponsiveSizes", value);
			}
		}

		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption.
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}
		#endregion Properties

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Only "ResponsiveSizes" gets a default here. Any other name returns false with value
			// set to null.
			if (propertyName == "ResponsiveSizes")
			{
				//Se setean los tamaños responsive por default del UserControl
				value = GenerateResponsiveSizesDefaultValue();
				return true;
			}

			value = null;
			return false;
		}

		#endregion

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Always returns true, whatever the property name or bag.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		#endregion

		#region Support Methods
		/// <summary>
		/// Each call uses a new ResponsiveSizesConverter to parse the literal "[]" and casts the
		/// result to ResponsiveSizes.
		/// </summary>
		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			//Se setean los tamaños responsive por default del UserControl
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}
		#endregion Support Methods

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The helper takes a table as a list of rows. All children go into one row, in child
			// order. For example, three columns become one row of three cells, and no children
			// give one empty row.
			List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> row;
			row = new List<BaseDesignerNode>();
			row.AddRange(this.Children);
			rows.Add(row);
            // As in ColumnNode, the root element must be an SDForm, since the cast result is used
            // without a check.
            return SDLayoutHelper.GetTableForLayoutSizeFromRows(this.ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), rows, null, (this.FormDesignerPart.RootElement as SDForm).GetGridScrollHeightMap());
		}

		#endregion

		#region IGetRowsCells Members

		public string[][] GetRowsCells()
		{
			// The result always has exactly one row. Children named A and B give [["A","B"]]. No
			// children give a single empty array.
			string[][] cells = new string[1][];
			List<string> tableAux;
			tableAux = new List<string>();
			// The foreach casts each child to ColumnNode, so any child of another type throws
			// InvalidCastException here.
			foreach (ColumnNode column in this.Children)
			{
				tableAux.Add(column.InternalName);
			}
			cells[0] = tableAux.ToArray();
			return cells;
		}
		#endregion

		#region Help

		/// <summary>
		/// Return the Help Page Id for NodeEditor (ContextPane)
		/// </summary>
		/// <returns></returns>
		public override int GetHelpPageId()
		{
			return 19923;
		}
		#endregion
	}
}
