/*
 * Decides, property by property, whether an SDT variable node shows each of its settings in the
 * designer's property grid. The answer depends on the node's parent (a grid columns node or not),
 * the node's own Required, Readonly, Visible and DatePicker flags, values read from the supplied
 * property bag, and the form generator of the enclosing web form. The class attributes declare the
 * controls and hidden variables each node owns, with every name templated on {InternalName}.
 * NeedShowGridKey ties the node to the selection setting of its enclosing grid.
 */
using System;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Core.ComponentModel;
using Jalnora.Common.Helpers;
using Jalnora.Common.Util;
using Jalnora.Common.Framework.IO;
using Jalnora.Common.Properties;
using Properties = Jalnora.Common.Properties;
using Jalnora.Common.Errors;

using Jalnora.Common.Framework.Commands;
using Jalnora.Core.ComponentModel.Commands;
using Jalnora.Architecture.UI.Framework.Properties;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CommonGeneration;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.UI.DialogEditors;
using Jalnora.SELDAZO.Common.CodeProviders;
using Jalnora.SELDAZO.WebPanelBuilderGen;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons)
		, InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true )]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true )]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true )]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true )]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true )]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true )]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true )]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true )]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Invisible, "S_{InternalName}", true )]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Invisible, "IsVisibleSDTVar_{InternalName}", true )]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true )]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Invisible, "SelectionSummary_{InternalName}", true )]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true )]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Invisible, "GridKey_{InternalName}", true )]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
	{
		// Some cases read the node's current properties and others read the propertyBag, so the
		// answer mixes both sources; a property name with no case here ends in an exception rather
		// than false.
		[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// The is check also accepts subclasses of GridColumnsNode, while NoSkip below
				// compares exact types, so a subclass parent shows ConditionalCellClasses but
				// hides NoSkip.
				case "ConditionalCellClasses":
				{
					return this.Parent is GridColumnsNode;
				}
				case "NoSkip":
				{
					return this.Parent.GetType() == typeof(GridColumnsNode);
				}
				case "RequiredSymbol":
				case "RequiredSymbolTheme":
				{
					// Both required-symbol properties need a required, editable field.
					if (!Required)
					{
						return false;
					}

					if (Readonly)
					{
						return false;
					}

					// Structure.ParentObject is taken to be a WebFormNode; the symbol appears for
					// every generator except WebPanel, the reverse of the ShowIn cases below.
					return (this.Structure.ParentObject as WebFormNode).FormGenerator != WebFormGenerators_Enum.WebPanel;
				}
				case "MaxNumbersOfLines":
				{
					// Always hidden, whatever the parent or property values.
					return false;
				}
				case "AllowRuntimeColumnSelection":
				{
					if (!(this.Parent is GridColumnsNode))
					{
						return false;
					}

					// The grid is the parent of the columns node, so the grid decides whether
					// runtime column selection is offered at all.
					return AllowsRuntimeColumnSelection(this.Parent.Parent as GridNode);
				}
				case "SelectedByDefault":
				{
					if (!(this.Parent is GridColumnsNode))
					{
						return false;
					}

					if (!AllowsRuntimeColumnSelection(this.Parent.Parent as GridNode))
					{
						return false;
					}

					// Three gates in a row: grid column, grid allows runtime selection, and this
					// column has AllowRuntimeColumnSelection enabled.
					return AllowRuntimeColumnSelection;
				}
				case "SelectedKey":
				{
					// True only inside a grid that allows selection.
					return NeedShowGridKey;
				}
				case "DatePicker":
				{
					var sdtItem = PropertyToSDTITem(propertyBag);
					if (Readonly)
					{
						return false;
					}

					// The item's type is cast to BasedOnReference; the picker is offered only for
					// editable date-typed items.
					return IsDateVariable((BasedOnReference)sdtItem.Type, Model);
				}
				case "DisplayFlat":
				{
					if (!DatePicker)
					{
						return false;
					}

					// Depends on both DatePicker being set and DatePicker itself being visible, so
					// a read-only or non-date item also hides DisplayFlat.
					return IsVisibleProperty("DatePicker", propertyBag);
				}
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
				{
					if (!(Parent is GridColumnsNode))
					{
						return false;
					}

					// These size-specific flags appear only for grid columns under the WebPanel
					// generator.
					return (this.Structure.ParentObject as WebFormNode).FormGenerator == WebFormGenerators_Enum.WebPanel;
				}
				case "Width":
				case "Height":
				{
					// Explicit size is hidden once AutoResize is true in the bag.
					return !propertyBag.GetPropertyValue<bool>("AutoResize");
				}
				case "Tooltip":
				{
					return propertyBag.GetPropertyValue<bool>("Visible");
				}
				case "LeftText":
				case "RightText":
				{
					if (!Visible)
					{
						return false;
					}

					return this.Parent.GetType() == typeof(GridColumnsNode);
				}
				case "LeftTextTheme":
				{
					// A theme for the side text is offered only after some LeftText has been
					// entered.
					return ((Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText"))));
				}
				case "RightTextTheme":
				{
					return ((Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText"))));
				}
				case "DescriptionTheme":
				{
					if (string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("Description")))
					{
						return false;
					}

					return this.Parent.GetType() == typeof(GridColumnsNode);
				}
				case "ReturnOnClick":
				{
					// Offered only on read-only fields.
					return ((Readonly));
				}
				case "Required":
				{
					if (!Visible)
					{
						return false;
					}

					// Visible comes from the node, while Readonly comes from the bag.
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				}
				case "ContextualHelpValue":
				{
					if (!propertyBag.GetPropertyValue<bool>("Visible"))
					{
						return false;
					}

					return !propertyBag.GetPropertyValue<bool>("ReadOnly");
				}
				case "AlternateText":
				{
					var value = PropertyToSDTITem(propertyBag);
					// A missing SDT item hides the property instead of failing on the cast below.
					if (value == null)
					{
						return false;
					}

					// Only image-typed items get alternate text.
					return IsImageVariable((BasedOnReference)value.Type, this.Structure.Model);
				}
				case "InviteMessage":
				{
					return !propertyBag.GetPropertyValue<bool>("Readonly");
				}
			}

			throw new WebPanelDesignerException( String.Format( CommonGenerationMessages.PropertyNotSupported, propertyName, this.GetType().Name) );
		}
		internal bool NeedShowGridKey
		{
			[System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
			get
			{
				// Null when the node is not inside a grid, which makes the key unnecessary.
				BaseGridNode parentGridNode = GetBaseGridNodeIfInsideGrid();
				return parentGridNode != null && parentGridNode.AllowsSelection;
			}
		}
	}
}
