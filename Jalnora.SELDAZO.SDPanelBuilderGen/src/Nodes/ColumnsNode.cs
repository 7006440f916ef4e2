/*
 * Lays out a container's ColumnNode children side by side as one table row. GetLayout puts every
 * child into a single row and has SDLayoutHelper write the table content between BeginTable and
 * EndTable, using the node's Class and ResponsiveSizes. GetRowsCells reports the same single-row
 * shape by internal name, and ResponsiveSizes defaults to a value converted from an empty list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;

using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Genexus.Common.Resolvers;
using Category = System.ComponentModel.CategoryAttribute;
using Jalnora.SELDAZO.ObjectDesigner;
using BaseDesignerNodeDefaultValueResolverAttribute = Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute;
using System.Collections.Generic;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Artech.Genexus.Common;
using System;
using Artech.Common.Helpers.IO;
using System.Drawing.Design;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// ColumnNode is the only child type declared, so the single row built in GetLayout holds
	/// columns.
	/// </summary>
	[
	ControlDef(ColumnsNode.ControlsId.ColumnsControl, ControlType_Enum.Control, ControlVisibilityType_Enum.DesignAndRenderAndRuntime, "Columns_{InternalName}"),
	ChildDefinition(typeof(ColumnNode), true, true)
	, NodeDefinition("Columns", false, "Columns",
	  InternalNameVisible = true,
	  InternalNameDescription = "ControlName",
	  CaptionProperties = "InternalName")
	]
	public class ColumnsNode : BaseDesignerNode, INodeIsVisibleProperty
	, ISDLayoutGenerator
	, INodeGetDefaultValue
		, IGetRowsCells
		{
		internal static class ControlsId
		{
			public const string ColumnsControl = "ColumnsControl";
		}

		public ColumnsNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}
		#region Overrides

		public override string InternalCaption
		{
			get
			{
				if (!String.IsNullOrEmpty(InternalName))
					return InternalName;

				return base.InternalCaption;
			}
		}
		#endregion


	#region Node properties

		/// <summary>
		/// The empty-string default is paired with ControlClassDefaultResolver as default resolver;
		/// GetLayout hands the value to BeginTable.
		/// </summary>
		[NodePropertyDefinition(), 
		@Category("Appearance"),
		BaseClassType(BaseClassTypesEnum.Table),
		DefaultValue(""),
		DefaultResolverAttribute(typeof(Artech.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}


		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ResponsiveSizes ResponsiveSizes
		{
			get { return GetPropertyValue<ResponsiveSizes>("ResponsiveSizes"); }
			set { SetPropertyValue("ResponsiveSizes", value); }
		}
	#endregion Node properties

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Only ResponsiveSizes gets a default; other names leave value null and return false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
		{
			if (propertyName == "ResponsiveSizes")
			{
				value = GenerateResponsiveSizesDefaultValue();
				return true;
			}
			else
			{
				value = null;
				return false;
			}
		}
		#endregion INodeGetDefaultValue Members		

		#region Node Properties Action Delegates
		public bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
		{
			return true;
		}
		#endregion Node Properties Action Delegates
		/// <summary>
		/// Unlike ColumnNode, which asks SDLayoutHelper, this converts the literal text [] through
		/// ResponsiveSizesConverter.
		/// </summary>
		private ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			return (ResponsiveSizes)new ResponsiveSizesConverter().ConvertFrom("[]");
		}

		#region ISDLayoutGenerator Members

		public string GetLayout(LayoutSize layoutSize, XmlNode layoutRoot)
		{
			// All children go into one row in their order under this node, so children A, B and C
			// give rows = [[A, B, C]].
			List<List<BaseDesignerNode>> rows = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> row = new List<BaseDesignerNode>();
			row.AddRange(Children);
			rows.Add(row);

			StringBuilder sbLayout = new StringBuilder();

			// The content call sits between BeginTable and EndTable, and the table is opened with
			// InvisibleModeEnum.CollapseSpace.
			sbLayout.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(ControlsId.ColumnsControl), Class, true, InvisibleModeEnum.CollapseSpace, true, null));
			sbLayout.Append(SDLayoutHelper.GetTableContentForLayoutSizeFromRows(ResponsiveSizes, layoutSize, layoutRoot, GetControlNameFromId(ControlsId.ColumnsControl), rows, null, ((SDForm)FormDesignerPart.RootElement).GetGridScrollHeightMap()));
			sbLayout.Append(SDLayoutHelper.EndTable());

			return sbLayout.ToString();
		}
		#endregion

		#region IGetRowsCells Members

		/// <summary>
		/// Returns exactly one row of ColumnNode internal names in child order: columns Left and
		/// Right give [["Left", "Right"]], and no columns give one empty row rather than an empty
		/// array; OfType skips children of other types.
		/// </summary>
		public string[][] GetRowsCells()
		{
			string[][] rows = new string[1][];
			List<string> row = new List<string>();
			foreach (ColumnNode child in this.Children.OfType<ColumnNode>())
			{
				row.Add(child.InternalName);
			}
			rows[0] = row.ToArray();
			return rows;
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19923;
		}
	}
}
