/*
 * Generates designer output for an SDT variable node: its control, variable and method names come
 * from the templates in the class attributes, each keyed by a name and built around
 * {InternalName}. AppendMethods writes client-side code for the dynamic combo options, reading the
 * source control's texts and the configured event names. Two paths declare the node's variables,
 * both driven by node flags and by whether a parent grid shows this item in its selection summary:
 * GetVariables for the variables part and GetVariablesDefinition for form definitions. The
 * remaining members supply style class lists to column customization, choosing them from the
 * node's enabled, read-only, text and printing state.
 */
using System;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models.Relations;
using Artech.Udm.Framework.Models;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework.Models.Properties;
using Artech.Genexus.Common.Parts.SDT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every key used elsewhere in this file, such as "IsVisibleSDTVariable" or
	// "LanviRaDynamicComboSetValues", must match one of these attribute keys for the generated
	// name to resolve.
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]

	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.NotDefined, "{InternalName}_SourceDPItem", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NotDefined, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.NotDefined, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotDefined, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.NotDefined, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotDefined, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.NotDefined, "&{InternalName}.CreateItem", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.NotDefined, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.NotDefined, "{InternalName}_DynamicComboCategoryValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.RunAtClient, MethodVisibilityType_Enum.NotDefined, "'{InternalName}_SetValues'", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region IMethodsGenerator implementation

		// Runs two independent blocks, so when a category list source is specified and the list
		// source is the dynamic combo, both sets of code are appended to codeContent in this
		// order.
		void IMethodsGenerator.AppendMethods(StringBuilder codeContent, WebFormVariablesPlaceholders_Enum placeholder)
		{
			if (this.IsDynamicComboCategoryListSourceSpecified)
			{
				StringBuilder initializationStringBuilder = new StringBuilder();
				// The confirmed-modal code gets both the confirm and reject button texts, while
				// the cancelled-modal code below gets only the confirm text.
				LanviRaExtendedControlsHelper.AppendModalConfirmedCode(initializationStringBuilder,
					"K2B.DynamicComboBox", "this",

					this.GetEventNameFromId(PropertiesNames.LanviRaDynamicCombo_CategoryChangeEvent), this.GetLanviRaDynamicComboSource(),
					PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationMessage,
					PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationTitle,
					PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationConfirmButtonText,
						PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationRejectButtonText);

				LanviRaExtendedControlsHelper.AppendModalCancelledCode(initializationStringBuilder,
					"K2B.DynamicComboBox", "this",

					this.GetLanviRaDynamicComboSource(), PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationMessage,
					PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationTitle,
					PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationConfirmButtonText);

				// Each text from the source control goes through TransformToStringLiteral, so it
				// lands in the generated code as a string literal rather than as raw text.
				ControlInfoNode controlInfoNode = this.GetLanviRaDynamicComboSource();
				StringBuilder clientCodeStringBuilder = new StringBuilder();

				// The initialization expression built here becomes the right-hand side of the
				// assignment emitted a few lines below.
				LanviRaExtendedControlsHelper.AppendLanviRaDynamicComboInitialization(
					clientCodeStringBuilder, this.ControlType, this.GetPropertyValueString(PropertiesNames.PropertyName_Internal),
					this.TransformToStringLiteral(controlInfoNode.EmptyItemText),
					this.TransformToStringLiteral(controlInfoNode.NoResultsFoundText),
					this.TransformToStringLiteral(controlInfoNode.AddItemCaption),
					this.TransformToStringLiteral(controlInfoNode.SearchFieldInviteMessage),
					this.GetEventNameFromId(PropertiesNames.DynamicCombo_ComboChangeEvent));

				// One StringBuilder is used twice: first for the method name registered under the
				// attribute key, then, after Clear, for the assignment target. With Internal
				// "Customers" this registers "Customers_SetValues" and then emits
				// "Customers.SetValues = <initialization>;".
				StringBuilder parsedKeyClient = new StringBuilder().Append(this.GetPropertyValueString(PropertiesNames.PropertyName_Internal)).Append("_SetValues");
				new MethodParser().SaveMethodDef(this, "LanviRaDynamicComboSetValues",
					MethodType_Enum.RunAtClient, MethodVisibilityType_Enum.NotDefined, parsedKeyClient.ToString(), true);
				parsedKeyClient.Clear().Append(this.GetPropertyValueString(PropertiesNames.PropertyName_Internal)).Append(".SetValues");
				codeContent.AppendFormat("{0} = {1}", parsedKeyClient, clientCodeStringBuilder.ToString()).Append(";").AppendLine();
			}

			// Checked on its own, not as an else of the block above.
			if (this.ListSource == SDTListSource_Enum.LanviRaDynamicCombo)
			{
				// The emitted call takes the category change event name, the SDT variable's name
				// and the client value of the category column named by the
				// ListSourceCategoryColumn property. ParentForm must be a WebFormNode, because the
				// result of the as-cast is dereferenced directly.
				codeContent.AppendFormat("LanviRaDynamicComboAppendNoConfirmation(\"{0}\",{1},gx.fn.getControlValue({2}));",
					this.GetEventNameFromId(PropertiesNames.LanviRaDynamicCombo_CategoryChangeEvent),
					(SDTVariable as IVariable).Name, this.TransformToStringLiteral((this.ParentForm as WebFormNode).GetControlByName(this.GetPropertyValueString(PropertiesNames.LanviRaDynamicCombo_ListSourceCategoryColumn)).GetControlFieldDescription())).AppendLine();
				// Adds the modal confirmation code for the same category change event, using the
				// confirm and reject texts.
				this.AppendModalCodeInMethod(codeContent, this.GetEventNameFromId(PropertiesNames.LanviRaDynamicCombo_CategoryChangeEvent), PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationMessage, PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationTitle,
					PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationConfirmButtonText, PropertiesNames.LanviRaDynamicCombo_CategoryChangeConfirmationRejectButtonText);
			}
		}

		#endregion

		#region IVariablesDefinitionGenerator implementation

		// Definitions are requested only when a row selection variable is generated.
		bool IVariablesDefinitionGenerator.IsDefinitionRequired()
		{
			return this.NeedsGridRowSelector;
		}

		// Returns either an empty list or a single long text selection summary variable, created
		// with no variables part. GetVariables types the variable under the same key from the SDT
		// item instead.
		List<FormVariable> IVariablesDefinitionGenerator.GetVariablesDefinition()
		{
			List<FormVariable> variables = new List<FormVariable>();
			BaseGridNode parentList = this.GetParent<BaseGridNode>();
			if (parentList != null && parentList.ContainsGridItemInSummary(this))
			{
				Variable varSummary = new Variable(null) { Type = eDBType.LONGVARCHAR };
				variables.Add(new FormVariable(varSummary, VariableNames.SelectionSummaryVariable));
			}
			return variables;
		}

		#endregion 

		// An iterator that yields up to four variables in a fixed order, each under a key declared
		// in the VariableDef attributes. Its conditions are read lazily during enumeration. For
		// example, a visible node that needs a visibility flag and sits in a grid summary yields
		// IsVisibleSDTVariable, then SelectionSummaryVariable.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable varVisibleSdt;
				varVisibleSdt = new Variable(varParts);
				// The visibility flag is always boolean, whatever the SDT item's type.
				varVisibleSdt.Type = eDBType.BOOLEAN;
				yield return new FormVariable(varVisibleSdt, "IsVisibleSDTVariable");
			}
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable varGridKeySdt;
				varGridKeySdt = new Variable(varParts);
				// The grid key variable takes its type from the SDT item, so it can hold the
				// item's value.
				this.DefineVariableBasedOnSDTITem(varGridKeySdt);
				yield return new FormVariable(varGridKeySdt, "GridKeySDT");
			}
			if (this.GenerateRowSelectionVariable)
			{
				Variable varRowSelection = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(varRowSelection);
				yield return new FormVariable(varRowSelection, "RowSelectionVariable");
			}
			// GetParent returns null when there is no grid ancestor, and the summary variable is
			// then skipped.
			BaseGridNode parentList = this.GetParent<BaseGridNode>();
			if (parentList != null && parentList.ContainsGridItemInSummary(this))
			{
				Variable varSummary = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(varSummary);
				yield return new FormVariable(varSummary, "SelectionSummaryVariable");
			}
		}

		// Equal to GenerateRowSelectionVariable. It links IsDefinitionRequired to the same flag
		// that controls the row selection variable in GetVariables.
		private bool NeedsGridRowSelector
		{
			get { return this.GenerateRowSelectionVariable; }
		}

		// Explicit interface member that exposes the node's own SDTItemType unchanged.
		SDTItemType_Enum IGridSDTVariableNode.SDTItemType
		{
			get { return this.SDTItemType; }
		}

		// ControlInfoNode is always offered; PopOverNode is added only when the node is read-only.
		public IEnumerable<Type> GetAvailableConditionalColumnClasses()
		{
			yield return typeof(ControlInfoNode);
			if (this.Readonly)
				yield return typeof(PopOverNode);
		}

		// Returns null unless the node is visible and either the color override or the style class
		// override is enabled for Write, so callers must handle null.
		public WebPanelDesignerSettings CustomizedSettings
		{
			get
			{
				if (this.Visible &&
						(this.ColorOverrideEnabled(LegacySubtypeColorsOverride.Write) || this.StyleClassOverrideEnabled(LegacySubtypeColorsOverride.Write)))
				{
					return WebPanelDesignerSettings.Get((KBObject)this.ParentKBObject);
				}
				return null;
			}
		}


		// Unlike CustomizedSettings, this looks up the settings without checking visibility or
		// overrides.
		IEnumerable<string> ICustomizableColumn.GetOtherDefaultClasses()
		{
			return WebPanelDesignerSettings.Get((KBObject)this.ParentKBObject).AvailableConditionalClasses;
		}

		// Read-only columns allow only this one class.
		IEnumerable<string> ICustomizableColumn.GetYesOnlyClasses()
		{
			yield return "ReadonlyAttribute";
		}

		// Chooses between a data control class set for editable attribute-typed items and a
		// label-oriented set for everything else.
		IEnumerable<string> ICustomizableColumn.GetOtherPreDefaultClasses()
		{
			// All four conditions must hold for the data control set. A disabled node, a read-only
			// form, a PropertyDefinition item or a type without attributes falls through to the
			// label branch.
			if (this.Enabled && !this.ParentForm.IsReadOnlyForm() && this.SDTItemType != SDTItemType_Enum.PropertyDefinition && this.TypeHasAttributes)
			{
				// Returned verbatim with the {ACTUAL_COL} token left in place, and each base class
				// appears once without the token and once with it.
				string[] classesGridDataControl = {
						"GXaggccol{ACTUAL_COL}","GXaggccol I","GXaggccol A","GXaggccol ACH","GXaggccol A2R","GXaggccol ACHI","WWOptionalColumn I",
						"WWOptionalColumn A","WWOptionalColumn ACH","WWOptionalColumn A2R","WWOptionalColumn ACHI","WWColorColumn I","WWColorColumn A",
						"WWColorColumn ACH","WWColorColumn A2R","WWColorColumn ACHI","WWBlueColumn I","WWBlueColumn A","WWBlueColumn ACH","WWBlueColumn A2R",
						"WWBlueColumn ACHI","WWGreenColumn I","WWGreenColumn A", "WWGreenColumn ACH","WWGreenColumn A2R","WWGreenColumn ACHI","WWOrangeColumn I",
						"WWOrangeColumn A","WWOrangeColumn ACH", "WWOrangeColumn A2R","WWOrangeColumn ACHI","WWRedColumn I","WWRedColumn A","WWRedColumn ACH",
						"WWRedColumn A2R","WWRedColumn ACHI","WWYellowColumn I","WWYellowColumn A","WWYellowColumn ACH","WWYellowColumn A2R","WWYellowColumn ACHI",
						"WWPittanceYellow DataContainer",
						"GXaggccol{ACTUAL_COL} I","GXaggccol{ACTUAL_COL} A","GXaggccol{ACTUAL_COL} ACH","GXaggccol{ACTUAL_COL} A2R","GXaggccol{ACTUAL_COL} ACHI",
						"WWOptionalColumn{ACTUAL_COL} I","WWOptionalColumn{ACTUAL_COL} A", "WWOptionalColumn{ACTUAL_COL} ACH","WWOptionalColumn{ACTUAL_COL} A2R",
						"WWOptionalColumn{ACTUAL_COL} ACHI","WWColorColumn{ACTUAL_COL} I","WWColorColumn{ACTUAL_COL} A","WWColorColumn{ACTUAL_COL} ACH",
						"WWColorColumn{ACTUAL_COL} A2R","WWColorColumn{ACTUAL_COL} ACHI","WWBlueColumn{ACTUAL_COL} I","WWBlueColumn{ACTUAL_COL} A",
						"WWBlueColumn{ACTUAL_COL} ACH","WWBlueColumn{ACTUAL_COL} A2R","WWBlueColumn{ACTUAL_COL} ACHI","WWGreenColumn{ACTUAL_COL} I",
						"WWGreenColumn{ACTUAL_COL} A", "WWGreenColumn{ACTUAL_COL} ACH","WWGreenColumn{ACTUAL_COL} A2R","WWGreenColumn{ACTUAL_COL} ACHI",
						"WWOrangeColumn{ACTUAL_COL} I","WWOrangeColumn{ACTUAL_COL} A","WWOrangeColumn{ACTUAL_COL} ACH", "WWOrangeColumn{ACTUAL_COL} A2R",
						"WWOrangeColumn{ACTUAL_COL} ACHI","WWRedColumn{ACTUAL_COL} I","WWRedColumn{ACTUAL_COL} A","WWRedColumn{ACTUAL_COL} ACH",
						"WWRedColumn{ACTUAL_COL} A2R","WWRedColumn{ACTUAL_COL} ACHI","WWYellowColumn{ACTUAL_COL} I","WWYellowColumn{ACTUAL_COL} A",
						"WWYellowColumn{ACTUAL_COL} ACH","WWYellowColumn{ACTUAL_COL} A2R","WWYellowColumn{ACTUAL_COL} ACHI",
						"WWPittanceYellow{ACTUAL_COL} DataContainer",
						"WWReadonlyCol{ACTUAL_COL}",
						"WWReadonlyCol"
					};
				foreach (string className in classesGridDataControl)
					yield return className;

				// The data container classes from the mapper keys are returned with a
				// "StyleClass:" prefix, unlike the literal names above.
				yield return string.Format("StyleClass:{0}", Jalnora.SELDAZO.Common.KefMapperKeys.TEXTBOX_DATACONTAINER_CLASSNAME);
				yield return string.Format("StyleClass:{0}", Jalnora.SELDAZO.Common.KefMapperKeys.TEXTBOX_DATACONTAINER_PRINTING_CLASSNAME);
			}
			else
			{
				// Left and right text classes are added only when the matching text is non-empty,
				// so a node with neither text skips both loops.
				if (this.LeftTextValue.NonEmpty())
				{
					foreach (string className in CommonHelpers.GetLeftTextClasses(this))
						yield return className;
				}
				if (this.RightTextValue.NonEmpty())
				{
					foreach (string className in CommonHelpers.GetRightTextClasses(this))
						yield return className;
				}
				// The label mapper class is added only when IdValue is null or empty.
				if (string.IsNullOrEmpty(this.IdValue))
					yield return string.Format("StyleClass:{0}", this.GetLabelKefMapperKey());

				// Requires ParentForm to be a WebFormNode, since the as-cast result is
				// dereferenced. Printable forms add the printing label class, then the printing
				// variants for any non-empty left or right text.
				if ((this.ParentForm as WebFormNode).IsPrintableForm)
				{
					yield return "FormPrinting_labels_class";

					if (this.LeftTextValue.NonEmpty())
					{
						foreach (string className in CommonHelpers.GetLeftTextClassesPrinting(this))
							yield return className;
					}

					if (this.RightTextValue.NonEmpty())
					{
						foreach (string className in CommonHelpers.GetRightTextClassesPrinting(this))
							yield return className;
					}
				}
			}
		}
	}
}
