/*
 * Represents a columns container in the panel designer whose children are laid out side by side as
 * a single row. Class and ResponsiveSizes live in the node's property bag; ResponsiveSizes takes
 * its default from converting the "[]" literal and is always reported visible. GetLayout and
 * GetRowsCells both walk Children in order, so the layout row and the reported cell names follow
 * the same child sequence.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using Jalnora.Common;
using Jalnora.Common.Brokers;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers.Reorganization;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Instructions;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Language.Services;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Settings;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Properties.PropertyDescriptors;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;
using GarmeLin.WorkWithDevices.Model;
using Jalnora.Genexus.Common.Parts.Attribute;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Dependencies;
using Jalnora.Genexus.Common.Procedures;
using Jalnora.Genexus.Common.Errors;
using Jalnora.Common.Controls;
using Jalnora.Architecture.UI.Framework.Design;
using Jalnora.Architecture.Common.Helpers.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types.Notification;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Services.SyncGenProperties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils.CodeGen.References;
using LanviRa.Utils.CodeGen.Model.Block;
using LanviRa.Utils.CodeGen.Model.Language;
using LanviRa.Utils.CodeGen.Model.Language.CSharp;
using Jalnora.SELDAZO.ObjectDesigner.Internal.Commands;
using Jalnora.SELDAZO.ObjectDesigner.References.Design.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("ColumnsControl", ControlType_Enum.NODE, ControlVisibilityType_Enum.PUBLIC_CONTROL, "Columns_{InternalName}", false)]
	[NodeDefinition("Columns", false, "LanviRa.Resources.Icons, Columns", typeof(Icons), CaptionProperties="InternalName",InternalNameVisible=true,InternalNameDescription="ControlName")]
	public class ColumnsNode:BaseDesignerNode, INodeIsVisibleProperty
														,ISDLayoutGenerator
														,INodeGetDefaultValue
														,IGetRowsCells
	{
		
		

		/// <summary>
		/// Uses the internal name when set; otherwise falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				return this.InternalName;
			}
		}
		
		
/// <summary>
/// Stored under the "Class" bag key; the attributes mark it as an Appearance property with an
/// empty-string declared default and a control-class default resolver.
/// </summary>
[Category("Appearance")] 
		[NodePropertyDefinition()]
        [BaseClassType(BaseClassTypesEnum.HiddenClassType)]
        [DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
        [DefaultValue("")]
        public ClassType Class
		{
			get 
			{ 
				return this.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}
		
/// <summary>
/// The resolver attributes name OnParentChange for both visibility and default; IsVisibleProperty
/// keeps it visible and GetDefaultValue supplies the default.
/// </summary>
[NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes ResponsiveSizes
		{
			get 
			{ 
				return this.GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes>("ResponsiveSizes");
			}
			set
			{
				this.SetPropertyValue("ResponsiveSizes", value);
			}
		}
		
		/// <summary>
		/// Supplies a default only for "ResponsiveSizes" and returns true; for any other property
		/// name, value stays null and false tells the caller none was supplied.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			
			if (propertyName == "ResponsiveSizes") 
			{
				value = GenerateResponsiveSizesDefaultValue();
				return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Every property is visible, regardless of its name or the bag contents.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
        	return true;
		}
		
		/// <summary>
		/// Creates a new converter on each call and casts the result of converting the "[]" string;
		/// the cast throws if the converter returns an object of another type.
		/// </summary>
		private Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes GenerateResponsiveSizesDefaultValue()
		{
			return (Jalnora.Genexus.Common.CustomTypes.ResponsiveSizes)(new Jalnora.Genexus.Common.CustomTypes.ResponsiveSizesConverter()).ConvertFrom("[]");
		}
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Wraps all children in one inner list, giving a single row: for children c1, c2, c3
			// the helper receives [[c1, c2, c3]], and with no children it receives one empty row.
			List<List<BaseDesignerNode>> nodes = new List<List<BaseDesignerNode>>();
			List<BaseDesignerNode> rowCol = new List<BaseDesignerNode>();
			rowCol.AddRange(this.Children);
			
			nodes.Add(rowCol);
			
			// The control name comes from the "ColumnsControl" id used in the ControlDef
			// attribute.
			return SDLayoutHelper.GetTableForLayoutSizeFromRows(ResponsiveSizes, s, layoutRoot, this.GetControlNameFromId("ColumnsControl"), nodes, null);
		}
		
		public string[][] GetRowsCells()
		{
			// Always returns exactly one row holding each child's internal name in child order:
			// children named A and B give [["A", "B"]], and with no children the row is empty.
			string[][] Rows;
			Rows = new string[1][];
			List<string> Cells = new List<string>();
			// The loop casts every child to ColumnNode, so a child of any other type throws
			// InvalidCastException here.
			foreach(ColumnNode child in this.Children){
			   Cells.Add(child.InternalName);
			}
			Rows[0] = Cells.ToArray();
			return Rows;
		}

        /// <summary>
        /// Fixed help page number for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19923;
        }
	}
}
