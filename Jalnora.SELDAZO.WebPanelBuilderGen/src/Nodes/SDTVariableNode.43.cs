/*
 * Decides which properties of an SDT variable node are shown in the designer, one property name at
 * a time. IsVisibleProperty switches on the name and answers from several sources: the node's own
 * flags (Visible, Readonly, Required, DatePicker), values in the property bag, the SDT attribute's
 * type, the kind of parent node and the target platform. Grid-related properties depend on the
 * parent being a GridColumnsNode. The grid key property goes through NeedShowGridKey, which looks
 * up the enclosing grid. Any name the switch does not handle raises an exception.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Info;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Framework;
using Jalnora.Core.Services;
using Jalnora.Core.Services.Editing;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Enum;
using Jalnora.Common.Reflection;
using Jalnora.Common.Properties.Categories;
using Jalnora.Genexus.Common.CustomTypes.Collections;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the node kind and the controls and variables it owns. Each name
	// pattern carries the {InternalName} placeholder, so the declared names follow the node's
	// internal name.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]

	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]	
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{
		// Returns whether the named property should be shown. The bag supplies current property
		// values, while some cases read the node's own properties instead. Names are matched
		// case-sensitively, and an unlisted name throws rather than defaulting to hidden.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "InviteMessage":
					{
						return !propertyBag.GetPropertyValue<bool>(CommonProperties.Readonly.Name);
					}

				case "Tooltip":
					{
						return propertyBag.GetPropertyValue<bool>(CommonProperties.Visible.Name);
					}

				case "RequiredSymbol":
				case "RequiredSymbolTheme":
					{
						// Both symbol properties follow the node's Required flag, so they appear
						// only once Required is on.
						if (Required)
						{
							return true;
						}
						return false;
					}

				case "Required":
					{
						// Required is hidden while Readonly is set and comes back as soon as
						// Readonly is cleared.
						if (Readonly)
						{
							return false;
						}
						return true;
					}

				// Readonly is always shown, so the user can turn it on and off again.
				case "Readonly":
					{
						return true;
					}

				case "AlternateText":
					{
						// The SDT item is read from the bag. When it is null the type check is
						// skipped and the property stays visible. For an image-typed attribute the
						// property is hidden.
						SDTItem SDTItemNodeWrapper = PropertyToSDTITem(propertyBag);
						if (SDTItemNodeWrapper != null && IsImageVariable((SDTItemNodeWrapper.Definition as SDTAttribute).Type, (this.Model as KBModel)))
						{
							return false;
						}
						return true;
					}

				case "RightText":
					{
						if (Visible)
						{
							// Highcharts web panels never show right text, even for a visible
							// field. Otherwise the answer follows the Readonly value named by
							// SDTItemProperties, not CommonProperties.
							if (
								this.GetRootParentNode() is WebFormNode 				
								&& (this.GetRootParentNode() as WebFormNode).Generator == (int)WebFormGenerators_Enum.HighchartsWebPanel
							)
								return false;
							return !propertyBag.GetPropertyValue<bool>(Jalnora.SELDAZO.ObjectDesigner.Properties.SDTItemProperties.Readonly.Name);
						}
						return false;
					}

				case "ContextualHelpValue":
					{
						if (propertyBag.GetPropertyValue<bool>(CommonProperties.Visible.Name))
						{
							return !propertyBag.GetPropertyValue<bool>(CommonProperties.Readonly.Name);
						}
						return false;
					}

				case "LeftText":
				case "ReturnOnClick":
				case "DescriptionTheme":
					{
						if (Visible)
						{
							return !propertyBag.GetPropertyValue<bool>("Readonly");
						}
						return false;
					}

				case "LeftTextTheme":
					{
						// Both conditions come from the bag. For example, Visible true with an
						// empty LeftText gives false.
						if (propertyBag.GetPropertyValue<bool>("Visible") && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("LeftText")))
						{
							return true;
						}
						return false;
					}

				case "RightTextTheme":
					{
						// Unlike LeftTextTheme, visibility here comes from the node's Visible
						// property, while the text is read from the bag.
						if (Visible && !string.IsNullOrEmpty(propertyBag.GetPropertyValue<string>("RightText")))
						{
							return true;
						}
						return false;
					}

				case "MaxNumbersOfLines":
					{
						SDTItem SDTItemNodeWrapper = PropertyToSDTITem(propertyBag);
						// Shown only for date-typed attributes, and then only on the GeneXus20 or
						// GeneXus30 platform categories.
						if (IsDateVariable((SDTItemNodeWrapper.Definition as SDTAttribute).Type, (this.Model as KBModel)))
						{
							return this.Model.Environment.TargetPlatform.Category.IsOneOf(PlatformCategory.GeneXus20, PlatformCategory.GeneXus30);
						}
						return false;
					}

				case "Width":
				case "Height":
					{
						// Both dimensions are editable only while AutoResize is off in the bag.
						return !propertyBag.GetPropertyValue<bool>("AutoResize");
					}

				case "DatePicker":
					{
						SDTItem SDTItemNodeWrapper = PropertyToSDTITem(propertyBag);
						if (IsDateVariable((SDTItemNodeWrapper.Definition as SDTAttribute).Type, (this.Model as KBModel)))
						{
							return true;
						}
						return false;
					}

				case "DisplayFlat":
					{
						// Requires DatePicker on and a GeneXus20/30 platform, then reuses the
						// DatePicker case, so a date-typed attribute is also needed. For example,
						// DatePicker true on GeneXus30 with a non-date type gives false.
						if (DatePicker && (this.Model as KBModel).Environment.TargetPlatform.Category.IsOneOf(PlatformCategory.GeneXus20, PlatformCategory.GeneXus30))
						{
							return IsVisibleProperty("DatePicker", propertyBag);
						}
						return false;
					}

				case "SelectedByDefault":
					{
						// Only the direct parent is tested. The same GridColumnsNode check drives
						// the file-type, responsive-size and conditional cell class cases below.
						if (this.GetParentNode() is GridColumnsNode)
						{
							return true;
						}
						return false;
					}

				//For sdt column in grid filters
				case "AvailableFileTypes":
					{
						if (this.GetParentNode() is GridColumnsNode)
						{
							return true;
						}
						return false;
					}
				//For sdt column in grid filters
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					{
						if (this.GetParentNode() is GridColumnsNode)
						{
							return true;
						}
						return false;
					}
				case "AllowRuntimeColumnSelection":
					{
						// Answered from the node's own flag rather than the bag.
						return this.AllowRuntimeColumnSelection;
					}

				case "ConditionalCellClasses":
					{
						return this.GetParentNode() is GridColumnsNode;
					}

				// "ReadOnly" differs in case from "Readonly" above and gets its own case, which
				// returns the Readonly flag.
				case "ReadOnly":
					{						
						return this.Readonly;
					}
				case "Visible":
					{						
						return this.Visible;
					}	
				case "NoSkip":
					{
						return this.GetParentNode().GetType().IsAssignableFrom(typeof(GridColumnsNode));
					}
				case "SelectedKey":
                    {
						return this.NeedShowGridKey;
                    }
			}
			// Names not listed reach here. The message is built from the property name and the
			// node's fully qualified name.
			throw new WebPanelDesignerException(AssemblyReference.ResourceManager.GetString("WEBPBG_IVisiblePropertyNotSupported", propertyName, this.FullyQualifiedName));
		}

		// True only when the grid both sets a key variable and is bound to an SDT.
		private bool _needShowGridKey(BaseGridNode parentGrid)
		{
			return parentGrid.SetGridKeyVariable
				&& parentGrid.IsGridWithSDTSet;
		}

		internal bool NeedShowGridKey
		{
			get
			{
				// Null when the node is not inside a grid, which makes the result false without
				// calling the helper.
				BaseGridNode parentGrid = GetBaseGridNodeIfInsideGrid();
				return parentGrid != null
					&& _needShowGridKey(parentGrid);
			}
		}
	}
}
