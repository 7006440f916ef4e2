/*
 * Describes one field of a structured-data variable placed on a web panel, and gives the web form
 * and grid generators its control names, themes, value expression and control setup code. The
 * class attributes declare controls, methods, variables and icons whose names are templates built
 * around {InternalName}. Most members here just read those names back through GetProperty,
 * GetMethodNameFromId or GetVariableNameFromId. AppendControlInfoInitialization reads the optional
 * ControlInfoNode child and writes setup code into the caller's StringBuilder. As a grid column,
 * the node is never attribute-based, and it reports itself by InternalName with the type "sdtvar".
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects.WebPanel;
using LanviRa.Utils;
using SDT = Artech.Genexus.Common.Objects.SDT;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every ControlDef, MethodDef and VariableDef template holds {InternalName}, so each node gets
	// its own names. For a node named Age, the Variable control template SDTVar_{InternalName}
	// reads SDTVar_Age, and RowSelectionVariable reads S_Age.
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof (Icons))]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), 
		CaptionProperties = "SDT:Field",	
		ImageProperties = "ElementRelativePosition:Visible:Required", 
		InternalNameVisible = false,
		InternalNameDescription = "Name")]
	
	[ControlDef("ContextHelpImage", ControlType_Enum.Function, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.Function, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Function, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Function, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Function, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
   [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Function, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Function, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Function, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Function, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Function, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]	
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.DataHandlers, MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem", true)]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]

	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Public, "{InternalName}_MatchCount", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Public, "{InternalName}_Iterator", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Public, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Public, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Public, "{InternalName}_SourceDPItem", true)]

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region IControlInfoGenerator
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			// The ControlInfoNode child is optional and may be null; the null check further down
			// keeps the switch from running when it is absent.
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			string AddValuesEvent;
			string associatedControlsToRead;
			string FitOnPanelSize;
			string SameRowAs;
			string dependentComboboxes;
			Nullable<LanviRaControlType_Enum> controlInfoType;
			
			// Dynamic comboboxes and toggles share one setup path. Both checks return false when
			// there is no ControlInfoNode, so inside this block the child exists and its
			// properties can be read.
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				// The event name comes from the MethodDef "LanviRaDynamicComboSetValues", so
				// it follows the node's InternalName, as in "'{InternalName}_SetValues'".
				AddValuesEvent = (string)GetMethodNameFromId("LanviRaDynamicComboSetValues");
				dependentComboboxes = (string)this.GetChildByType<ControlInfoNode>().LanviRaDynamicComboboxes;
				associatedControlsToRead = (string)this.GetChildByType<ControlInfoNode>().AssociatedControls;
				FitOnPanelSize = (string)this.GetChildByType<ControlInfoNode>().LanviRaFitOnPanelSize;
				SameRowAs = (string)this.GetChildByType<ControlInfoNode>().SameRowAs;
				SDTVariableControlInfoHelper.AppendDynamicComboInitialization(sb,
																	this.GetChildByType<ControlInfoNode>().GetReferencedAttribute(),
																	AddValuesEvent,
																	ControlName,
																	dependentComboboxes,
																	associatedControlsToRead,
																	FitOnPanelSize,
																	SameRowAs);
			}
			
			// Wraps the control type in a nullable so that a missing ControlInfoNode gives null
			// and skips all type-specific setup below.
			controlInfoType = controlInfo != null? new Nullable<LanviRaControlType_Enum>(controlInfo.ControlType): null;
			
			if (controlInfoType != null)
			{
				// Only these three types write anything here. Any other type, including
				// DynamicCombobox and Toggle, which are handled above, adds nothing in this
				// switch.
				switch ((LanviRaControlType_Enum)controlInfoType)
				{
					case LanviRaControlType_Enum.MultipleSelection:
						// The data provider reference is resolved against Model; the "as" cast
						// gives null when the resolved object is not a DataProvider. Unset
						// parameters arrive as null through the ?. operator.
						SDTVariableControlInfoHelper.AppendMultipleSelectionInitialization(sb,
								                 GetProperty("Variable"),
								                 controlInfo.MultipleSelectionDataProvider?.GetObject(Model) as DataProvider,
								                 controlInfo.MultipleSelectionParameters?.ToString());
						break;
					case LanviRaControlType_Enum.Tags:
						// Same resolution rules as multiple selection, using the Tags data
						// provider and parameters instead.
						SDTVariableControlInfoHelper.AppendTagsInitialization(sb,
																 GetProperty("Variable"),
																 controlInfo.TagsDataProvider?.GetObject(Model) as DataProvider,
																 controlInfo.TagsParameters?.ToString());
						break;
					case LanviRaControlType_Enum.Slider:
						// The slider bounds, step, show-value flag and theme are passed through
						// unchanged from ControlInfoNode.
						SDTVariableControlInfoHelper.AppendSliderInitialization(sb,
																	GetProperty("Variable"),
																	controlInfo.SliderMinValue,
																	controlInfo.SliderMaxValue,
																	controlInfo.SliderStep,
																	controlInfo.SliderShowValue,
																	controlInfo.SliderTheme);
						break;
				}
			}
		}

		// Returns false when there is no ControlInfoNode, so a node without control info is never
		// treated as a dynamic combobox.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return false;
			}

			return controlInfo.ControlType == LanviRaControlType_Enum.DynamicCombobox;
		}

		// Same pattern as the dynamic combobox check, testing for Toggle.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasToggleLanviRaControlType()
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return false;
			}

			return controlInfo.ControlType == LanviRaControlType_Enum.Toggle;
		}

		// Same pattern, testing for Suggest; it also returns false when ControlInfoNode is
		// missing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HasSuggestLanviRaControlType()
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo == null)
			{
				return false;
			}

			return controlInfo.ControlType == LanviRaControlType_Enum.Suggest;
		}
		#endregion

    #region IWebFromGenerator interface
		// Returns true in every case, so this node is always placed in the generated form.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// Returns an empty string when no description theme is set, so callers never receive
			// null from this method.
			return(DescriptionTheme == null)?
				string.Empty:
				DescriptionTheme.ToString();
		}
		#endregion
    #region IAbstractWebFormGenerator interface


		[MethodImpl(MethodImplOptions.NoInlining)]
    public string GetTableContainerControlName()
    {
       // Returns the resolved name of the TableContainer control declared above, for example
       // Table_Container_Age for a node named Age.
       return (string)GetProperty("TableContainer");
    }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return (string)GetProperty("Label");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return (string)GetProperty("LeftText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return (string)GetProperty("RightText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			// Maps the node's LeftTextTheme through VarTheme instead of returning it raw; the
			// right-text theme below works the same way.
			return VarTheme.GetAssociatedLeftTextTheme(LeftTextTheme);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return VarTheme.GetAssociatedRightTextTheme(RightTextTheme);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return (string)GetProperty("ContextHelpImage");
		}

		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return WebPanelGenerator.IsDefaultThemeLayoutDescription(DescriptionTheme.ToString(), GetDefaultDescriptionThemeValue().ToString()); }
		}


		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				// Always true, because this node always renders a variable control.
				return true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLabelWidth(string width)
		{
			// Only stores the width in the labelWidth field; nothing is generated at this point.
			labelWidth = width;
		}

		#endregion

		#region ISDTVariable interface

		public SDT SDTObject
		{
			// Resolves the SDT reference property again on each read, so changes to the reference
			// show up immediately.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get	{return GetSDTFromReference(SDT);}
		}

		public SDTItem Item
		{
			// Looks up the SDT member named by FieldSpecifier and casts it to SDTItem. DataType
			// and TypeInfo both come from this item.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (SDTItem)SDTObject.GetProperty(FieldSpecifier); }
		}

		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get	{return Item.Type;	}
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get	{return Item;}
		}

		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The SDT and item are resolved on each read, and the prefix depends on whether
				// the node sits in a grid. In a grid whose SDTVariable is Customers, item Name
				// gives "&Customers.CurrentItem.Name". Outside a grid, it gives "&" plus the name
				// from GetVariableSDT, then ".Name".
				SDTItem item = (SDTItem)SDTObject.GetProperty(FieldSpecifier);
				BaseGridNode baseGrid = GetBaseGridNodeIfInsideGrid();
				if (baseGrid != null)
				{
					return "&" + baseGrid.GetProperty("SDTVariable") + ".CurrentItem." + item.Name;
				}
				return "&" + GetVariableSDT() + "." + item.Name;
			}
		}

		#endregion

		#region IConditionalVariable interface

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns an empty string, meaning there is no effective variable or attribute
				// name for this node.
				return String.Empty;
			}
		}

		public string AggregationVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns null because this node has no aggregation variable.
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			// Always defers to the default aggregation setting.
			return IncludeAggregation_Enum.InheritsFromDefault;
		}

		#endregion

		#region IEntityAttribute

		public string IsVisibleColumnVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns the resolved name of the IsVisibleSDTVariable variable, for example
				// IsVisibleSDTVar_Age for a node named Age.
				return ((string) GetVariableNameFromId("IsVisibleSDTVariable"));
			}
		}

		#endregion
		#region IConditionalColumn
		public string GridSettingsAttributeContainerControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns the resolved GridSettingsContainer control name, for example
				// Age_GridSettingsContainer for a node named Age.
				return ((string)GetProperty("GridSettingsContainer"));
			}
		}
		#endregion
		#region BaseDesignerNode overrides
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Returns -1 instead of a help page id.
			return -1;
		}
		#endregion

		#region IGetAvailableConditionalColumnClasses Members
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
			// Splits the comma-separated class description and formats each piece with the
			// ConditionalColumnFormat resource. "A,B" gives two entries. An empty description
			// still gives one entry, formatted from an empty string, because Split returns a
			// single empty element.
			return settings.GridConditionalClassDescription.Split(',').Select((stringElement) => string.Format(Properties.Resources.ConditionalColumnFormat, stringElement)).ToArray();
		}
		#endregion
	
	#region IMethodsGenerator Members

    [MethodImpl(MethodImplOptions.NoInlining)]
    string IMethodsGenerator.GetMethod(MethodDefAttribute method)
  {
    // Returns null, so no method body is supplied for any MethodDef.
    return null;
  }

    [MethodImpl(MethodImplOptions.NoInlining)]
    string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method)
    {
      // Returns null, so no parameter list is supplied for any MethodDef.
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    bool IMethodsGenerator.KeepUserParameters(MethodDefAttribute method)
    {
      // Returns false for every method, so user-supplied parameters are not kept.
      return false;
    }
  
  #endregion

  #region Grid Column Related Members
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsBasedOnAttribute()
    {
      // Returns false because the column is based on an SDT item, not an attribute;
      // AttributeBasedOn therefore returns null.
      return false;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public EntityKey AttributeBasedOn()
    {
      return null;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetName()
    {
      return InternalName;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GetColumnType()
    {
      // This fixed type string is what distinguishes SDT variable columns from other grid column
      // kinds.
      return "sdtvar";
    }
    string IGridItem.InternalName
    {
      // Explicit implementation that exposes the same InternalName that GetName returns.
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return InternalName; }
    }
    #endregion #GridColumnRelatedMembers
  }
}
