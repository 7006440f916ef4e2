/*
 * Renders a designer node for a variable typed by a field of an SDT, producing web form markup and
 * default themes for it. GetWebForm and GetAbstractWebForm both branch on whether the parent is a
 * GridColumnsNode: grid columns get one column control, and any other placement gets an
 * attribute-section control. In both paths a GetPropertiesFor... method first builds a fresh
 * property dictionary and a theme string. Append... methods then add placement-specific entries,
 * and the result is handed to a WebForm or WebLayoutHelper builder. IsImageVariable and
 * IsDateVariable classify a based-on reference by looking its object up in the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Properties.EditorAttributes;
using Jalnora.SELDAZO.ObjectDesigner.TypeConverter;
using Properties = Jalnora.SELDAZO.ObjectDesigner.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Event;
using D = Jalnora.SELDAZO.ObjectDesigner.DescriptionHelper;
using R = Jalnora.SELDAZO.ObjectDesigner.Properties.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Theme;
using Artech.GeneXus.LocalResources.External;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers.WebLayout;
using Jalnora.SELDAZO.Common.Types;
using System.Text;
using WPB = Jalnora.SELDAZO.WebPanelBuilderGen;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids written by GenerateWebDescription and GetWebForm (TextBlock_var_,
	// TextBlock_var_Required_, _var_LeftText, _var_RightText) follow the same patterns as these
	// declared templates, so changing one side alone would make them differ.
	[ControlDef("RightText", ControlType_Enum.String, ControlVisibilityType_Enum.ThemeOnly, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.String, ControlVisibilityType_Enum.ThemeOnly, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.String, ControlVisibilityType_Enum.ThemeOnly, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.String, ControlVisibilityType_Enum.ThemeOnly, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.String, ControlVisibilityType_Enum.ThemeOnly, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.String, ControlVisibilityType_Enum.ThemeOnly, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.String, ControlVisibilityType_Enum.ThemeOnly, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.String, ControlVisibilityType_Enum.ThemeOnly, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.String, ControlVisibilityType_Enum.ThemeOnly, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.String, ControlVisibilityType_Enum.ThemeOnly, "TextBlock_var_Required_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field"
	)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.ThemeOnly, "{InternalName}_SourceDPItem")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ThemeOnly, "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ThemeOnly, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ThemeOnly, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.ThemeOnly, "{InternalName}_DynamicComboValue")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ThemeOnly, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.ThemeOnly, "&{InternalName}.CreateItem")]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.ThemeOnly, "{InternalName}_DynamicComboValues")]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.ThemeOnly, "{InternalName}_DynamicComboCategoryValue")]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Function, MethodVisibilityType_Enum.ThemeOnly, "'{InternalName}_SetValues'")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		// Returns null when the bag is null, when no FieldSpecifier is set, or when the SDT
		// reference resolves to no SDT. Otherwise it returns whatever item GetSDTItemByPath finds
		// at that path.
		private SDTItem PropertyToSDTITem(IPropertyBag properties)
		{
			SDT sdt = null;
			if (properties != null)
			{
				sdt = GetSDTFromReference(properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (properties.GetPropertyValue<string>("FieldSpecifier") != null && sdt != null)
					return sdt.GetSDTItemByPath(properties.GetPropertyValue<string>("FieldSpecifier"));
			}
			return null;
		}

		// A based-on attribute counts as an image when it is a LOB. A based-on domain counts when
		// its base type is either BLOB kind. A null reference, or any other kind of object, gives
		// false.
		private bool IsImageVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject referenceObject = model.GetObjectFromGUID(basedOnRef.ReferenceGuid);
				if ((referenceObject as Jalnora.Genexus.Common.Objects.Attribute) != null)
					return ((Jalnora.Genexus.Common.Objects.Attribute)referenceObject).IsLOB;
				if (referenceObject is Domain)
					return ((Domain)referenceObject).BaseType == eDBType.BLOB || ((Domain)referenceObject).BaseType == eDBType.BLOB_OLD;
			}
			return false;
		}

		// Uses the same lookup as IsImageVariable but tests for DATE or DATETIME. An attribute is
		// read through Type and a domain through BaseType, and anything else gives false.
		private bool IsDateVariable(BasedOnReference basedOnRef, KBModel model)
		{
			if (basedOnRef != null)
			{
				KBObject baseOnReferenceObj = model.GetObjectFromGUID(basedOnRef.ReferenceGuid);
				if (baseOnReferenceObj is Domain)
					return ((Domain)baseOnReferenceObj).BaseType == eDBType.DATE || ((Domain)baseOnReferenceObj).BaseType == eDBType.DATETIME;
				else if (baseOnReferenceObj is Jalnora.Genexus.Common.Objects.Attribute)
					return ((Jalnora.Genexus.Common.Objects.Attribute)baseOnReferenceObj).Type == eDBType.DATE
						|| ((Jalnora.Genexus.Common.Objects.Attribute)baseOnReferenceObj).Type == eDBType.DATETIME;
			}
			return false;
		}

		#region IVariablesGenerator Members
		// The SDT item's type is checked before the control kind, so a DATE or DATETIME item keeps
		// its date theme even when it uses a checkbox control. Only the fallback returns the plain
		// defaultTheme string instead of a ClassType, which is why the return type is object. The
		// SDT and FieldSpecifier are expected to resolve here, because the item is dereferenced
		// directly.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem sdtItem = GetSDTFromReference(SDT).GetSDTItemByPath(FieldSpecifier);
			if (sdtItem.Type == eDBType.DATE)
				return new ClassType(model, dateTheme);
			if (sdtItem.Type == eDBType.DATETIME)
				return new ClassType(model, dateTimeTheme);
			if (IsControlInfo(LanviRaControlType_Enum.BoolEdit))
				return new ClassType(model, checkBoxTheme);

			return defaultTheme;
		}
		#endregion

		#region IGridItem Members
		// Chooses the theme by placement, checked in this order: inside filters, then attributes
		// directly under a grid or multiple-selection node, then every other case. A "Top"
		// description layout adds "_Block"; for example, a filter with Top layout gets
		// TextBlock_FilterDesc_Block.
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if (IsInsideParentType<FiltersNode>())
				return new ClassType(Model, "TextBlock_FilterDesc" + (DescriptionLayout == "Top" ? "_Block" : ""));

			AttributesNode attributesNode = GetParent<AttributesNode>();
			if (attributesNode != null && (attributesNode.Parent is BaseGridNode || attributesNode.Parent is MultipleSelectionNode))
				return new ClassType(Model, "TextBlock_BoxTitle" + (DescriptionLayout == "Top" ? "_Block" : ""));

			return new ClassType(Model, "TextBlock_TrnAttDesc" + (DescriptionLayout == "Top" ? "_Block" : ""));
		}
		#endregion

		#region IWebFormGenerator Members
		// After the description markup, a span holding the required symbol is appended, preceded
		// by a new line. This happens only when a symbol is set, the field is editable and it is
		// required. A null theme becomes an empty class attribute, both for the description and
		// for the span.
		public string GenerateWebDescription
		{
			get
			{
				return Descriptions.GetDescription(Descriptions.NodeWeb, this, 
					string.Format("TextBlock_var_{0}", InternalName), (DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty), Description)	
					+ (!string.IsNullOrEmpty(RequiredSymbol) && !Readonly && Required ?
					Environment.NewLine +
					string.Format("<span id=\"TextBlock_var_Required_{0}\" class=\"{1}\">{2}</span>", InternalName, (RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty), this.RequiredSymbol) : "");
			}
		}

		// Grid columns return early with a single column control. The attribute path concatenates
		// optional left text, the variable, then optional right text, in that order.
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties, properties2;
			string themeStr, themeStr2;
			StringBuilder webForm = new StringBuilder();

			if (Parent is GridColumnsNode)
			{
				//Grid Columns

				GetPropertiesForGridVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);
				// In a grid the required marker goes into the column title instead of a separate
				// span. For example, Description "Amount" on an editable, required field becomes
				// "Amount *".
				return Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(
						  GetVariableSDT(),
						  themeStr,
						  string.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""),
						  Visible, null, properties);
			}

			//Attribute area SDTVariable
			GetPropertiesForAttributesSectionVariable(out properties2, out themeStr2);
			AppendWebFormSpecificProperties(properties2);

			// Side texts are emitted only when non-empty, and each uses its own id and theme.
			if (!string.IsNullOrEmpty(LeftText))
				webForm.Append(WPB.Utils.GetDescription(this,
					string.Format("{0}_var_LeftText", InternalName), (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty), LeftText));

			webForm.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableSDT(), themeStr2, null, properties2));

			if (!string.IsNullOrEmpty(RightText))
				webForm.Append(WPB.Utils.GetDescription(this,
					string.Format("{0}_var_RightText", InternalName), (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty), RightText));

			return webForm.ToString();
		}

		// Runs after the base properties are built. The invite message and the line limit apply
		// only to editable fields, and a limit of zero or less is left out.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = InviteMessage.ParseQuotesInText();

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			// Unlike the two indexer assignments above, which overwrite, Add throws if a "title"
			// key is already in the dictionary.
			if (!string.IsNullOrEmpty(Tooltip))
				properties.Add("title", Tooltip.ParseQuotesInText());
		}
		// Attribute-section keys use the Gx prefix for size and format. Width and height are
		// included only when AutoResize is off and the value is non-empty.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			//WebForm properties;
			properties = new Dictionary<string, object>();

			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", this.GetProperty("Variable"));

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);

				if (!string.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}

			// Format is stored by enum member name. Enum.GetName yields null for a value with no
			// named member.
			properties.Add("GxFormat", Enum.GetName(typeof(Format_Enum), Format));

			ControlInfoNode controlInfo;
			// The ControlInfo child adds its properties last, after every base key is already
			// present.
			if ((controlInfo = this.GetControl("ControlInfo") as ControlInfoNode) != null)
				controlInfo.GetControlInfoProperties(properties);

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		// The grid variant uses Col-prefixed keys for read-only, auto-resize and width but a plain
		// "Height" key. It takes FieldSpecifier from GetFieldSpecifier() rather than the property,
		// adds ReturnOnClick, and writes no format entry.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", this.GetProperty("Variable"));

			if (!AutoResize)
			{
				if (!string.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);

				if (!string.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}

			// The theme is taken before ReturnOnClick and control info are added; it does not
			// depend on the dictionary.
			themeStr = Theme != null ? Theme.ToString() : string.Empty;

			properties.Add("ReturnOnClick", ReturnOnClick);

			ControlInfoNode controlInfo;
			if ((controlInfo = this.GetControl("ControlInfo") as ControlInfoNode) != null)
				controlInfo.GetControlInfoProperties(properties);
		}
		#endregion

		#region IAbstractWebFormGenerator Members
		// Branches on the parent the same way GetWebForm does, so a node under GridColumnsNode
		// never reaches the attribute-section builder.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
				return GetAbstractWebFormForGrid();

			return GetAbstractWebFormForAttributesSection();
		}

		// Reuses the attribute-section property builder but emits no left or right text.
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string themeStr;

			//Attribute area SDTVariable
			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);

			AppendAbstractSpecificProperties(properties);

			// The required class is appended regardless of Readonly, unlike the web form's
			// required marker. For example, theme "Attribute" becomes "Attribute
			// Attribute_Required", and a null theme gives " Attribute_Required" with a leading
			// space.
			themeStr = (Required ? themeStr + " Attribute_Required" : themeStr);
			// The plain Description is passed as is, with no required symbol added.
			string description = Description;

			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(
				  GetVariableSDT(),
				  themeStr,
				  description,
				  null,
				  properties
				  );
		}
		#endregion
	}
}
