/*
 * Declares the designer-editable properties of an SDT variable node and decides which of its
 * properties the designer shows. The appearance and responsive-design properties hold no fields.
 * They read and write through GetPropertyValue and SetPropertyValue under a string key equal to
 * the property's name. IsVisibleProperty answers one property name at a time. It combines the
 * node's own state (Visible, Readonly, Required), values in the supplied property bag, the
 * parent's type, and the root WebFormNode's generator. NeedShowGridKey feeds the SelectedKey case
 * by asking the enclosing grid node, if there is one.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Events;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.ControlContainer.Tokens;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Custom;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.PropertyInference.SinglePropertyInferences;
using Jalnora.SELDAZO.ObjectDesigner.ControlContainer.Container;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Validation;
using Jalnora.SELDAZO.ObjectDesigner.PropertyInference;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.PropertyInference.SinglePropertyInferences.Converters;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Core.UICommon.Token.Common;
using Jalnora.SELDAZO.ObjectDesigner.ControlContainer.Tokens.Internal;
using Jalnora.SELDAZO.ObjectDesigner.ControlContainer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Reference;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Architecture.Common.Services;
using Jalnora.Udm.Framework.Design;
using Jalnora.Architecture.Common.Entities;
using System.ComponentModel.Design;
using Jalnora.Architecture.Common.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Types.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.WebPanelBuilderGen.Interfaces.Nodes;
using PanelBuilderGen.Constants;
using Jalnora.Genexus.WebPanelBuilderGen.Interfaces;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Experience.DGTableBuilderGen.DotnetUnit.Interop;
using BuilderGen.Node;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner.PropertyInference.MultiplePropertyInferences;

using System.Diagnostics.CodeAnalysis; 
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes declare controls and variables by name with a naming template; the
	// {InternalName} placeholder in each template marks where the node's internal name appears in
	// the generated control or variable name.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.ShowInNonEmpty, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.ShowInNonEmpty, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.ShowInNonEmpty, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.ShowInNonEmpty, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.ShowInNonEmpty, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.ShowInNonEmpty, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ShowInNonEmpty, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ShowInNonEmpty, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ShowInNonEmpty, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.ShowInNonEmpty, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.ShowInNonEmpty, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ShowInNonEmpty, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.ShowInNonEmpty, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Stored under the key "RightTextTheme". The getter and setter strings must stay identical
		// to each other, and to the name IsVisibleProperty matches on, or the value and its
		// visibility rule come apart.
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Description("Right Text Class")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.PanelRightText)]
		[BaseDesignerNodeVisibleResolver("RightText")]
		public ClassType RightTextTheme
		{
			get
			{
				return GetPropertyValue<ClassType>("RightTextTheme");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("RightTextTheme", value);
			}
		}

		// IsVisibleProperty reads this value back from the property bag rather than from this
		// getter, to decide whether Width and Height are shown.
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[NodePropertyDefinition]
		public bool AutoResize
		{
			get
			{
				return GetPropertyValue<bool>("AutoResize");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("AutoResize", value);
			}
		}

		// Free-form measure string checked by MeasureValidResolver. It is shown only while
		// AutoResize is false in the property bag.
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[Category("Appearance")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		public string Width
		{
			get
			{
				return GetPropertyValue<string>("Width");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Width", value);
			}
		}

		// Same rules as Width: a measure string checked by MeasureValidResolver, shown only while
		// AutoResize is false.
		[BaseDesignerNodeDefaultValueResolver("BasedOn")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("AutoResize")]
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		public string Height
		{
			get
			{
				return GetPropertyValue<string>("Height");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		// Like the other ShowIn properties, IsVisibleProperty shows it only inside grid columns of
		// an Abstract-generator form.
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInExtraSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		// Its default resolver names ShowInMedium, whose resolver in turn names ShowInLarge.
		// ShowInLarge is the only one of the four with a fixed default of true.
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInSmall");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ShowInSmall", value);
			}
		}

		[Category("Responsive Design")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInMedium
		{
			get
			{
				return GetPropertyValue<bool>("ShowInMedium");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ShowInMedium", value);
			}
		}

		// Has a fixed DefaultValue of true instead of a default value resolver, so it is where the
		// Small and Medium defaults end.
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		public bool ShowInLarge
		{
			get
			{
				return GetPropertyValue<bool>("ShowInLarge");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ShowInLarge", value);
			}
		}

		// Maps a property name to whether the designer shows it. Some cases read live members of
		// this node, such as Visible, Readonly and Required. Others read the propertyBag passed
		// in, which can hold values not yet applied to the node.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// GetType() != typeof(...) compares exact types, so a parent of a subclass of
				// GridColumnsNode counts as outside a grid here. The `is` checks further down
				// would accept that same parent.
				case "LeftText":
					{
						return Visible && Parent.GetType() != typeof(GridColumnsNode);
					}
				case "RightText":
					{
						return Visible && Parent.GetType() != typeof(GridColumnsNode);
					}
				case "NoSkip":
					{
						return Parent.GetType() != typeof(GridColumnsNode);
					}
				// Return-on-click is offered only when the node is read-only.
				case "ReturnOnClick":
					{
						return Readonly;
					}
				// Example: Visible true and the bag's Readonly false gives true; Visible false
				// hides Required whatever the bag holds.
				case "Required":
					{
						if (Visible)
						{
							return !propertyBag.GetPropertyValue<bool>("Readonly");
						}
						return false;
					}
				// Requires Required true and Readonly false. It then casts the root to WebFormNode
				// with `as`, so a root of another type yields null and the member access throws.
				case "RequiredSymbol":
					{
						if (Required && !Readonly)
						{
							return (Environment.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
						}
						return false;
					}
				// Same rule as RequiredSymbol, so the symbol's theme appears exactly when the
				// symbol itself does.
				case "RequiredSymbolTheme":
					{
						if (Required && !Readonly)
						{
							return (Environment.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract;
						}
						return false;
					}
				// Invite messages apply only to editable variables, so this reads Readonly from
				// the bag.
				case "InviteMessage":
					{
						return !propertyBag.GetPropertyValue<bool>("Readonly");
					}
				case "Tooltip":
					{
						return propertyBag.GetPropertyValue<bool>("Visible");
					}
				// Reads the bag key spelled "ReadOnly", which differs in casing from the
				// "Readonly" key read by the Required and InviteMessage cases.
				case "ContextualHelpValue":
					{
						return propertyBag.GetPropertyValue<bool>("Visible") && !propertyBag.GetPropertyValue<bool>("ReadOnly");
					}
				// Width and Height are hidden whenever AutoResize is true in the bag.
				case "Width":
					{
						return !propertyBag.GetPropertyValue<bool>("AutoResize");
					}
				case "Height":
					{
						return !propertyBag.GetPropertyValue<bool>("AutoResize");
					}
				// Converts the bag into an SDTItem. A null result hides the property. Otherwise it
				// is shown only when IsImageVariable accepts the item's BasedOn in the current
				// model.
				case "AlternateText":
					{
						SDTItem values = PropertyToSDTITem(propertyBag);
						if (values != null)
						{
							return IsImageVariable(values.BasedOn, Environment.Model);
						}
						return false;
					}
				// Shown when a non-empty Description is set and the parent is not exactly
				// GridColumnsNode.
				case "DescriptionTheme":
					{
						return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")) && Parent.GetType() != typeof(GridColumnsNode);
					}
				// The theme is offered only when the matching text is non-empty and the node is
				// visible; an empty or null LeftText hides it.
				case "LeftTextTheme":
					{
						return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
					}
				case "RightTextTheme":
					{
						return Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
					}
				// Never shown for this node type, whatever the bag holds.
				case "MaxNumbersOfLines":
					{
						return false;
					}
				// Uses `is`, so it also matches subclasses of GridColumnsNode.
				case "ConditionalCellClasses":
					{
						return Parent is GridColumnsNode;
					}
				case "SelectedKey":
					{
						return NeedShowGridKey;
					}
				// Example: inside grid columns whose grandparent GridNode allows runtime column
				// selection, the result is this node's own AllowRuntimeColumnSelection. A
				// grandparent that is not a GridNode gives null from `as`, and the member access
				// throws.
				case "SelectedByDefault":
					{
						if (Parent is GridColumnsNode && (Parent.Parent as GridNode).AllowRuntimeColumnSelection)
						{
							return AllowRuntimeColumnSelection;
						}
						return false;
					}
				// Mirrors the grid's setting, so a column can offer runtime selection only when
				// its grid does.
				case "AllowRuntimeColumnSelection":
					{
						if (Parent is GridColumnsNode)
						{
							return (Parent.Parent as GridNode).AllowRuntimeColumnSelection;
						}
						return false;
					}
				// The four ShowIn cases share one rule. Outside grid columns they are always
				// hidden. Inside grid columns they are shown only when the root form uses the
				// Abstract generator.
				case "ShowInSmall":
					{
						if (Parent is GridColumnsNode)
						{
							return (Environment.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
						}
						return false;
					}
				case "ShowInMedium":
					{
						if (Parent is GridColumnsNode)
						{
							return (Environment.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
						}
						return false;
					}
				case "ShowInLarge":
					{
						if (Parent is GridColumnsNode)
						{
							return (Environment.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
						}
						return false;
					}
				case "ShowInExtraSmall":
					{
						if (Parent is GridColumnsNode)
						{
							return (Environment.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract;
						}
						return false;
					}
			}
			// Any name without a case lands here and throws, with the property name and this
			// node's FullyQualifiedName. A new property that routes its visibility through this
			// method needs its own case.
			throw new WebPanelDesignerException(string.Format(MessageResource.PropertyNotFoundFormat, propertyName, FullyQualifiedName));
		}

		// True only when the node sits inside a grid and that grid reports NeedGridKey; outside
		// any grid it is false.
		internal bool NeedShowGridKey
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The base lookup returns null when no enclosing grid exists; that null case is
				// handled below.
				BaseGridNode baseGridNodeIfInsideGrid = base.GetBaseGridNodeIfInsideGrid();
				if (baseGridNodeIfInsideGrid != null)
				{
					return baseGridNodeIfInsideGrid.NeedGridKey;
				}
				return false;
			}
		}
	}
}
