/*
 * Generates the designer node for one field of an SDT variable: class attributes declare the
 * controls, variables, methods and icons it names, and the members turn the node's settings into
 * generated event code, initialization code and grid-column data. The child ControlInfoNode
 * decides which code is emitted. Its control type gates the create-item event and picks the branch
 * taken by AppendControlInfoInitialization. SDTObject resolves the referenced SDT, StructureObject
 * caches its structure, and TypeInfo and DataType read the selected field's type from that cache.
 * Most IGridItem and aggregation members return fixed values, so an SDT column never aggregates.
 */
using System;
using LanviRa.Utils;
using System.Linq;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.IO;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Outline;
using Jalnora.Genexus.Common.Visitors;
using Jalnora.Genexus.Common.Parts.Outline;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM.WebQA;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Architecture.Common.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Forms;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DesignerProperties;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.Common.Helpers;
using System.Text;
using Jalnora.SELDAZO.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each ControlDef and VariableDef is the key that GetPropertyValue calls
    // later read, for example "Label" in GetLabelControlName or "IsVisibleSDTVariable" in
    // IsVisibleColumnVariableName. Each name pattern embeds {InternalName}, so the generated names
    // are distinct per node.
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Container, ControlVisibilityType_Enum.ClientSideOnly, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.ClientSideOnly, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.ClientSideOnly, "Table_Container_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ClientSideOnly, "IsVisibleSDTVar_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field")]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.ClientSideOnly, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.ClientSideOnly, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ClientSideOnly, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ClientSideOnly, "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.ClientSideOnly, "&{InternalName}.CreateItem", true)]
    [VariableDef("GridKeySDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ClientSideOnly, "GridKey_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ClientSideOnly, "{InternalName}_DynamicComboCategoryValue", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ClientSideOnly, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ClientSideOnly, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ClientSideOnly, "{InternalName}_DynamicComboValues", true)]
    [IconDef("InvisibleSDTItem")]
    [IconDef("SDTItemSameRowRequired")]
    [IconDef("SDT")]
    [IconDef("SDTItemSameRow")]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ClientSideOnly, "'{InternalName}_SetValues'", true)]
    [IconDef("SDTItemRequired")]
    [VariableDef("Iterator", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ClientSideOnly, "{InternalName}_Iterator", true)]
    [ControlDef("Variable", ControlType_Enum.Container, ControlVisibilityType_Enum.ClientSideOnly, "{InternalName}", true, new[] {"SDTVar_{InternalName}"})]
    [ControlDef("ContextHelpImage", ControlType_Enum.Container, ControlVisibilityType_Enum.ClientSideOnly, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("Label", ControlType_Enum.Container, ControlVisibilityType_Enum.ClientSideOnly, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.ClientSideOnly, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.ClientSideOnly, "{InternalName}_var_LeftText", true)]
    [VariableDef("MatchCount", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.ClientSideOnly, "{InternalName}_MatchCount", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		// The implementer attribute links this method to the "LanviRaDynamicComboCreateItem"
		// MethodDef on the class, whose pattern is "&{InternalName}.CreateItem". Null means no
		// event is produced.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
			WebFormNode webFormNode = null;
			System.Text.StringBuilder sb = null;

			// Only the plain DynamicCombo type gets a create-item event. ExtendedDynamicCombo,
			// ExtendedSuggest and the other types return null here.
			if (!HasDynamicComboboxLanviRaControlType())
			{
				return null;
			}
			// This check runs after a passing type check, which already needed a ControlInfoNode.
			// The event also needs AllowCreateItem to be switched on.
			if (controlInfoNode == null || !controlInfoNode.AllowCreateItem)
			{
				return null;
			}
			// The modal window, origin and web component names are form-wide settings, so they are
			// read from the form's root node and not from this control.
			webFormNode = ((FormDesignerPart)this.Part).RootNode as WebFormNode;
			sb = new System.Text.StringBuilder();

			LanviRaExtendedControlsHelper.CreateItemCodeParameters createItemCodeParameters = new LanviRaExtendedControlsHelper.CreateItemCodeParameters();
			// The origin value is this variable's fully qualified name, stored under the form's
			// ModalWindowOrigin variable. This lets the shared modal handlers tell which control
			// opened the modal.
			createItemCodeParameters.createItemOriginValue = GetVariableNameFullyQualified();
			createItemCodeParameters.createItemOriginVariableName = webFormNode.GetPropertyValueString("ModalWindowOrigin");
			createItemCodeParameters.modalWindowControlName = webFormNode.GetPropertyValueString("ModalWindow");
			createItemCodeParameters.modalWebComponentControlName = webFormNode.GetPropertyValueString("ModalWebComponent");
			createItemCodeParameters.ModalWindowTitle = (string)controlInfoNode.ModalWindowTitle;
			createItemCodeParameters.WebComponent = controlInfoNode.ModalWebComponent?.Get(this);
			createItemCodeParameters.WebComponentParameters = controlInfoNode.ModalWebComponentParameters?.Get();
			createItemCodeParameters.SetAsContextualDefaultForAttribute = (Jalnora.Genexus.Common.Objects.Attribute)controlInfoNode.LanviRaContextualValue;

			// The Variable property gets ".Prefix" appended. A Variable value of "Cust" gives the
			// expression "Cust.Prefix".
			createItemCodeParameters.ContextualValueExpression = GetPropertyValue("Variable") + ".Prefix";

			LanviRaExtendedControlsHelper.AppendModalWebComponentSubmittedCode(createItemCodeParameters, sb);

			return sb.ToString();

		}

		// Writes the handler that runs when the shared modal is confirmed. It passes the SetValues
		// subroutine name and ValueExpression to the helper. When there is no ControlInfoNode, the
		// control type falls back to No_selection and the web component is null.
		internal void AppendModalConfirmedCode(System.Text.StringBuilder sb)
		{
			WebFormNode webFormNode = ((FormDesignerPart)this.Part).RootNode as WebFormNode;
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();

			LanviRaExtendedControlsHelper.AppendModalConfirmedCode(sb, controlInfoNode?.ControlType ?? LanviRaControlType_Enum.No_selection, false, webFormNode.GetPropertyValueString("ModalEventProgramName"), webFormNode.GetPropertyValueString("ModalEventReturnValues"), webFormNode.GetPropertyValueString("ModalWindowOrigin"), controlInfoNode?.ModalWebComponent?.Get(this), GetMethodName("LanviRaDynamicComboSetValues"), webFormNode.GetPropertyValueString("ModalWindow"), webFormNode.GetPropertyValueString("ModalWebComponent"), ValueExpression, null, (string)GetPropertyValue("Variable"), GetVariableNameFullyQualified());
		}
		// The cancel counterpart takes the same form-wide modal names and origin, but no control
		// type, value expression or subroutine name.
		internal void AppendModalCancelledCode(System.Text.StringBuilder sb)
		{
			WebFormNode webFormNode = ((FormDesignerPart)this.Part).RootNode as WebFormNode;
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();

			LanviRaExtendedControlsHelper.AppendModalCancelledCode(sb, webFormNode.GetPropertyValueString("ModalEventProgramName"), webFormNode.GetPropertyValueString("ModalWindowOrigin"), controlInfoNode?.ModalWebComponent?.Get(this), webFormNode.GetPropertyValueString("ModalWindow"), webFormNode.GetPropertyValueString("ModalWebComponent"), GetVariableNameFullyQualified());
		}

		// Works in two stages. Plain DynamicCombo and Toggle controls emit initialization built
		// from the four code strings and the SetValues subroutine name. The switch then covers the
		// Extended types only and has no default, so each control type causes at most one helper
		// call.
		public void AppendControlInfoInitialization(System.Text.StringBuilder sb)
		{
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				string methodName = GetMethodName("LanviRaDynamicComboSetValues");
				// GetChildByType is called again for each value. This is safe here because the
				// guard above returned true, which needs a ControlInfoNode.
				string dynamicComboBoxTrueCode = (string)base.GetChildByType<ControlInfoNode>().LanviRaDynamicComboTrueCode;
				string dynamicComboBoxFalseCode = (string)base.GetChildByType<ControlInfoNode>().LanviRaDynamicComboFalseCode;
				string noneCode = (string)base.GetChildByType<ControlInfoNode>().LanviRaDynamicComboNoneCode;
				string categoryCode = (string)base.GetChildByType<ControlInfoNode>().LanviRaDynamicComboCategoryCode;

				LanviRaExtendedControlsHelper.AppendDynamicComboInitialization(sb, base.GetChildByType<ControlInfoNode>().ControlType, methodName, (string)GetPropertyValue("Variable"), dynamicComboBoxTrueCode, dynamicComboBoxFalseCode, noneCode, categoryCode);
			}

			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();

            // Without a ControlInfoNode, no extended initialization is written.
            if (controlInfoNode == null)
            {
                return;
            }

            switch (controlInfoNode.ControlType)
            {
                case LanviRaControlType_Enum.ExtendedDynamicCombo: 
                    // The `as` cast gives null when the source reference resolves to something
                    // other than a DataProvider. The helper then receives null.
                    LanviRaExtendedControlsHelper.AppendDynamicComboInitialization(sb, (string)GetPropertyValue("Variable"), controlInfoNode.LanviRaDynamicComboSourceDP?.Get(this) as Jalnora.Genexus.Common.Objects.DataProvider, controlInfoNode.LanviRaDynamicComboNoneFilterCode?.Get());
                    break;
                case LanviRaControlType_Enum.ExtendedSuggest: 
                    // The suggest combo passes its source, its minimum input, its page size and
                    // both maximum item counts straight through, with no conversion here.
                    LanviRaExtendedControlsHelper.AppendSuggestComboInitialization(sb, (string)GetPropertyValue("Variable"), controlInfoNode.LanviRaSuggestComboSourceDP, controlInfoNode.LanviRaSuggestComboMinimumInput, controlInfoNode.LanviRaSuggestComboPaginationSize, controlInfoNode.LanviRaSuggestComboMaximumNumberOfItems, controlInfoNode.LanviRaSuggestComboMaximumNumberOfQualifiedItems);
                    break;
                case LanviRaControlType_Enum.ExtendedDynamicComboWithCategories: 
                    // Follows the same pattern as the ExtendedDynamicCombo case, but uses the
                    // category-specific source and none-filter settings.
                    LanviRaExtendedControlsHelper.AppendDynamicComboWithCategoriesInitialization(sb, (string)GetPropertyValue("Variable"), controlInfoNode.LanviRaDynamicComboCategoriesSourceDP?.Get(this) as Jalnora.Genexus.Common.Objects.DataProvider, controlInfoNode.LanviRaDynamicComboCategoriesNoneFilterCode?.Get());
                    break; 
            }
		}
		// Each control-type check fetches the child again and returns false when it is absent.
		// Callers therefore need no null check of their own.
		private bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();

			if (controlInfoNode == null)
				return false;

			return controlInfoNode.ControlType == LanviRaControlType_Enum.DynamicCombo;
		}

		private bool HasToggleLanviRaControlType()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();

			if (controlInfoNode == null)
				return false;

			return controlInfoNode.ControlType == LanviRaControlType_Enum.Toggle;
		}

		private bool HasSuggestLanviRaControlType()
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();

			if (controlInfoNode == null)
				return false;

			return controlInfoNode.ControlType == LanviRaControlType_Enum.Suggest;
		}


		// SDT field nodes are included in the form unconditionally.
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
            // An unset theme becomes an empty string, so callers never get null.
            if (DescriptionTheme == null)
            {
                return string.Empty;
            }

            return DescriptionTheme.ToString();
		}

        public bool ForceGenerateSeparateDescription
        {
            get
            {
                // Compares string forms. Because an unset theme yields an empty string, it matches
                // only if the default value also renders as empty.
                return GetDescriptionTheme().Equals(this.GetDefaultDescriptionThemeValue().ToString());
            }
        }

		public bool IsVariableControl
		{
			get
			{
				return true;
			}
		}

		// Each control-name getter reads the property key that shares its ControlDef name.
		public string GetTableContainerControlName()
		{
			return (string)GetPropertyValue("TableContainer");
		}

		public string GetLabelControlName()
		{
			return (string)GetPropertyValue("Label");
		}

		public string GetLeftTextControlName()
		{
			return (string)GetPropertyValue("LeftText");
		}

		public string GetRightTextControlName()
		{
			return (string)GetPropertyValue("RightText");
		}

        public string GetLeftTextTheme()
        {
            // The theme is read through the property object's Get(), not through GetPropertyValue.
            return (string)LeftTextTheme.Get();
        }
        public string GetRightTextTheme()
        {
            return (string)RightTextTheme.Get();
        }

		public string GetContextualHelpImageControlName()
		{
			return (string)GetPropertyValue("ContextHelpImage");
		}

		public void SetLabelWidth(string width)
		{
			// Nothing to do here for the moment
		}

		public KBObject SDTObject
		{
			get
			{
				// Resolved from the SDT reference on every access. It is not cached.
				return GetSDTObjectFromReference(this.SDT);
			}
		}

		// Built once, the first time SDTObject resolves. While the SDT is unresolved the field
		// stays null, so later reads try again. Once built, it is reused even if the SDT reference
		// changes afterward.
		private LanviRa.Utils.KBObjectUtils.StructureObject m_StructureObject;
		private LanviRa.Utils.KBObjectUtils.StructureObject StructureObject
		{
			get
			{
				if ((SDTObject != null) && (m_StructureObject == null))
				{
					m_StructureObject = new LanviRa.Utils.KBObjectUtils.StructureObject(this.SDTObject);
				}
				return m_StructureObject;
			}
		}

		public eDBType DataType
		{
			get
			{
				// Derived from TypeInfo, so it depends on both the SDT resolving and the field
				// being found.
				return GetEDBTypeFromITyped(TypeInfo);
			}
		}

		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get
			{
				// Looks up FieldSpecifier in the cached structure. With no resolved SDT the
				// null-conditional yields null.
				return (Jalnora.Genexus.Common.ITypedObject)StructureObject?.Find(this.FieldSpecifier);
			}
		}

		public string ValueExpression
		{
			get
			{
				// Inside a grid the value comes from the grid iterator's current item, not from
				// the SDT variable itself.
				var baseGridNode = this.GetBaseGridNodeIfInsideGrid();
				if (baseGridNode == null)
				{
					// For SDT variable "Order" and Field "Total" this gives "&Order.Total".
					return "&" + GetVariableSDT() + "." + Field;
				}

				var itemName = baseGridNode.GetGridIterator();
				// For grid iterator "Item" and Field "Total" this gives "&Item.CurrentItem.Total".
				return "&" + itemName + ".CurrentItem." + Field;
			}
		}

		// SDT fields have no variable or attribute name of their own to expose here.
		public string EffectiveVarAttName
		{
			get
			{
				return string.Empty;
			}
		}

		// The aggregation members return null or None, so this column never takes part in grid
		// aggregation.
		public string AggregationVariableName
		{
			get
			{
				return null;
			}
		}

		public string AggregationCollectionVariableName
		{
			get
			{
				return null;
			}
		}

		public string AggregationRelatedAttribute
		{
			get
			{
				return null;
			}
		}

		public Jalnora.SELDAZO.Common.IncludeAggregation_Enum IncludeAggregation
		{
			get
			{
				return Jalnora.SELDAZO.Common.IncludeAggregation_Enum.None;
			}
		}

		public Jalnora.Genexus.Common.Objects.Attribute GetEffectiveAggregateBy()
		{
			return null;
		}

		// Name of the generated variable that stores this column's visibility, declared as
		// "IsVisibleSDTVar_{InternalName}".
		public string IsVisibleColumnVariableName
		{
			get
			{
				return (string)GetPropertyValue("IsVisibleSDTVariable");
			}
		}

		// The control that contains this column's entry in the grid settings.
		public string GridSettingsAttributeContainerControlName
		{
			get
			{
				return (string)GetPropertyValue("GridSettingsContainer");
			}
		}

		// -1 is returned in place of a help page id.
		public override int GetHelpPageId()
		{
			return -1;
		}

		public string[] GetAvailableClasses()
		{
			// Splits the designer setting on commas and trims each entry. "A, B ,C" yields
			// ["A","B","C"], and an empty setting yields one empty string.
			return ((WebPanelDesignerSettings)(((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>())).SDTGridAvailableClasses.Split(new Char[] { ',' }).Select(str => str.Trim()).ToArray();
		}

		// Both IMethodsGenerator members return null, so this node adds no method text or
		// parameters through that interface.
		string IMethodsGenerator.GetMethod(MethodDefAttribute method)
		{
			return null;
		}

		string IMethodsGenerator.GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}
	}
}
