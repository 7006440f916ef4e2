/*
 * Defines the designer properties of an SDTVariable node and decides which of them the web panel
 * designer shows. The class-level attributes declare named controls and variables, and each name
 * is built by putting the node's internal name into the {InternalName} template. Each property
 * reads through GetPropertyValue and writes through SetPropertyValueLocal under a string key equal
 * to its own name, while its attributes name the resolvers for its default value and visibility.
 * IsVisibleProperty answers for one property name at a time and throws on any name it does not
 * handle. It decides from this node's own values, the values in the supplied property bag, the
 * type of the parent node and the generator of the root web form.
 */
using System;
using System.Text;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Diagram;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Diagram;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.SDT_Level;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types.CollectionEditor;
using Jalnora.SELDAZO.ObjectDesigner.Types.Editors.Complex;
using Jalnora.SELDAZO.ObjectDesigner.Property;
using Jalnora.SELDAZO.ObjectDesigner.Annotation;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WorkWithGen.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Artech.Core.UI;
using Artech.GXplorer.Common;
using Artech.Common.Diagnostics;
using SELDAZO.Packages.Editors.UI.Utils;
using System.Drawing.Design;


// <GENERATED> //
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// </GENERATED> //

	// <GENERATED Source="BaseClass.cs.template"> //
	#region SDTVariableNodeBase
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.W, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.W, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.W, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.W, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.W, "GridKey_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.W, "Table_Container_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.W, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.W, "TextBlock_var_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.W, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.W, "S_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.W, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.W, "SDTVar_{InternalName}", true)]
	
	public partial class SDTVariableNode
	{
		/// <summary>
		/// The visibility resolver key is "RightText": in IsVisibleProperty this theme shows only
		/// while the node is Visible and the bag's RightText is non-empty.
		/// </summary>
		[NodePropertyDefinition]
		[Category( "Appearance" )]
		[Description("Right Text Class")]
		[BaseClassType(BaseClassTypesEnum.LabelCellBaseCssClasses | BaseClassTypesEnum.VisualObjects_LabelBaseCssClasses)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("RightText")]
		public ClassType RightTextTheme
		{
			// The string key ties this getter, the setter and the matching case in
			// IsVisibleProperty together, so renaming one without the others separates them.
			get { return GetPropertyValue<ClassType>("RightTextTheme"); }
			set { SetPropertyValueLocal("RightTextTheme", value); }
		}
		/// <summary>
		/// When true, IsVisibleProperty hides Width and Height, so a fixed size can only be entered
		/// with auto-resize turned off.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValueLocal("AutoResize", value); }
		}
		/// <summary>
		/// Kept as a string rather than a number and checked by MeasureValidResolver; shown only
		/// while AutoResize is false.
		/// </summary>
		[NodePropertyDefinition( ValidResolverType = typeof( MeasureValidResolver ) )]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValueLocal("Width", value); }
		}
		[NodePropertyDefinition( ValidResolverType = typeof( MeasureValidResolver ) )]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValueLocal("Height", value); }
		}
		/// <summary>
		/// Each of the four ShowIn flags is shown only for a column inside a grid's columns node,
		/// and only when the root form uses the AbstractWebForm generator.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValueLocal("ShowInExtraSmall", value); }
		}
		/// <summary>
		/// The default-value keys form a chain: ShowInSmall names ShowInMedium, ShowInMedium names
		/// ShowInLarge, and ShowInLarge has a fixed default of true.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValueLocal("ShowInSmall", value); }
		}
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValueLocal("ShowInMedium", value); }
		}
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValueLocal("ShowInLarge", value); }
		}		
		/// <summary>
		/// Is false when the node is not inside a grid, because the lookup then returns null.
		/// Otherwise it mirrors the grid's own flag, and it decides whether SelectedKey is shown.
		/// </summary>
		internal bool NeedShowGridKey
		{
			get
			{
				BaseGridNode grid = GetBaseGridNodeIfInsideGrid();
				return grid != null && grid.NeedShowGridKey;
			}
		}
	}
	#endregion
	// </GENERATED> //

	#region IVariablesGenerator Members
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region INodeIsVisibleProperty Members
		#region Designer validation functions

		/// <summary>
		/// Some cases read this node's live properties (Visible, Readonly, Required) and others
		/// read the passed bag, so the two sources can disagree while an edit is still pending.
		/// Every property name asked for must have a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Tooltip":
					// Follows the bag's Visible value, so a hidden variable offers no tooltip.
					return propertyBag.GetPropertyValue<bool>("Visible");
				case "SelectedKey":
					return NeedShowGridKey;
				case "ReturnOnClick":
					return Readonly;
				case "NoSkip":
					// This is an exact type comparison, so a subclass of GridColumnsNode counts as
					// outside the grid. The `is` checks further down accept subclasses.
					return this.Parent.GetType() != typeof(GridColumnsNode);
				case "RightText":
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "LeftText":
					return Visible && this.Parent.GetType() != typeof(GridColumnsNode);
				case "AlternateText":
					// Reads the item from the bag and shows the alternate text only when the model
					// judges the item's type to be an image.
					SDTItem sdtItem = PropertyToSDTITem(propertyBag);
					return IsImageVariable(sdtItem.Type, KBModel.GetModel(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.KBaseAccessor.KnowledgeBase));
				case "LeftTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				case "RightTextTheme":
					return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				case "InviteMessage"://the invitemessage will be applyable iff the readonly property is false
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				case "RequiredSymbol":
					// For example, with Required true, Readonly false and the AbstractWebForm
					// generator, the result is false, so the symbol stays hidden. The same rule
					// decides RequiredSymbolTheme.
					return Required && !Readonly && (Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebForm;
				case "RequiredSymbolTheme":
					return Required && !Readonly && (Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractWebForm;
				case "Required":
					// A read-only field cannot be required, so the option is offered only for
					// visible, editable variables.
					return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
				case "Width":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				case "MaxNumbersOfLines":
					return false;
				case "ContextualHelpValue":
					return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
				case "DescriptionTheme":
					// Shows the theme only after a description has been entered, and never for
					// grid columns.
					return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && this.Parent.GetType() != typeof(GridColumnsNode);
				case "ConditionalCellClasses":
					return this.Parent is GridColumnsNode;

				#region Only applicable in GridColumns nodes
				case "SelectedByDefault":
					// Parent.Parent is the grid that owns the columns node. The option needs
					// runtime column selection turned on both on that grid and on this column. For
					// example, grid true and column false gives false.
					return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
				case "AllowRuntimeColumnSelection":
					return this.Parent is GridColumnsNode && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
				#endregion

				#region ResponsiveSettings
				//These properties are only applicable inside grids.
				case "ShowInExtraSmall":
				// These stacked cases fall through, so all four flags share the single rule below.
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					return this.Parent is GridColumnsNode && (Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.AbstractWebForm;
				#endregion
				default:
					// Any name without a case ends here with a localized error that carries the
					// property name and this node's caption, rather than returning a default.
					throw new WebPanelDesignerException(FixedCultureStringResources.GetString("K2BX_PELRETEC_NOT_VALID_FOR_ATTRIBUTE", propertyName, this.Caption));
			}
		}       
		#endregion
		#endregion
	}
	#endregion	
	
}
