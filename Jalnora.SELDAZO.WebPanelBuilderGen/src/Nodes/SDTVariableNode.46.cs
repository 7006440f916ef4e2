/*
 * Defines designer properties for an SDT variable node (left and right text classes, size settings
 * and responsive-design flags) and decides which of the node's properties the designer shows.
 * Every property keeps its value in the node's property store, read and written by the property's
 * own name through GetPropertyValue and SetPropertyValue. IsVisibleProperty answers per property
 * name. Its answer depends on the parent node's type, the root web form's generator, the node's
 * own Visible, Required and Readonly values, and other values read from the supplied property bag.
 * NeedShowGridKey reports whether an enclosing grid has GridKey set, and IsVisibleProperty uses it
 * for SelectedKey.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Entities;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Properties;
	using Artech.Common.Helpers.Structure;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CustomTypes;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Resolvers;
	using Artech.Udm.Framework;
	using Jalnora.SELDAZO.ObjectDesigner.Entities;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.IParts;
	using Jalnora.SELDAZO.ObjectDesigner.Options.Genexus;
	using Jalnora.SELDAZO.ObjectDesigner.Options.K2B;
	using Jalnora.SELDAZO.ObjectDesigner.Providers.AutoModel;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Utilities;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Options;
	using LanviRa.Resources;
	using System.ComponentModel;
	using Jalnora.SELDAZO.Common;

	/// <summary>
	/// IWebFormGenerator for an SDTVariableNode.
	/// </summary>

	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Required, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Required, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Image, ControlVisibilityType_Enum.Required, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Image, ControlVisibilityType_Enum.Required, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Image, ControlVisibilityType_Enum.Required, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Image, ControlVisibilityType_Enum.Required, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Required, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Required, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Required, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Image, ControlVisibilityType_Enum.Required, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Image, ControlVisibilityType_Enum.Required, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Required, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Image, ControlVisibilityType_Enum.Required, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{

		#region Text

		#region Left Text

		// IsVisibleProperty shows this class only while the node is visible and the LeftText value
		// in the property bag is not empty.
		[Category("Appearance")]
		[Description("Left Text Class")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[NodePropertyDefinition]
		public ClassType LeftTextTheme
		{
			get { return GetPropertyValue<ClassType>("LeftTextTheme"); }
			set { SetPropertyValue("LeftTextTheme", value); }
		}

		#endregion

		#region Right Text

		// IsVisibleProperty shows this class only while the node is visible and the RightText
		// value in the property bag is not empty.
		[BaseDesignerNodeVisibleResolver("RightText")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[Description("Right Text Class")]
		[BaseClassType(BaseClassTypesEnum.TextBlock)]
		[NodePropertyDefinition]
		public ClassType RightTextTheme
		{
			get { return GetPropertyValue<ClassType>("RightTextTheme"); }
			set { SetPropertyValue("RightTextTheme", value); }
		}
		#endregion

		#endregion
		#region Size Properties

		#region AutoResize
		// While this is true, IsVisibleProperty hides Width and Height, so the two size values
		// stay stored but are not offered for editing.
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public bool AutoResize
		{
			get { return GetPropertyValue<bool>("AutoResize"); }
			set { SetPropertyValue("AutoResize", value); }
		}
		#endregion AutoResize
		#region Width
		// The value is a free-form string checked by MeasureValidResolver rather than a number,
		// and it is hidden while AutoResize is true.
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		#endregion
		#region Height

		// This follows the same rules as Width: it is a measure string and is hidden while
		// AutoResize is true.
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		#endregion
		#endregion

		#region Responsive Design
		#region ShowInExtraSmallProperty
		// IsVisibleProperty shows the four ShowIn flags only for a column directly under a
		// GridColumnsNode on a Responsive web form.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}
		#endregion
		#region ShowInSmallProperty
		// Its default resolver is given "ShowInMedium".
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}
		#endregion
		#region ShowInMediumProperty
		// Its default resolver is given "ShowInLarge". ShowInLarge itself has a fixed default of
		// true, which is where the chain of defaults from the smaller sizes ends.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}
		#endregion
		#region ShowInLargeProperty
		// This flag takes a plain DefaultValue of true instead of a resolver.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}
		#endregion
		#endregion

		#region IsVisibleProperty
		// Returns whether the designer should show the named property. Some cases read live node
		// state (Visible, Required, Readonly, the parent node). Others read values from
		// propertyBag, so the result can change as the user edits related properties.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				#region Text Properties
				// This uses an exact type comparison, so a parent whose type derives from
				// GridColumnsNode returns false here, unlike the cases that use "is".
				case "RightText":
				case "LeftText":
					if (!this.Visible)
						return false;
					return this.GetParent().GetType() == typeof(GridColumnsNode);

				case "RightTextTheme":
					if (!this.Visible)
						return false;
					return !string.IsNullOrEmpty((string)propertyBag.GetPropertyValue("RightText"));

				// This case does not check the node's Visible flag. It depends only on a non-empty
				// Description and an exact GridColumnsNode parent.
				case "DescriptionTheme":
					if (string.IsNullOrEmpty((string)propertyBag.GetPropertyValue("Description")))
						return false;
					else
						return this.GetParent().GetType() == typeof(GridColumnsNode);
				case "LeftTextTheme":
					if (!this.Visible)
						return false;
					return !string.IsNullOrEmpty((string)propertyBag.GetPropertyValue("LeftText"));
				#endregion
				// These flags appear only when the parent is a GridColumnsNode and the root node's
				// web form generator is Responsive. Any other parent hides them.
				case "ShowInLarge":
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
					if (this.GetParent() is GridColumnsNode)
						return (this.Part.RootNode as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.Responsive;
					else
						return false;
				// Resolves the SDT item that the bag refers to. If no item is found the property
				// is hidden, and otherwise it is shown only when the item's BasedOn reference is
				// an image variable in the current KB model.
				case "AlternateText":
					var x = PropertyToSDTITem(propertyBag);
					if (x == null)
						return false;
					else
						return IsImageVariable((BasedOnReference)x.BasedOn, (KBModel)Part.Model);

				#region Size Properties

				// Both size properties follow the AutoResize value in the bag: AutoResize = true
				// hides them and false shows them.
				case "Width":
				case "Height":
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				#endregion

				// The invite message is shown only for an editable variable, that is, when the
				// bag's "Readonly" value is false.
				case "InviteMessage":
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				// Both conditions must hold: Visible is true and the "ReadOnly" value in the bag
				// is false.
				case "ContextualHelpValue":
					if (!propertyBag.GetPropertyValue<bool>("Visible"))
						return false;
					return !propertyBag.GetPropertyValue<bool>("ReadOnly");

				case "Tooltip":
					return propertyBag.GetPropertyValue<bool>("Visible");

				// This mixes two sources: the node's own Visible flag and the "Readonly" value
				// from the bag.
				case "Required":
					if (!this.Visible)
						return false;
					return !propertyBag.GetPropertyValue<bool>("Readonly");

				// All three conditions must hold: Required is true, Readonly is false, and the web
				// form generator is not Responsive. On a Responsive form the symbol and its class
				// are never offered.
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					if (!this.Required)
						return false;
					if (this.Readonly)
						return false;
					return (this.Part.RootNode as WebFormNode).GetWebFormGenerator() != WebFormGenerators_Enum.Responsive;

				// The property is shown only for a read-only variable.
				case "ReturnOnClick":
					return this.Readonly;

				// This property is always hidden.
				case "MaxNumbersOfLines":
					return false;

				// The key selection is offered only when the node sits inside a grid whose GridKey
				// is set.
				case "SelectedKey":
					return NeedShowGridKey;

				case "ConditionalCellClasses":
					return this.GetParent() is GridColumnsNode;

				case "NoSkip":
					return this.GetParent().GetType() == typeof(GridColumnsNode);

				// The node's flag is shown only when the GridColumnsNode's own parent grid allows
				// runtime column selection.
				case "AllowRuntimeColumnSelection":
					if (!(this.GetParent() is GridColumnsNode))
						return false;
					else
						return (((GridColumnsNode)this.GetParent()).Parent as GridNode).AllowRuntimeColumnSelection;

				// Two conditions must hold: the grid allows runtime column selection and this
				// column's own AllowRuntimeColumnSelection is true. For example, if the grid
				// allows it but the column does not, the result is false.
				case "SelectedByDefault":
					if (!(this.GetParent() is GridColumnsNode))
						return false;
					if (!(((GridColumnsNode)this.GetParent()).Parent as GridNode).AllowRuntimeColumnSelection)
						return false;
					return AllowRuntimeColumnSelection;
				// Any property name without a case throws WebPanelDesignerException. A new
				// property that uses this visibility check therefore needs its own case here.
				default:
					throw new WebPanelDesignerException(string.Format(Properties.Resources.PropertyVisibilityNotDefined, propertyName, this.Name));
			}
		}
		#endregion IsVisibleProperty

		#region internals

		// True only when GetBaseGridNodeIfInsideGrid finds a grid and that grid's GridKey value,
		// cast to bool, is true. A node outside any grid gives false.
		internal bool NeedShowGridKey
		{
			get
			{
				var baseGridNode = GetBaseGridNodeIfInsideGrid();
				return (baseGridNode != null && (bool)baseGridNode.GridKey);
			}
		}

		#endregion
	}
}
