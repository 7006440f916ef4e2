/*
 * Generates web form markup for a designer node bound to one field of an SDT variable, in a
 * classic flavor (GetWebForm) and an abstract flavor (GetAbstractWebForm). Both flavors branch on
 * whether the node's parent is a GridColumnsNode: grid placement fills a property dictionary
 * through GetPropertiesForGridVariable, and other placements use
 * GetPropertiesForAttributesSectionVariable. Each path then adds flavor-specific entries to that
 * same dictionary, such as invite message, line limit, tooltip and, in the abstract flavor, label
 * position, alt text and date picker flags, before passing it to a layout helper. Default themes
 * come from the field's DATE or DATETIME type, a check-box or radio control, or the node's
 * position among filters, attributes and grids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Core.Framework.ObjectModel;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Interactions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Automatic;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Clients;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Types;
using System.Runtime.CompilerServices;
using System.Web;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name patterns carry an {InternalName} placeholder; GenerateWebDescription and GetWebForm
	// build the same kind of names by hand, such as TextBlock_var_ plus the name, using
	// DefaultInternalName when InternalName is null.
	[NodeDefinition
		("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WhenNotEmpty, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WhenNotEmpty, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WhenNotEmpty, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WhenNotEmpty, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WhenNotEmpty, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WhenNotEmpty, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WhenNotEmpty, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WhenNotEmpty, "{InternalName}_var_RightText", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WhenNotEmpty, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.WhenNotEmpty, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WhenNotEmpty, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WhenNotEmpty, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.WhenNotEmpty, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.WhenNotEmpty, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
	{
		// Loads the based-on reference and reports true only when it resolves to an attribute or
		// domain whose DBType is DATE or DATETIME. The loop body runs once, because every branch
		// returns or breaks. A null reference, a failed load that leaves part null, or an object
		// of any other kind all yield false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			while (true)
			{
				if (basedOnRef == null)
					return false;

				KBObject part = null;
				basedOnRef.TryLoad(model, out part);
				Domain domain = part as Domain;
				Jalnora.Genexus.Common.Objects.Attribute attribute = part as Jalnora.Genexus.Common.Objects.Attribute;

				if (attribute != null)
				{
					if (attribute.DBType == eDBType.DATETIME)
					{
						return true;
					}
					if (attribute.DBType == eDBType.DATE)
					{
						return true;
					}

					return false;
				}
				else if (domain != null)
				{
					if (domain.DBType == eDBType.DATETIME)
					{
						return true;
					}
					if (domain.DBType == eDBType.DATE)
					{
						return true;
					}
					return false;
				}

				break;
			}
			return false;
		}

		// The field's SDT type is tested before the control type, so a DATE item shown as a check
		// box still gets dateTheme. The three matches return a ClassType, but the fallback returns
		// the defaultTheme string unchanged, which is why the return type is object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem sdtItem = GetSDTFromReference(SDT).GetItem(FieldSpecifier);
			if (sdtItem.Type == eDBType.DATE)
			{
				return new ClassType(model, dateTheme);
			}
			else if (sdtItem.Type == eDBType.DATETIME)
			{
				return new ClassType(model, dateTimeTheme);
			}

			if (this.IsControlInfo(LanviRaControlType_Enum.CheckBox) || this.IsControlInfo(LanviRaControlType_Enum.RadioButton))
				return new ClassType(model, checkBoxTheme);

			return defaultTheme;
		}

		// Checks run in a fixed order and the first match wins: an abstract root generator gives
		// "Label", then a FiltersNode ancestor, then a missing AttributesNode, then an
		// AttributesNode under a grid or multiple selection node. Each non-abstract class gets
		// "_Block" appended when DescriptionLayout contains "Top", so a filter with layout "Top"
		// gives "TextBlock_FilterDesc_Block", and one with layout "Left" gives
		// "TextBlock_FilterDesc".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDefaultDescriptionThemeValue()
		{
			var webFormNode = FormDesignerPart.RootNode as WebFormNode;
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Abstract)
				return new ClassType(FormDesignerPart.Model, "Label");

			if (IsInsideParentType<FiltersNode>())
				return new ClassType(FormDesignerPart.Model, "TextBlock_FilterDesc{0}".FormatWith(DescriptionLayout.Contains("Top") ? "_Block" : ""));

			var attrib = GetParent<AttributesNode>();
			if (attrib == null)
				return new ClassType(FormDesignerPart.Model, "TextBlock_TrnAttDesc{0}".FormatWith(DescriptionLayout.Contains("Top") ? "_Block" : ""));

			if (attrib.Parent is BaseGridNode || attrib.Parent is MultipleSelectionNode)
				return new ClassType(FormDesignerPart.Model, "TextBlock_BoxTitle{0}".FormatWith(DescriptionLayout.Contains("Top") ? "_Block" : ""));

			return new ClassType(FormDesignerPart.Model, "TextBlock_TrnAttDesc{0}".FormatWith(DescriptionLayout.Contains("Top") ? "_Block" : ""));
		}

		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Concatenates the description label and the required-symbol label with no
				// separator. The second label is emitted only when the node is editable and
				// Required. A null theme becomes an empty class string.
				return "{0}{1}".FormatWith(
					WebLayoutHelper.ProcessLabel("TextBlock_var_{0}".FormatWith(this.InternalName == null ? this.DefaultInternalName : this.InternalName),
						this.DescriptionTheme == null ? string.Empty : this.DescriptionTheme.ToString(),
						this.Description),
					(!Readonly && Required) ?
						WebLayoutHelper.ProcessLabel("TextBlock_var_Required_{0}".FormatWith(this.InternalName == null ? this.DefaultInternalName : this.InternalName),
						this.RequiredSymbolTheme == null ? string.Empty : this.RequiredSymbolTheme.ToString(),
						this.RequiredSymbol) : string.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Grid columns get a single grid-variable element whose title has " *" appended when
			// the field is editable and required, so a description "Name" becomes "Name *".
			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> properties;
				string variableTheme;

				GetPropertiesForGridVariable(out properties, out variableTheme);

				AppendWebFormSpecificProperties(properties);

				return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableSDT(), variableTheme, "{0}{1}".FormatWith(this.Description, !Readonly && Required ? " *" : ""), Visible, null, properties);
			}

			var sb = new StringBuilder();

			Dictionary<string, object> attributesSectionProperties;
			string attributesSectionVariableTheme;

			GetPropertiesForAttributesSectionVariable(out attributesSectionProperties, out attributesSectionVariableTheme);

			AppendWebFormSpecificProperties(attributesSectionProperties);

			// The left text label goes before the variable and the right text after it, each
			// followed by a line break from AppendLine.
			if (!LeftText.IsNullOrEmpty())
			{
				sb.AppendLine(WebLayoutHelper.ProcessLabel("{0}_var_LeftText".FormatWith(this.InternalName == null ? this.DefaultInternalName : this.InternalName),
					this.LeftTextTheme.IfNotNull(t => t.ToString(), string.Empty),
					this.LeftText));
			}

			sb.AppendLine(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableSDT(), attributesSectionVariableTheme, null, attributesSectionProperties));

			if (!RightText.IsNullOrEmpty())
			{
				sb.AppendLine(WebLayoutHelper.ProcessLabel("{0}_var_RightText".FormatWith(this.InternalName == null ? this.DefaultInternalName : this.InternalName),
					this.RightTextTheme.IfNotNull(t => t.ToString(), string.Empty),
					this.RightText));
			}

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			// The invite message and line limit are set through the indexer, so they overwrite
			// earlier values, and both are skipped for read-only fields. Title uses Add, which
			// throws if a "title" key is already in the dictionary.
			if (!Readonly && !string.IsNullOrEmpty(this.InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

			if (!Readonly && this.MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;

			if (!string.IsNullOrEmpty(this.Tooltip))
			{
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			// These keys are the non-grid counterparts of the "Col"-prefixed keys built by
			// GetPropertiesForGridVariable.
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", this.FieldSpecifier);
			properties.Add("ControlName", GetSubNodeByType("Variable"));

			// An explicit width or height is emitted only when AutoResize is off, and only when
			// the value is non-empty.
			if (this.AutoResize == false)
			{
				if (!this.Width.IsNullOrEmpty())
				{
					properties.Add("GxWidth", this.Width);
				}

				if (!this.Height.IsNullOrEmpty())
				{
					properties.Add("GxHeight", this.Height);
				}
			}

			// The Format enum is turned into its string form through its TypeDescriptor converter
			// before it is stored.
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(this.Format));

			ControlInfoNode controlInfo;
			// Control-info properties are written after the base keys, into the same dictionary.
			if ((controlInfo = this.GetSubNode("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfo.GetControlInfoProperties(properties);
			}

			// A null Theme yields an empty string rather than null.
			themeStr = (this.Theme == null ? string.Empty : this.Theme.ToString());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetSubNodeByType("Variable"));

			if (AutoResize == false)
			{
				if (!this.Width.IsNullOrEmpty())
				{
					properties.Add("ColWidth", this.Width);
				}
				if (!this.Height.IsNullOrEmpty())
				{
					properties.Add("Height", this.Height);
				}
			}

			themeStr = (this.Theme == null ? string.Empty : this.Theme.ToString());
			// ReturnOnClick is emitted only for grid columns, after the theme has been read.
			properties.Add("ReturnOnClick", ReturnOnClick);
			ControlInfoNode controlInfo;
			if ((controlInfo = this.GetSubNode("ControlInfo") as ControlInfoNode) != null)
			{
				controlInfo.GetControlInfoProperties(properties);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is GridColumnsNode)
				return GetAbstractWebFormForGrid();

			return GetAbstractWebFormForAttributesSection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string _var;
			string label;

			GetPropertiesForAttributesSectionVariable(out properties, out _var);

			AppendAbstractSpecificProperties(properties);

			// The required class is added even when the node is Readonly, unlike the " *" suffix
			// in the grid title. For example, theme "Attribute" becomes "Attribute
			// Attribute_Required", and a null theme becomes " Attribute_Required".
			if (Required)
			{
				_var = _var + " Attribute_Required";
			}

			label = this.Description;

			return WebLayoutHelper.Variable(GetVariableSDT(), _var, label, null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(this.InviteMessage))
				properties["inviteMessage"] = this.InviteMessage;

			if (!Readonly && this.MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;

			// The label position is set to "None" when there is no description, or when the
			// description is generated as a separate control, so the helper is told to show no
			// label of its own.
			if(string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";

			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));

			if (!string.IsNullOrEmpty(this.AlternateText))
			{
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
			}

			AppendDatePickerProperties(properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string _var;

			GetPropertiesForGridVariable(out properties, out _var);

			// The responsive classes are joined with spaces behind a leading space, so classes "a"
			// and "b" give " a b".
			properties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), this, false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).Join(" ");
			properties["ColVisible"] = this.Visible;

			// The grid path sets the invite message but never MaxTextNumberLines, and uses the
			// "invitemsg" key rather than the abstract section's "inviteMessage".
			if (!this.Readonly)
			{
				if (!this.InviteMessage.IsNullOrEmpty())
					properties["invitemsg"] = this.InviteMessage.ParseQuotesInText();
			}

			if (!this.Tooltip.IsNullOrEmpty())
				properties.Add("title", this.Tooltip.ParseQuotesInText());

			if (!this.AlternateText.IsNullOrEmpty())
				properties["alt"] = AlternateText.ParseQuotesInText();

			AppendDatePickerProperties(properties);

			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), _var, "{0}{1}".FormatWith(this.Description, !Readonly && Required ? " *" : ""), null, properties);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			// A field based on a DATE or DATETIME attribute or domain, with DatePicker off, gets
			// USE_DATEPICKER false. Every other case gets FLAT_DATEPICKER set to DisplayFlat. The
			// emitted key and value are the same whether or not the node is inside grid columns.
			// Add throws if the dictionary already holds either key.
			SDTItem sdtItem = CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
			if (sdtItem.BasedOn != null && IsDateVariable(sdtItem.BasedOn, this.FormDesignerPart.Model) && DatePicker == false)
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("USE_DATEPICKER", false);
				}
				else
				{
					properties.Add("USE_DATEPICKER", false);
				}
			}
			else
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
				else
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
			}
		}

		// Finds the SDT item named by FieldSpecifier in the referenced SDT and lets
		// DefineVariableBasedOnSdtItem configure the given variable from it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
		{
			SDTItem sdtItem = GetSDTFromReference(SDT).GetItem(FieldSpecifier);
			DefineVariableBasedOnSdtItem(var, sdtItem);
		}
	}
}
