/*
 * An attribute placed in a web panel design tree, acting as a form field or as a grid column
 * depending on whether it sits under a grid (Prefix and GridNode). When inside a grid it offers
 * add-order and add-filter commands and declares the selection, visibility, aggregation, summary
 * and key variables the grid code needs. During generation it emits line parts (labels, tooltip,
 * row selection, right text, width style), accessibility rules, data-provider initialization for
 * extended control types, and visibility conditions. It also reports the objects it depends on.
 * Nearly everything reads the design-time entity returned by the Attribute property, so most
 * members assume AttDefinition is set.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.UI.Framework.Editors;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Common.Framework.EntityList;
	using Artech.Common.Properties;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Entities;
	using Artech.Genexus.Common.Interfaces;
	using Artech.Genexus.Common.Layout;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.AttributeFormulas;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.Forms;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.Common.WebForms.Grids.ColumnGeneration;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Artech.Udm.Framework;
	using LanviRa.Utils.UI;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Drawing;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using System.Windows.Forms;
	using static Jalnora.SELDAZO.Common.WebForms.Grids.ColumnGeneration.ColumnsGeneratorHelper;

	// Declares the named controls this node owns; GetControlNameFromId is called below with ids
	// such as "LeftText", "RightText" and "TableContainer", which must match the first argument of
	// one of these declarations.
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.ReadOnly, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.ReadOnly, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.ReadOnly, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.ReadOnly, "TextBlock_var_Required_{InternalName}", true)]

	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hardcode, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hardcode, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Hardcode, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hardcode, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hardcode, "SelectionSummary_{InternalName}", true)]

	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = true, InternalNameReadonly = true,
	CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]

	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public class AttributeNode : SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Context commands are offered only when the node is inside a BaseGridNode, and each is
		// offered only while the matching order, detailed filter or column filter does not exist
		// yet, so the menu never proposes adding one that is already present.
		IEnumerable<IBaseDesignerNodeCommand> Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands.Commands
		{
			get
			{
				if (!this.IsInsideParentType<Nodes.BaseGridNode>())
				{
					yield break;
				}

				if (!ShouldGenerateOrderOnColumnTitle())
				{
					yield return new Commands.AddOrderFromAttributeCommand();
				}

				if (!DetailedSectionFilterExistsForAttribute())
				{
					yield return new Commands.AddFilterFromAttributeCommand();
				}

				if (!ColumnFilterExistsForAttribute())
				{
					yield return new Commands.AddColumnFilterFromAttributeCommand();
				}
			}
		}

		// Yields nothing unless the grid node is a BaseGridNode. The two boolean variables are
		// always produced first, then the numeric aggregation and selection-summary variables when
		// their conditions hold, and GridKey last, only for foreign-key attributes.
		IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> IVariablesGenerator.Variables
		{
			get
			{
				if (!ShouldGenerateVars())
					yield break;

				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable { Name = this.GetVariableNameFromId("RowSelectionVariable"), Type = new KBType(eDBType.BOOLEAN) };
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable { Name = this.GetVariableNameFromId("IsVisibleVariable"), Type = new KBType(eDBType.BOOLEAN) };

				if (GridAttributeCanBeAggregated())
				{
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable { Name = this.GetVariableNameFromId("AggregationVariable"), Type = new KBType(eDBType.NUMERIC, 16) };
				}
				
				if (this.ShouldGenerateSelectionSummaryVariable())
				{
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable { Name = this.GetVariableNameFromId("SelectionSummaryVariable"), Type = new KBType(eDBType.NUMERIC, 16) };
				}

				// A non-foreign-key attribute stops here, after the optional numeric variables
				// have already been yielded.
				if (!IsForeignKey())
					yield break;

				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable { Name = this.GetVariableNameFromId("GridKey"), Type = new KBType(eDBType.NUMERIC, 16) };
			}
		}

		bool IGridAttributeNode.ShouldGenerateNewRowSelection()
		{
			return ((BaseGridNode)GridNode).ShouldGenerateNewRowSelection();
		}

		// Casts the abstract type to Attribute, so this check is only meaningful for nodes whose
		// design-time entity is an Attribute.
		bool IGridAttributeNode.IsUnsupportedDataType()
		{
			return EDBTypeHelper.IsSelectionUnsupportedDataType(((Attribute)this.Attribute).DataType, this.Model);
		}

		string IStandardGridColumn.CellContentTransformationMethod
		{
			get
			{
				return string.Empty;
			}
		}

		// Sorting is by the attribute's fully qualified name; the ascending and descending index
		// fields below are empty.
		string IDataItem.SortField
		{
			get
			{
				return this.Attribute.FullyQualifiedName.ToString();
			}
		}

		string IDataItem.SortAscendingIndexField
		{
			get
			{
				return string.Empty;
			}
		}

		string IDataItem.SortDescendingIndexField
		{
			get
			{
				return string.Empty;
			}
		}

		DataProvider ICustomizableColumn.DataProvider
		{
			get
			{
				return (DataProvider)this.Attribute;
			}
		}

		// A column counts as read-only only when it is not an enterprise selector node and the web
		// grid column itself is read-only.
		bool ICustomizableColumn.IsWebGridReadOnly()
		{
			return !((ICustomizableColumn)this).IsEnterpriseSelectorNode() && ((ICustomizableColumn)this).IsWebGridColumnReadOnly();
		}

		bool IStandardGridColumn.ShouldGenerateGridSettings()
		{
			return ((BaseGridNode)GridNode).ShouldGenerateGridSettings();
		}

		bool IStandardGridDataColumn.GridAttributeCanBeAggregated()
		{
			return GridAttributeCanBeAggregated();
		}

		string IStandardGridColumn.SelectionSummaryVariable
		{
			get
			{
				return this.GetVariableNameFromId("SelectionSummaryVariable");
			}
		}

		// Relative positioning targets the table container control declared for this node, not the
		// attribute's own input control.
		string IElementRelativePosition.ControlName
		{
			get
			{
				return this.GetControlNameFromId("TableContainer");
			}
		}

		string IElementRelativePosition.ImageName
		{
			get
			{
				return CommonHelpers.GetImagePrefix() + Name;
			}
		}

		bool IWebFormGenerator.ShouldGenerate()
		{
			return (ShouldGenerateForInternalUse());
		}

		// Writes the accessibility block only when control association is requested, the attribute
		// can be selected, repeated grid links apply, and an accessibility attribute name resolves
		// to a non-empty string.
		void IWebFormGenerator.GenerateAccessibility(RuleGenerationHandler Out, bool generateControlAssociation)
		{
			if (generateControlAssociation && AttributeCanBeSelected(this.Attribute))
			{
				if (GenerateRepeatedGridLinks())
				{
					string accessibilityAttribute = AttributeReference.GetAttributeName(WebFormHelper.GetAccessibilityAttribute(Attribute));
					if (!string.IsNullOrEmpty(accessibilityAttribute))
					{
						Out.WriteBlock("Attribute Accessibility");
						Out.StartBlock();

						// The control name is captured before the foreign-key substitution below,
						// so the LeftText rule keeps the original attribute while the RightText
						// rule uses the foreign-key attribute name.
						string accessibilityControlName = accessibilityAttribute;
						if (IsForeignKey())
						{
							accessibilityAttribute = GetForeignkeyAttributeName();
						}

						// A null InternalName becomes an empty string before it is passed to the
						// grid node.
						string attrInternalName = String.IsNullOrEmpty(InternalName) ? string.Empty : InternalName;

						// Cell-content accessibility applies only inside a grid; outside one
						// (Prefix None) the rule gets an empty string.
						string cellContentAccessibility = (Prefix != GridPrefix.None) ? GridNode.GetCellContentAccessibility(((BaseGridNode)GridNode).GetCellContentAccessibility(attrInternalName)) : String.Empty;
						Out.WriteLine(AccessibilityGenerator.GenerateLabelAccessibilityRule(this.GetControlNameFromId("LeftText"), accessibilityControlName, cellContentAccessibility, this.Attribute.DataType.BaseType == eDBType.BOOLEAN));

						// The RightText rule refers to the variable form "&name" and is skipped
						// for foreign-key selectors and for nodes under a Property.
						if (!(IsForeignKeySelector() || IsUsedInProperties()))
						{
							cellContentAccessibility = (Prefix != GridPrefix.None) ? GridNode.GetCellContentAccessibility(((BaseGridNode)GridNode).RightTextCellContentKind) : String.Empty;
							Out.WriteLine(AccessibilityGenerator.GenerateLabelAccessibilityRule(this.GetControlNameFromId("RightText"), string.Format("&{0}", accessibilityAttribute), cellContentAccessibility, this.Attribute.DataType.BaseType == eDBType.BOOLEAN));
						}

						Out.EndBlock();
					}
				}
			}
		}

		public AttributeNode()
		{
		}

		private string GetForeignkeyAttributeName()
		{
			return GetLookUpWebControlBinder().GetForeignKeyAttributeName();
		}

		// Picks one initialization snippet by ControlType and appends it to the builder, keyed by
		// the control id without the grid name. Each handled type returns after its snippet; a
		// Switch whose template is none of the three checked templates appends nothing, and other
		// control types fall through without output.
		public void GenerateDataProviderInitialization(StringBuilder codeGenerator)
		{
			string attrWithoutPrefix = this.Attribute.Name;
			string attributeControlId = this.GetAttributeControlName(false);

			if (ControlType == LanviRaControlType_Enum.Switch)
			{
				// Boolean icon-check and checkbox templates get the boolean switch initialization
				// with the two option captions and the "True"/"False" values from the helpers
				// below.
				if (ControlTemplate.EntityKey == EntityKey.Parse("web/att/BooleanIconCheck.tmp") ||
					ControlTemplate.EntityKey == EntityKey.Parse("web/att/BooleanCheckbox.tmp"))
				{
					LanviRaExtendedControlsHelper.AppendSwitchBooleanInitialization(codeGenerator, attributeControlId, IsReadonlyControlOrModeReadonly(), GetFirstOptionCaption(), GetSecondOptionCaption(), GetFirstOptionValue(), GetSecondOptionValue());
				}
				else if (ControlTemplate.EntityKey == EntityKey.Parse("web/att/BooleanRadio.tmp"))
				{
					LanviRaExtendedControlsHelper.AppendSwitchAttInitialization(codeGenerator, attributeControlId, SwitchMode, IsReadonlyControlOrModeReadonly(), ControlTemplate.EntityKey != EntityKey.Parse("web/att/SwitchAttDropDown.tmp"));
				}
				return;
			}
			if (ControlType == LanviRaControlType_Enum.ImageSelector)
			{
				LanviRaExtendedControlsHelper.AppendImageRegionSelectorInitialization(codeGenerator, attributeControlId, ((ControlInfoNode)this.GetWebControlInfoNode()).ImageRegionsDefinitionDataprovider, ((ControlInfoNode)this.GetWebControlInfoNode()).ImageRegionsDefinitionDataproviderParameters.Data);
				return;
			}
			if (ControlType == LanviRaControlType_Enum.ColorOptionPicker)
			{
				LanviRaExtendedControlsHelper.AppendColorOptionPickerInitialization(codeGenerator, attributeControlId, ((ControlInfoNode)this.GetWebControlInfoNode()).ColorOptionPickerDataprovider, ((ControlInfoNode)this.GetWebControlInfoNode()).ColorOptionPickerDataproviderParameters.Data);
				return;
			}
			if (ControlType == LanviRaControlType_Enum.NumericSlider)
			{
				LanviRaExtendedControlsHelper.AppendNumericSliderInitialization(codeGenerator, attributeControlId, ((ControlInfoNode)this.GetWebControlInfoNode()).NumericControlTypeMinValue, ((ControlInfoNode)this.GetWebControlInfoNode()).NumericControlTypeMaxValue, ((ControlInfoNode)this.GetWebControlInfoNode()).NumericControlTypeStep, ((ControlInfoNode)this.GetWebControlInfoNode()).NumericSliderNumberVisible, ((ControlInfoNode)this.GetWebControlInfoNode()).NumericSliderNumberReadonly);
			}
		}

		// Returns "True" when the attribute or its domain is boolean, else empty;
		// GetSecondOptionValue mirrors this with "False", so the two values always form a pair or
		// are both empty.
		private string GetFirstOptionValue()
		{
			string emptyValue = "";
			string trueValue = "True";

			if (IsBoolean(this.Attribute) || IsBoolean(this.Attribute.Domain as Domain))
			{
				return trueValue;
			}
			else
			{
				return emptyValue;
			}
		}

		private string GetSecondOptionValue()
		{
			string emptyValue = "";
			string falseValue = "False";

			if (IsBoolean(this.Attribute) || IsBoolean(this.Attribute.Domain as Domain))
			{
				return falseValue;
			}
			else
			{
				return emptyValue;
			}
		}

		// Uses the text of the first caption entry only, and an empty string when the caption list
		// has no entries; GetSecondOptionCaption follows the same rule.
		private string GetFirstOptionCaption()
		{
			if (0 < ControlTemplateInfoNode.FirstOptionCaption.Capt.Count)
			{
				return ControlTemplateInfoNode.FirstOptionCaption.Capt[0].Text;
			}

			return "";
		}

		private string GetSecondOptionCaption()
		{
			if (0 < ControlTemplateInfoNode.SecondOptionCaption.Capt.Count)
			{
				return ControlTemplateInfoNode.SecondOptionCaption.Capt[0].Text;
			}

			return "";
		}

		// Display mode (DSP) always makes the control read-only, while a read-only control mode is
		// ignored for toggle switches. The ControlName comparisons are lower-cased, so "Toggle"
		// and "ToggleSwitch" both match.
		private bool IsReadonlyControlOrModeReadonly()
		{
			bool attributeIsToogleSwitch = (this.ControlName.ToLower() == "toggle" || this.ControlName.ToLower() == "toggleswitch" || this.ControlName.ToLower() == Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.ToggleSwitchControlTypeShortName);
			return (Mode == gxdomainmode.Values.DSP) || (!attributeIsToogleSwitch && IsReadonlyControlMode());
		}

		// Three cases: in a grid, the grid internal name plus the relative name (for example
		// "Grid1.CustomerName"), or only the relative name when includeName is false; under a
		// Property, variablesgroup plus the node name; otherwise the LeftText control name with
		// the "<%" and "%>" markers stripped, so "<%X%>" becomes "X".
		private string GetAttributeControlName(bool includeName = true)
		{
			if (this.Prefix != SELDAZO.Common.GridPrefix.None)
			{
				if (includeName)
					return this.GridNode.InternalName + "." + this.RelativeName;
				else
					return this.RelativeName;
			}
			else if (IsUsedInProperties())
			{
				return Restrictions.ComponentVariablesStructureSDT.Names.variablesgroup.ToString() + '.' + this.Name;

			}

			else
			{
				return this.GetControlNameFromId("LeftText").Replace("<%", "").Replace("%>", "");
			}
		}
		#region Attribute
		// Adds an IsNotEmpty condition on an expression for this attribute. BLOB attributes use
		// plain "decode", others the local decode method. Foreign keys always use the local method
		// with the attribute name replaced by the foreign-key attribute. Structured types under a
		// Property use the bare control name. Any other attribute gets "decode(Name)".
		private void SetAttributeVisibility(VisibilityRuleAssignment rule, Attribute attr)
		{
			VisibilityCondition cond = new VisibilityCondition();
			string decodeMethod = attr.DataType.BaseType != eDBType.BLOB ? DecodeMethodGenerator.GetDecodeLocalMethod((KBObjectReference)attr) : "decode";

			if (IsForeignKey())
			{
				decodeMethod = DecodeMethodGenerator.GetDecodeLocalMethod((KBObjectReference)attr);
				decodeMethod = decodeMethod.Replace(attr.Name, GetForeignKeyAttribute());
				cond.MethodName = DecodeMethodGenerator.GetDecodeLocalMethodInvocationRules(decodeMethod);
				// Drops the leading data source name plus the one character after it from the
				// generated invocation.
				cond.MethodName = cond.MethodName.Substring(Generator.DATA_SOURCE_NAME.Length + 1);
			}
			else if (IsSDTUsedInPropertiesGrid())
			{
				cond.MethodName = this.GetAttributeControlName(false);
			}
			else
			{
				cond.MethodName = decodeMethod + "(" + Attribute.Name + ")";
			}

			cond.Condition = VisibilityCondition_Enum.IsNotEmpty;
			rule.ConditionGroup.Conditions.AddCondition(cond);
		}

		#endregion

		#region Grid Methods

		// Links are repeated for every form-level attribute and, inside a grid, only when the grid
		// enables repeated links.
		public bool GenerateRepeatedGridLinks()
		{
			return (this.Prefix == GridPrefix.None || this.GridNode.GenerateRepeatedLinks);
		}

		void IWebFormGenerator.GenerateDataProviderRuleOptions(CompositeRuleOptions options)
		{
			// Because && binds tighter than ||, the SwitchMode check applies only to the
			// short-name comparison; the "toggle" and "toggleswitch" names add the option
			// regardless of SwitchMode.
			if (ControlName.ToLower() == "toggle" || ControlName.ToLower() == "toggleswitch" || ControlName.ToLower() == Jalnora.SELDAZO.Common.Helpers.LanviRaExtendedControlsHelper.ToggleSwitchControlTypeShortName && !string.IsNullOrEmpty(this.SwitchMode))
			{
				options.AddBoolean(Jalnora.SELDAZO.Common.RuleOptions.OptimizedInsideImportedDataProvider);
			}
			WebPanelGenerationHelper wgh = new WebPanelGenerationHelper(options);
			wgh.AppendUnderDataProviderRuleOption();
			AppendRepeatRuleOption(options);
		}

		// Adds one data-source-to-repeat-rule native mapping for each grid row returned by the
		// grid's cached subtypes, and only the first mapping for MultiMedia controls. No rows
		// means no mapping, and GridNode must implement IWebTreeNodeWithChildren or the cast
		// throws.
		private void AppendRepeatRuleOption(CompositeRuleOptions options)
		{
			Native sourceNative = new Native(BuiltIn.DATA_SOURCE_NAME, BuiltIn.DATA_SOURCE_ENTITY);
			Native targetNative = new Native(BuiltIn.RUNTIME_CONTROLS_NAMESPACE, BuiltIn.REPEAT_RULE);
			foreach (string frameName in ((Jalnora.SELDAZO.Common.TreeNodeFinder.IWebTreeNodeWithChildren)this.GridNode).CachedSubTypes.GetGridRows())
			{
				options.AddNative(sourceNative, targetNative);
				if (ControlType == LanviRaControlType_Enum.MultiMedia)
				{
					return;
				}
			}
		}

		// Variables are generated only for grid columns of a BaseGridNode; a null GridNode makes
		// the is test false.
		public bool ShouldGenerateVars()
		{
			return (this.GridNode is Nodes.BaseGridNode);
		}
		#endregion

		#region IAbstractWebFormGenerator Members


		// Yields parts in a fixed order: label or captionless label, optional tooltip, grid row
		// selection, right text, then a width style for text controls. LabelVisibility "None"
		// gives a label with the title text and no attribute binding, any other value gives an
		// attribute-bound label, and "Tooltip" additionally yields the tooltip part.
		IEnumerable<LinePart> IWebFormGenerator.GetParts()
		{
			Jalnora.SELDAZO.Common.WebForms.Controls.StandardControl myControl = GetStandardControl();
			string labelVisibility = myControl.GetPropertyValue(Jalnora.SELDAZO.Common.WebForms.Controls.StandardControl.ControlProperties.LabelVisibility);
			bool captionless = labelVisibility == "None";
			if (!captionless)
			{
				yield return new LabelPart
				{
					Tooltip = this.Description,
					Class = ((ICustomizableColumn)this).GetLeftTextClasses(),
					Name = "LeftText",
					Runtime = true,
					ControlName = ((ControlInfoNode)this.GetWebControlInfoNode()).InternalName,
					AttributeOrVariable = new GXReference(this),
					Part = PartsIdentifiers.AttributeLabel
				};
			}

			if (labelVisibility == "Tooltip")
			{
				yield return new TooltipPart(new GXReference(this, uses: new[] { "TooltipShow" }))
				{
					ControlName = ((ControlInfoNode)this.GetWebControlInfoNode()).InternalName,
					Part = PartsIdentifiers.AttributeLabel,
					CodeName = CodeNames.AttributeLabel
				};
			}

			if (captionless)
			{
				yield return new LabelPart
				{
					Tooltip = this.Description,
					Class = ((ICustomizableColumn)this).GetLeftTextClasses(),
					Name = "LeftText",
					Text = myControl.TitleText,
					TextCaptionRaw = TextCaptionRaw,
					Runtime = true,
					ControlName = ((ControlInfoNode)this.GetWebControlInfoNode()).InternalName
				};
			}
			// The row-selection part is produced only when the attribute is inside a grid.
			if (Prefix != GridPrefix.None)
			{
				yield return new ReferencedControlPart
				{
					ControlPartType = ReferencedControlParts_Enum.RowSelection,
					ReferencedControl = GridNode,
					Part = PartsIdentifiers.SelectionBox,
					IsForeignKey = ((ControlInfoNode)this.GetWebControlInfoNode()).IsForeignKey,
					RelativeSectionName = RelativeSectionName
				};
			}
			if (ShouldGenerateTextBlock())
			{
				yield return new ReferencedControlPart
				{
					ControlPartType = ReferencedControlParts_Enum.RightText,
					ReferencedControl = this,
					Part = PartsIdentifiers.AttributeRightText,
					RelativeSectionName = RelativeSectionName
				};
			}

			// A width style is emitted only for text controls without an explicit size, when both
			// caption styles exist and neither already contains "width:" (any case), and AutoGrow
			// is off.
			if (this.ControlType == LanviRaControlType_Enum.Text)
			{
				if (this.ControlSize <= 0)
				{
					string style = string.Empty;

					if (TextCaption != null && TextCaption.Value.IndexOf("width:", StringComparison.OrdinalIgnoreCase) < 0 && AbsoluteTextCaption != null && AbsoluteTextCaption.Value.IndexOf("width:", StringComparison.OrdinalIgnoreCase) < 0)
					{
						style = "width:{Cols}px";
					}

					if (!string.IsNullOrEmpty(style) && !AutoGrow)
					{
						// For BLOB attributes the token stays an empty pair with value 0;
						// otherwise Cols carries the attribute length, so a length of 20 gives the
						// Cols token 20 for the "width:{Cols}px" style.
						var tokenValues = new KeyValuePair<string, object>("", 0);
						if (!IsBlob())
						{
							int propertyLength = (int)this.Attribute.GetPropertyValue(AttributeProperties.LGN);
							tokenValues = new KeyValuePair<string, object>("Cols", propertyLength);
						}
						yield return new RawPart(style, tokenValues);
					}
				}
			}
		}

		#endregion

		#region IVariablesGenerator Members

		// Extra variables are needed only for grid attributes that are calculated, of LONGVARCHAR
		// or BLOB type, and not calculated on the server.
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031")]
		bool IVariablesGenerator.ShouldGenerateVariables()
		{
			AbstractType att = this.Attribute;
			eDBType baseType = att.DataType.BaseType;
			return (ShouldGenerateForGrid()) && att.IsCalculated && (baseType == eDBType.LONGVARCHAR || baseType == eDBType.BLOB) && !att.IsCalculatedOnServer;
		}

		#endregion

		#region IGetAvailableConditionalColumnClasses Members

		// Assumes the grid's Settings object is a WebPanelDesignerSettings; any other type makes
		// the cast throw.
		IEnumerable<ConditionalThemeClass> IGetAvailableConditionalColumnClasses.GetAvailableConditionalColumnClassses()
		{
			return ((WebPanelDesignerSettings)GridNode.Settings).AvailableConditionalClasses;
		}

		#endregion

		// Control names accepted by FilterControlsForPropertyGrid outside Property nodes; Contains
		// compares with exact, case-sensitive string equality.
		private static string[] allowedControlTypes = new string[]
			{
				"Edit",
				"Combo Box",
				"Radio Button",
				"Multiple Radio Button",
				"Check Box",
				"Text Block",
				"Multiple Check Box",
				"Memo",
				"Password",
				"Toggle",
				"Switch",
				"Switch Attribute (Drop Down)",
				"Web Reference",
				"Action",
				"No-Param Action",
				"Button",
				"Grid",
				"ImageSelector",
				"Multimedia",
				"Combo Box (Drop down)",
				"Static Image",
                "ColorOptionPicker",
				"File Upload",
			};

		// Reads the ControlType property and passes Edit as the fallback value.
		public LanviRaControlType_Enum GetControlType()
		{
			return (LanviRaControlType_Enum)GetPropValue("ControlType", LanviRaControlType_Enum.Edit);
		}

		// Nodes under a Property accept every control; other nodes only those in
		// allowedControlTypes.
		public bool FilterControlsForPropertyGrid(string controlName)
		{
			if (IsUsedInProperties())
				return true;

			return allowedControlTypes.Contains(controlName);
		}

		public bool IsUsedInProperties()
		{
			return this.GetRootParent() is Nodes.Property;
		}

		public bool IsPropertyParameter()
		{
			// A property parameter is an attribute under a Property whose entity the restrictions
			// helper reports as an SDT.
			return IsUsedInProperties() && Restrictions.RestrictionsHelper_VSIP.IsSDT(this.Attribute);
		}

		public bool IsTransaction()
		{
			return this.GetFirstParent(typeof(Transaction)) != null;
		}

		public bool IsSDTUsedInPropertiesGrid()
		{
			return (this.IsPropertyParameter() && Jalnora.SELDAZO.Common.Types.BaseDataType.IsStructuredDataType(this.Attribute.DataType));
		}

		// The container table is created only for grid columns, and never for QueryViewer grids.
		public bool ShouldGenerateContainerTable(GridPrefix prefix)
		{
			return prefix != GridPrefix.None && (!(this.GridNode is Nodes.QueryViewer));
		}

		// Returns false when there is no query. Otherwise only the first interface filter whose
		// attribute matches this attribute's id decides the result, by checking that its column
		// references an attribute-node filtering type.
		public bool ColumnFilterExistsForAttribute()
		{
			TypesColumnClasses filterClasses = new TypesColumnClasses();
			FilterExtractor extractor = new FilterExtractor((ModelAware)this);
			QuerySDT currentQuery = Query;
			if (currentQuery == null)
				return false;
			ColumnsSection filtersInInterface = extractor.GetFiltersInInterface(currentQuery);
			foreach (KeyValuePair<BaseFilter, DataColumn> keyValuePair in filtersInInterface.GetAllFilterColumns())
			{
				BaseFilter key = keyValuePair.Key;
				if (key.Attribute.IsEqual(this.Attribute.Id))
				{
					DataColumn columnReference = keyValuePair.Value;
					return extractor.HasReferenceAndFilteringType(columnReference, filterClasses.ColumnAttributeNode);
				}
			}
			return false;
		}

		// Only nodes inside a FiltersSection can have a detailed filter; it exists when any
		// variable in any variables section is based on this attribute's reference.
		public bool DetailedSectionFilterExistsForAttribute()
		{
			if (!this.IsInsideParentType<FiltersSection>())
				return false;
			VariablesSections variablesSections = ((VariablesSection)((FiltersSection)this.GetParent<FiltersSection>()).VariablesSection).ContentSections.VariablesSections;
			VariablesSection[] vars = variablesSections.Vars;
			for (int index = 0; index < vars.Length; ++index)
			{
				foreach (VariableNode variableNode in vars[index].Variables)
				{
					if (variableNode.BasedOn != null && variableNode.BasedOn.InstanceReference != null && variableNode.BasedOn.InstanceReference.IsEqual(this.Attribute.Reference))
						return true;
				}
			}
			return false;
		}

		public bool ShouldGenerateOrderOnColumnTitle()
		{
			return this.IsInsideParentType<ColumnsSection>() && DoesFilterCoverLinePart();
		}

		// Two paths decide. Outside a block whose nearest query has a grouping section, the
		// aggregation kind is checked when Query is set. Otherwise the node must sit under a
		// ColumnSummary column, not directly under a Description, and have a Query. Only an
		// aggregation kind other than NA yields true.
		[SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
		public bool ShouldGenerateAggregationControls()
		{
			bool flag = !this.IsInsideBlock();
			int num1;
			if (flag)
			{
				QuerySDT queryNearestThisNode = this.QueryNearestThisNode;
				num1 = queryNearestThisNode != null ? (queryNearestThisNode.HasGroupingSection() ? 1 : 0) : 0;
			}
			else
				num1 = 0;
			bool flag1 = num1 != 0;
			bool flag2 = false;
			if (flag1)
			{
				GridLabel gridLabel = new GridLabel(this);
				if (this.Query != null)
					flag2 = gridLabel.Aggregation.Kind != AttributeAggregationKind.NA;
			}
			else
			{
				flag1 = this.ColumnNearestThisNode is ColumnSummary;
				if (!flag1 ? false : !(this.ParentNode is Nodes.Description))
				{
					flag1 = this.Query != null;
					if (flag1)
						flag2 = new GridLabel(this).Aggregation.Kind != AttributeAggregationKind.NA;
				}
			}
			return flag2;
		}

		// True when every child VariableNode has Hidden set, and also true when there are no child
		// variables.
		public bool ShouldHideVariables()
		{
			foreach (VariableNode variableNode in this.GetChildrenList<VariableNode>())
			{
				if (!Convert.ToBoolean(variableNode.GetPropertyValue("Hidden")))
					return false;
			}
			return true;
		}

		#region ICustomizableColumn

		string[] ICustomizableColumn.GetLeftTextClasses()
		{
			return CommonHelpers.GetLeftTextClasses(this);
		}

		string[] ICustomizableColumn.GetRightTextClasses()
		{
			return CommonHelpers.GetRightTextClasses(this);
		}
		#endregion

		#region IGridItem 
		// The default column width comes from the control length of the web control info node.
		int IGridItem.GetDefaultWidth()
		{
			return (ColumnHelper.GetControlLengthFromAttribute(GetWebControlInfoNode().ControlLength));
		}
		#endregion

		// Collects the references the visibility property depends on: the attribute, its physical
		// attribute for foreign keys, each used reference not already listed and neither a
		// PatternProperty nor a code part, and finally the foreign-key attribute property when
		// present.
		[SuppressMessage("Microsoft.Design", "CA1031")]
		GXReference[] INodeIsVisibleProperty.GetPropertyReferences()
		{
			AbstractType att = Attribute;
			bool isForeignKey = IsForeignKey();
			List<GXReference> uses = new List<GXReference>(5) { new GXReference(new Package(new Guid("cbdc3c86-7987-4283-ab27-363cf58a3462")), att) };
			if (isForeignKey)
				uses.Add(new GXReference(new Package(new Guid("cbdc3c86-7987-4283-ab27-363cf58a3462")), att.GetPhysicalAttribute()));
			List<GXReference> usedReferences = att.GetPropertyValue(AttributeProperties.USEDREFERENCES);
			if (usedReferences != null && usedReferences.Count > 0)
			{
				foreach (GXReference gxReference in (IEnumerable<GXReference>)usedReferences)
				{
                    if (!uses.Contains(gxReference) && !(gxReference.Object is PatternProperty) && gxReference.Part != PartsIdentifiers.code)
                        uses.Add(gxReference);
				}
			}
			if (isForeignKey)
			{
				KBObjectReference propertyValue = att.GetPropertyValue(AttributeProperties.FOREIGN_KEY_ATT);
				if (propertyValue != null)
					uses.Add(propertyValue);
			}
			return uses.ToArray();
		}

		// Query attributes and attributes directly under a Description become visible only when
		// their value is not empty; all others get the generic hidden visibility rule.
		VisibilityRule INodeIsVisibleProperty.GetVisibilityRule()
		{
            VisibilityRuleAssignment rule = new VisibilityRuleAssignment();
			if (IsQueryAttribute() || ParentNode is Nodes.Description)
				SetAttributeVisibility(rule, (Attribute)GetVisibilityAttribute());
			else
				new ProWebFormGenerator((INode)this).SetHiddenVisibility(rule);
			return (VisibilityRule)rule;
		}

		// Resolves the design-time entity from AttDefinition and is null when no definition is
		// set; members such as ToString, GetDependencies and SupportsDefaultValue check for that
		// null.
		public AbstractType Attribute
		{
			get
			{
				if (this.AttDefinition == null)
					return (AbstractType)null;
				return ((ContentId)this.AttDefinition).GetDesignTimeEntity();
			}
		}

		// BLOB attributes and nodes without an attribute do not support a default value.
		bool INodeGetDefaultValue.SupportsDefaultValue()
		{
			if (this.Attribute != null)
				return this.Attribute.DataType.BaseType != eDBType.BLOB;
			return false;
		}

		object INodeGetDefaultValue.GetDefaultValue()
		{
			return WebFormHelper.GetDefaultValue(this.Attribute);
		}

		// Only calculated attributes register dependencies. Images become sources, assigned
		// pictures and related color icons become targets, and the rules of computed or formula
		// attributes, including those in event handlers, add source objects. A description image
		// and the on-action image property are registered last.
		[SuppressMessage("Microsoft.Design", "CA1031")]
		public void GetDependencyInCode()
		{
			Attribute att = (Attribute)this.Attribute;
			if (att == null || !att.IsCalculated)
				return;
			this.Sources.AddNodes(att.GetImages(), (object)this, att.GetModel());
			this.Targets.AddNodes(att.GetPicturesAssigned(), (object)this, att.GetModel());
			this.Targets.AddNodes(UserCustomMenuHelper.GetRelatedColorIconsObjectReference(att), (object)this, att.GetModel());

			if (IsCalculated())
			{
				ReferencesHelper.AddGXObjectsDependenciesFromRuleList(this.Sources, (object)this, ((ComputedAttribute)att).Rules);
				ReferencesHelper.AddGXObjectsDependenciesFromRuleList(this.Sources, (object)this, ((ComputedAttribute)att).RulesInEventHandlers);
			}
			if (IsFormula())
			{
				ReferencesHelper.AddGXObjectsDependenciesFromRuleList(this.Sources, (object)this, ((AttributeFormula)att).Rules);
				ReferencesHelper.AddGXObjectsDependenciesFromRuleList(this.Sources, (object)this, ((AttributeFormula)att).RulesInEventHandlers);
			}
			AttributeHeader ah = att.AttHeader;
			if (CommonHelpers.HasDescriptionImage(ah))
				this.Sources.Add(ah.GetProperty(AttributeProperties.DESCRIPTIONIMAGE), (object)this);
			ReferencesHelper.AddPropertyTargets(this.Targets, (PropertiesObject)ah, AttributeProperties.ONACTIONIMAGE, null);
		}

		// Registers the attribute under both reference kinds, and the physical attribute under the
		// name-only kind when one exists.
		public override void GetDependencies(ReferenceTable refTable)
		{
			Attribute att = (Attribute)this.Attribute;
			if (att == null)
				return;
			refTable.DefineStatic(BaseReferences.GetAttribute, att.Reference);
			if (att.PhysicalAttribute != null)
				refTable.DefineStatic(BaseReferences.GetAttributeOnlyName, att.PhysicalAttribute.Reference);
			refTable.DefineStatic(BaseReferences.GetAttributeOnlyName, att.Reference);
		}

		// With an attribute the text reads like "Node1 CustomerId (Attribute)"; without one only
		// the internal name is returned.
		public override string ToString()
		{
			Entity attribute = (Entity)this.Attribute;
			if (attribute == null)
				return this.InternalName;
			return string.Format("{0} ({1})", (object)(this.InternalName + " " + attribute.Name), (object)"Attribute");
		}
	}
}
