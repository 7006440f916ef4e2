/*
 * Describes a web panel designer node for an SDT variable, which can sit inside a grid's columns
 * or elsewhere on the form. The class attributes register the node kind and the controls and
 * variables tied to it. Each property reads and writes the node's property store under a string
 * key equal to its own name. IsVisibleProperty uses those same keys, together with the node's
 * parent, its grid and the root form's generator kind, to decide which properties the designer
 * shows. NeedShowGridKey supplies the answer for the SelectedKey case.
 */
using System;
using System.ComponentModel;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.Genexus.Common.Objects.Stubs;
using Jalnora.SELDAZO.ObjectDesigner.Application;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Core.Helpers;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Application.Helpers;
using Jalnora.Genexus.Common.CustomTypes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node kind and its linked controls and variables; every name pattern contains
	// the {InternalName} placeholder, so the names differ from one node instance to the next.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties="SDT:Field")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ContextHelp, "{InternalName}_var_ContextHelpImage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ContextHelp, "Table_Container_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ContextHelp, "TextBlock_var_Required_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnsFilterSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ContextHelp, "{InternalName}_ColumnsFilterSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RunTimeSelectorTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ContextHelp, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ContextHelp, "{InternalName}_var_RightText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("IsVisibleSDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ContextHelp, "IsVisibleSDTVar_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ContextHelp, "S_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridKeySDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ContextHelp, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ContextHelp, "TextBlock_var_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ContextHelp, "{InternalName}_var_LeftText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ContextHelp, "SelectionSummary_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("Variable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TextBlock, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.ContextHelp, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.INoSkip, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IGridSDTVariableNode, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IGridItem, Jalnora.SELDAZO.ObjectDesigner.Interop.IGetAvailableConditionalColumnClasses
	{
		// Read and written through the property store under the key "RightTextTheme"; its
		// visibility resolver names "RightText", and IsVisibleProperty shows it only while the
		// bag's RightText value is non-empty.
		[System.ComponentModel.Description("Right Text Class")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		[System.ComponentModel.Category("Appearance")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypeAttribute(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.SDT)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("RightText")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType RightTextTheme
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("RightTextTheme");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
			 this.SetPropertyValue("RightTextTheme", (object)value);
			}		}
		// Width and Height name "AutoResize" as their visibility resolver key, so changing this
		// flag affects whether those two measures are shown.
		[System.ComponentModel.Category("Appearance")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		public bool AutoResize
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			return this.GetPropertyValue<bool>("AutoResize");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
			 this.SetPropertyValue("AutoResize", (object)value);
			}		}
		// Checked by MeasureValidResolver, and hidden while AutoResize is true (see the
		// Width/Height case in IsVisibleProperty).
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType=typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[System.ComponentModel.Category("Appearance")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("AutoResize")]
		public string Width
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			return this.GetPropertyValue<string>("Width");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
			 this.SetPropertyValue("Width", (object)value);
			}		}
		// Height follows the same rules as Width: it is validated by MeasureValidResolver, stored
		// under its own name, and hidden while AutoResize is set.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("BasedOn")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute(ValidResolverType=typeof(Jalnora.Genexus.Common.Resolvers.MeasureValidResolver))]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("AutoResize")]
		[System.ComponentModel.Category("Appearance")]
		public string Height
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			return this.GetPropertyValue<string>("Height");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
			 this.SetPropertyValue("Height", (object)value);
			}		}
		// The four ShowIn* flags share the "OnParentChange" visibility resolver, so their
		// visibility is decided in one combined case of IsVisibleProperty.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[System.ComponentModel.Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			return this.GetPropertyValue<bool>("ShowInExtraSmall");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
			 this.SetPropertyValue("ShowInExtraSmall", (object)value);
			}		}
		// The default-value resolver key is "ShowInMedium", and ShowInMedium in turn names
		// "ShowInLarge", so the defaults form a chain from Large to Medium to Small.
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("ShowInMedium")]
		[System.ComponentModel.Category("Responsive Design")]
		public bool ShowInSmall
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			return this.GetPropertyValue<bool>("ShowInSmall");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
			 this.SetPropertyValue("ShowInSmall", (object)value);
			}		}
		// Its default-value resolver names ShowInLarge, which is the only flag in the chain with a
		// fixed DefaultValue.
		[System.ComponentModel.Category("Responsive Design")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolverAttribute("ShowInLarge")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public bool ShowInMedium
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			return this.GetPropertyValue<bool>("ShowInMedium");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
			 this.SetPropertyValue("ShowInMedium", (object)value);
			}		}
		// Carries the fixed DefaultValue of true that begins the ShowIn* default chain.
		[System.ComponentModel.Category("Responsive Design")]
		[System.ComponentModel.DefaultValue(true)]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinitionAttribute()]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public bool ShowInLarge
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
			return this.GetPropertyValue<bool>("ShowInLarge");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
			 this.SetPropertyValue("ShowInLarge", (object)value);
			}		}
		// Answers, for one property name, whether the designer should display it. Some cases read
		// the passed property bag, while others read this node's own properties or its tree
		// position, so the two sources can differ while an edit is in progress.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Each property that names this node as a visibility resolver needs a case here; any
			// other name reaches the default branch and throws.
			switch (propertyName)
			{
				// Uses `is`, so a GridColumnsNode subclass as parent also counts, unlike the exact
				// GetType() checks further down.
				case "ConditionalCellClasses":
				{
					return (this.Parent is GridColumnsNode);
				}
				case "AlternateText":
				{
					Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = null;
					// Looks up the SDT item described by the bag; with no item (null) the
					// alternate text stays hidden.
					sdtItem = PropertyToSDTITem(propertyBag);
					if ((sdtItem != null))
					{
						// Only image-based variables show AlternateText, judged from the item's
						// BasedOn reference against the instance's KB model.
						return IsImageVariable((Jalnora.Genexus.Common.CustomTypes.BasedOnReference)sdtItem.BasedOn, (Jalnora.Architecture.Common.Objects.KBModel)this.Instance.Model);
					}
					return false;
				}
				// Shown only when the enclosing grid allows selection, as NeedShowGridKey works
				// out.
				case "SelectedKey":
				{
					return NeedShowGridKey;
				}
				// The grandparent is cast with `as GridNode` and used at once, so this branch
				// expects a GridColumnsNode parent to sit under a GridNode. Both the grid's
				// runtime column selection and this column's own flag must be true.
				case "SelectedByDefault":
				{
					if ((this.Parent is GridColumnsNode) && (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection)
					{
						return AllowRuntimeColumnSelection;
					}
					return false;
				}
				// Checks the node's current Visible value, then hides Required when the bag marks
				// the variable as Readonly.
				case "Required":
				{
					if (this.Visible)
					{
						return !propertyBag.GetPropertyValue<bool>("Readonly");
					}
					return false;
				}
				// Unlike Required, this case reads both Visible and the read-only flag from the
				// bag, and the read-only key here is spelled "ReadOnly".
				case "ContextualHelpValue":
				{
					if (propertyBag.GetPropertyValue<bool>("Visible"))
					{
						return !propertyBag.GetPropertyValue<bool>("ReadOnly");
					}
					return false;
				}
				// Uses an exact type match, so a parent that only derives from GridColumnsNode
				// hides RightText. LeftText and DescriptionTheme use the same exact test.
				case "RightText":
				{
					if (this.Visible)
					{
						return (this.Parent.GetType() == typeof(GridColumnsNode));
					}
					return false;
				}
				// For example, with Visible true and RightText "kg" the theme is shown; with
				// RightText null or "" it is hidden.
				case "RightTextTheme":
				{
					if (this.Visible)
					{
						return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"));
					}
					return false;
				}
				case "LeftText":
				{
					if (this.Visible)
					{
						return (this.Parent.GetType() == typeof(GridColumnsNode));
					}
					return false;
				}
				case "LeftTextTheme":
				{
					if (this.Visible)
					{
						return !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"));
					}
					return false;
				}
				// Both symbol properties need Required true and Readonly false on the node itself.
				// They then appear only when the root form's generator is not Control, the reverse
				// of the ShowIn* case.
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
				{
					if (Required && !Readonly)
					{
						return (this.Instance.Root as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Control;
					}
					return false;
				}
				// A description theme is offered only when a description exists and the variable
				// is a direct grid column.
				case "DescriptionTheme":
				{
					if (!string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
					{
						return (this.Parent.GetType() == typeof(GridColumnsNode));
					}
					return false;
				}
				// NoSkip is limited to variables whose parent is exactly GridColumnsNode.
				case "NoSkip":
				{
					return (this.Parent.GetType() == typeof(GridColumnsNode));
				}
				case "InviteMessage":
				{
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				}
				// Always hidden, whatever the node's state.
				case "MaxNumbersOfLines":
				{
					return false;
				}
				case "Tooltip":
				{
					return propertyBag.GetPropertyValue<bool>("Visible");
				}
				// Shown only for read-only variables, read from the node and not from the bag.
				case "ReturnOnClick":
				{
					return Readonly;
				}
				// Mirrors the "AutoResize" visibility resolver on both measures: AutoResize true
				// hides them, false shows them.
				case "Width":
				case "Height":
				{
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				}
				// Responsive flags apply only to grid columns, and only when the root
				// WebFormNode's generator is Control.
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				{
					if (this.Parent is GridColumnsNode)
					{
						return (this.Instance.Root as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Control;
					}
					return false;
				}
				// Lets a column offer its own runtime-selection flag only when the parent GridNode
				// enables runtime column selection; this flag in turn gates SelectedByDefault.
				case "AllowRuntimeColumnSelection":
				{
					if (this.Parent is GridColumnsNode)
					{
						return (this.Parent.Parent as GridNode).AllowRuntimeColumnSelection;
					}
					return false;
				}
				// The thrown message is built from Resources.UnknownProperty with the property
				// name and this node's Name.
				default:
				{
					throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Resources.UnknownProperty, propertyName, this.Name));
				}
			}
		}
		// Finds the grid that contains this variable, if there is one, and reports that grid's
		// AllowSelection; outside any grid it yields false.
		internal bool NeedShowGridKey
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				BaseGridNode baseGridNode = GetBaseGridNodeIfInsideGrid();
				// The cast to object makes this a plain reference null test that bypasses any
				// overloaded == on the node type.
				if (((object)baseGridNode) != null)
				{
					return baseGridNode.AllowSelection;
				}
				return false;
			}
		}
	}
}
