/*
 * Defines the designer node for a structured data type (SDT) variable in a web panel, together
 * with the controls and variables it declares for generation. IsVisibleProperty decides, for each
 * property name, whether the designer shows that property. It does this from the parent node's
 * type, the web form's generator kind and values in the property bag. The properties below store
 * and read their values through GetPropertyValue/SetPropertyValue, keyed by the same strings that
 * IsVisibleProperty switches on. Resolver attributes on those properties name the properties their
 * visibility or defaults depend on.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each control or variable name is a pattern with an {InternalName} placeholder. For an
	// internal name of Customer, the Variable control reads SDTVar_Customer and the GridKeySDT
	// variable reads GridKey_Customer.
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Output, "GridKey_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "Table_Container_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties="SDT:Field")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Output, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Output, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Never, "SDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Output, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty (string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "SelectedByDefault":
				{
					// The property shows only for a column of a grid, when both the grid (the
					// grandparent) and this node allow runtime column selection.
					return (Parent) is GridColumnsNode && ((Parent.Parent) as GridNode).AllowRuntimeColumnSelection && AllowRuntimeColumnSelection;
				}
				case "DescriptionTheme":
				{
					// IsSubclassOf is true only for types derived from GridColumnsNode, not for
					// GridColumnsNode itself, unlike the "is" checks in other cases. An empty or
					// null Description also hides the theme.
					return !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && (Parent).GetType().IsSubclassOf(typeof (GridColumnsNode));
				}
				case "ShowInExtraSmall":
				{
					// The responsive size flags apply only to grid columns under the Structured
					// generator. The same test repeats for ShowInLarge, ShowInMedium and
					// ShowInSmall.
					return (Parent) is GridColumnsNode && ((Instance.WebForm) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Structured;
				}
				case "InviteMessage":
				{
					// A read-only variable takes no input, so its invite message is hidden.
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				}
				case "Width":
				{
					// While AutoResize is true, the fixed size is hidden. For example, AutoResize
					// = true returns false here and for Height.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				}
				case "Height":
				{
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				}
				case "Tooltip":
				{
					return (propertyBag.GetPropertyValue<bool>("Visible"));
				}
				case "LeftText":
				{
					return Visible && (Parent).GetType().IsSubclassOf(typeof (GridColumnsNode));
				}
				case "LeftTextTheme":
				{
					// The theme for the left text only matters once there is text: null or "" in
					// the bag's LeftText hides it, even when the node is visible.
					return Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
				}
				case "RightText":
				{
					return Visible && (Parent).GetType().IsSubclassOf(typeof (GridColumnsNode));
				}
				case "RightTextTheme":
				{
					return Visible && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
				}
				case "MaxNumbersOfLines":
				{
					// This property is always hidden, whatever the bag holds.
					return false;
				}
				case "ContextualHelpValue":
				{
					return (propertyBag.GetPropertyValue<bool>("Visible")) && !propertyBag.GetPropertyValue<bool>("ReadOnly");
				}
				case "Required":
				{
					return Visible && !propertyBag.GetPropertyValue<bool>("Readonly");
				}
				case "RequiredSymbol":
				{
					// This is the reverse of the ShowIn* cases: the required symbol shows only
					// when the generator is not Structured. It also needs the node to be required
					// and not read-only.
					return Required && !Readonly && ((Instance.WebForm) as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Structured;
				}
				case "RequiredSymbolTheme":
				{
					return Required && !Readonly && ((Instance.WebForm) as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Structured;
				}
				case "AlternateText":
				{
					// The SDT item is resolved from the bag. Alternate text is offered only when
					// that item's BasedOn reference is an image variable in the instance's model.
					SDTItem c = this.PropertyToSDTITem(propertyBag);
					bool isImageVariable = false;
					isImageVariable = this.IsImageVariable((BasedOnReference) (c.BasedOn), (KBModel) (Instance.Model));
					return isImageVariable;
				}
				case "ShowInLarge":
				{
					return (Parent) is GridColumnsNode && ((Instance.WebForm) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Structured;
				}
				case "ShowInMedium":
				{
					return (Parent) is GridColumnsNode && ((Instance.WebForm) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Structured;
				}
				case "ShowInSmall":
				{
					return (Parent) is GridColumnsNode && ((Instance.WebForm) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Structured;
				}
				case "NoSkip":
				{
					return (Parent).GetType().IsSubclassOf(typeof (GridColumnsNode));
				}
				case "ReturnOnClick":
				{
					// The return-on-click option is shown only for read-only variables.
					return Readonly;
				}
				case "SelectedKey":
				{
					// The key selector shows only when the node is inside a grid that has a
					// productivity selection column.
					return this.NeedShowGridKey;
				}
				case "ConditionalCellClasses":
				{
					return (Parent) is GridColumnsNode;
				}
				case "AllowRuntimeColumnSelection":
				{
					return (Parent) is GridColumnsNode && ((Parent.Parent) as GridNode).AllowRuntimeColumnSelection;
				}
				default :
				{
					// The message is formatted with the unknown property name and this node's Name
					// as arguments.
					throw new WebPanelDesignerException(String.Format(@"camp{DS^Ryjlf_f[X_AMi2O9lLmeh9osoIsB", propertyName, this.Name));
				}
			}
		}
		// The node is inside a grid exactly when GetBaseGridNodeIfInsideGrid returns a node. The
		// cast to object makes the null test a plain reference comparison, which skips any
		// overloaded != operator.
		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode gridNode = this.GetBaseGridNodeIfInsideGrid();
				return (object) (gridNode) != null && gridNode.HasProductivitySelectionColumn;
			}
		}
		// The storage key "LeftTextTheme" is the same string as the case label in
		// IsVisibleProperty. Both must change together if the property is renamed.
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.KbTextBlock)]
		[Description("Left Text Class")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("LeftText")]
		[NodePropertyDefinition]
		public ClassType LeftTextTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ClassType>("LeftTextTheme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("LeftTextTheme", value); }
		}
		// The visibility resolver names RightText, the property that IsVisibleProperty checks
		// before showing this theme.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.KbTextBlock)]
		[BaseDesignerNodeVisibleResolver("RightText")]
		[NodePropertyDefinition]
		[Description("Right Text Class")]
		public ClassType RightTextTheme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ClassType>("RightTextTheme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("RightTextTheme", value); }
		}
		// Width and Height name this property in their visibility resolvers, and IsVisibleProperty
		// hides both while it is true.
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public bool AutoResize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("AutoResize"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("AutoResize", (object)value); }
		}
		// MeasureValidResolver is named as the validator of the Width string. The default resolver
		// names BasedOn, as AutoResize and Height do.
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Width
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Width"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Width", value); }
		}
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		public string Height
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<string>("Height"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Height", value); }
		}
		// Unlike the other sizes, extra-small takes its default resolver from OnParentChange
		// rather than from the next size up.
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInExtraSmall", (object)value); }
		}
		// The default resolver names ShowInMedium, and ShowInMedium's names ShowInLarge. This
		// forms a chain Small→Medium→Large that ends at ShowInLarge's fixed default.
		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ShowInSmall
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInSmall", (object)value); }
		}
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ShowInMedium
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInMedium", (object)value); }
		}
		// DefaultValue(true) gives the chain of size defaults its fixed end.
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ShowInLarge", (object)value); }
		}
	}
}
