/*
 * Turns a designer node bound to one field of an SDT into web form markup, variable declarations
 * and default styling. GetWebForm and GetAbstractWebForm both branch on whether the parent is a
 * GridColumnsNode. Grid columns get column-style keys from GetPropertiesForGridVariable, and other
 * placements get keys from GetPropertiesForAttributesSectionVariable. Extras for each generator
 * are then added to that same dictionary before WebForm or WebLayoutHelper renders it. Every form
 * path calls GetVariableSDT, which throws unless a BaseGridNode ancestor lists this node among its
 * GridSDTVariables.
 */
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables;
using Jalnora.Udm.Framework;
using Connector;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interfaces;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The name patterns embed {InternalName}. The literal prefixes TextBlock_var_ and
	// TextBlock_var_Required_ are repeated in GenerateWebDescription, and
	// {InternalName}_var_LeftText and _RightText are repeated in GetWebForm, so a rename here must
	// be matched there.
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.AlwaysExist, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.AlwaysExist, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.AlwaysExist, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.AlwaysExist, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.AlwaysExist, "GridKey_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.AlwaysExist, "Table_Container_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.AlwaysExist, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.AlwaysExist, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AlwaysExist, "S_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.AlwaysExist, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.AlwaysExist, "SDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AlwaysExist, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
										 INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Returns a ClassType for date, datetime and checkbox or radio cases, but the plain
		// defaultTheme string otherwise, hence the object return type. The checks run in order, so
		// a DATE field shown as a checkbox still gets dateTheme. SDT must resolve to an SDT whose
		// field at FieldSpecifier is an SDTItem, since the result is cast and dereferenced
		// directly.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			Genexus.Common.Parts.SDT.SDTItem field = (Genexus.Common.Parts.SDT.SDTItem)this.GetSDTFromReference(SDT).GetField(FieldSpecifier);
			if (field.DBType == Genexus.Common.eDBType.DATE)
			{
				return new ClassType(model, dateTheme);
			}
			if (field.DBType == Genexus.Common.eDBType.DATETIME)
			{
				return new ClassType(model, dateTimeTheme);
			}
			if (this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox) || this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton))
			{
				return new ClassType(model, checkBoxTheme);
			}
			return defaultTheme;
		}

		// Checks run from most to least specific: abstract generator first, then filters, then
		// grid or multiple-selection attributes, then the transaction default. DescriptionLayout
		// "Top" adds a _Block suffix; for example, Top inside a grid's AttributesNode gives
		// TextBlock_BoxTitle_Block. The root node must be a WebFormNode, because the as-cast
		// result is dereferenced.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if ((Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
				return new ClassType(Model, "Label");

			if (this.IsInsideParentType<FiltersNode>())
				return new ClassType(Model, string.Format("TextBlock_FilterDesc{0}", DescriptionLayout == "Top" ? "_Block" : string.Empty));

			AttributesNode attNode = GetParent<AttributesNode>();
			// Only the direct parent of the nearest AttributesNode is tested, so deeper grid
			// ancestors do not select the BoxTitle theme.
			if (attNode != null && (attNode.Parent is BaseGridNode || attNode.Parent is MultipleSelectionNode))
				return new ClassType(Model, string.Format("TextBlock_BoxTitle{0}", DescriptionLayout == "Top" ? "_Block" : string.Empty));

			return new ClassType(Model, string.Format("TextBlock_TrnAttDesc{0}", DescriptionLayout == "Top" ? "_Block" : string.Empty));
		}

		// Pieces are joined with no separators. For InternalName "Age", no themes, Description
		// "Age", editable, Required and RequiredSymbol "*", the result is "TextBlock_var_AgeAge"
		// followed by "TextBlock_var_Required_Age*". The required segment is dropped when Readonly
		// is true or Required is false.
		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return String.Format("TextBlock_var_{0}", InternalName)
							+
							(DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty) + Description
							+
							(!Readonly && Required ? String.Format("TextBlock_var_Required_{0}", InternalName) + (RequiredSymbolTheme != null ? RequiredSymbolTheme.ToString() : string.Empty) + RequiredSymbol : string.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder strBuilder;
			string themeStr;
			// A grid column renders as one GridVariable call, while any other placement may
			// produce up to three lines: left text, variable and right text.
			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> gridVarProperties;
				GetPropertiesForGridVariable(out gridVarProperties, out themeStr);
				AppendWebFormSpecificProperties(gridVarProperties);
				// The column title gets " *" only for editable required fields; for example,
				// Description "Name" becomes "Name *".
				return WebForm.GridVariable(GetVariableSDT(), themeStr, String.Format("{0}{1}", Description, (!Readonly && Required) ? " *" : string.Empty), Visible, null, gridVarProperties);
			}
			else
			{
				strBuilder = new StringBuilder();
				Dictionary<string, object> properties;
				GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
				AppendWebFormSpecificProperties(properties);

				// Left and right texts are emitted only when non-empty, each on its own line
				// around the variable line, using the name pattern declared as LeftText or
				// RightText.
				if (!string.IsNullOrEmpty(LeftText))
					strBuilder.AppendLine(string.Format("{0}_var_LeftText", InternalName) + (LeftTextTheme != null ? LeftTextTheme.ToString() : string.Empty) + LeftText);

				strBuilder.AppendLine(WebForm.Variable(GetVariableSDT(), themeStr, properties: properties));

				if (!string.IsNullOrEmpty(RightText))
					strBuilder.AppendLine(string.Format("{0}_var_RightText", InternalName) + (RightTextTheme != null ? RightTextTheme.ToString() : string.Empty) + RightText);

				return strBuilder.ToString();
			}
		}

		// Shared by both GetWebForm branches after the base properties are built. Indexer
		// assignments replace any existing invitemsg or MaxTextNumberLines entry, but title uses
		// Add, which throws if a title key is already present.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

			// A MaxNumbersOfLines of zero or less adds nothing.
			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// Width and Height are written only when AutoResize is false, so an auto-resizing control
		// never carries explicit sizes. The ControlInfo child, when present, adds its properties
		// after the base keys.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", Readonly);
			properties.Add("AutoResize", AutoResize);
			properties.Add("FieldSpecifier", FieldSpecifier);
			properties.Add("ControlName", GetControlName("Variable"));
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
					properties.Add("GxWidth", Width);

				if (!String.IsNullOrEmpty(Height))
					properties.Add("GxHeight", Height);
			}

			// The format is stored as the enum's real name rather than its numeric value.
			properties.Add("GxFormat", EnumUtils.GetEnumRealName(typeof(Format_Enum), Format));

			ControlInfoNode controlInfoNode = GetChildByType("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				controlInfoNode.GetControlInfoProperties(properties);

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
		}

		// Uses Col-prefixed keys (ColReadOnly, ColAutoResize, ColWidth) and takes the field
		// specifier from GetFieldSpecifier(), while the height key stays "Height". ReturnOnClick
		// is written before the ControlInfo child adds its properties.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ColReadOnly", Readonly);
			properties.Add("ColAutoResize", AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", GetControlName("Variable"));
			if (!AutoResize)
			{
				if (!String.IsNullOrEmpty(Width))
					properties.Add("ColWidth", Width);

				if (!String.IsNullOrEmpty(Height))
					properties.Add("Height", Height);
			}

			themeStr = Theme != null ? Theme.ToString() : string.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);

			ControlInfoNode controlInfoNode = GetChildByType("ControlInfo") as ControlInfoNode;
			if (controlInfoNode != null)
				controlInfoNode.GetControlInfoProperties(properties);
		}

		// Same placement test as GetWebForm, routing to the abstract layout builders instead.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is GridColumnsNode)
				return GetAbstractWebFormForGrid();
			else
				return GetAbstractWebFormForAttributesSection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string themeStr;
			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			AppendAbstractSpecificProperties(properties);
			// Unlike the " *" description marker, this ignores Readonly; for example, theme
			// "Attribute" becomes "Attribute Attribute_Required" for a required read-only field.
			if (Required)
				themeStr = themeStr + " Attribute_Required";

			string description = Description;
			return WebLayoutHelper.Variable(GetVariableSDT(), themeStr, description, properties: properties);
		}
		
		// Uses the key inviteMessage with the raw text, where the web form path uses invitemsg
		// with quotes parsed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;

			if (!Readonly && MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = MaxNumbersOfLines;

			// The built-in label is suppressed when there is no description or when WebFormHelper
			// decides to generate the description as a separate control, so it is not shown twice.
			if (String.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";

			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!String.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
		}

		// The theme string returned by GetPropertiesForGridVariable is passed as the grid variable
		// type.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForGrid()
		{
			string gridVariableType;
			Dictionary<string, object> properties;
			GetPropertiesForGridVariable(out properties, out gridVariableType);
			// The leading space separates the responsive classes from whatever the layout helper
			// prepends.
			properties["ColumnClass"] = " " + string.Concat(WebLayoutHelper.GetResponsiveColumnClasses(false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
			properties["ColVisible"] = Visible;
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);

			if (!String.IsNullOrEmpty(Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));

			if (!String.IsNullOrEmpty(AlternateText))
				properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

			return WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), gridVariableType, String.Format("{0}{1}", Description, (!Readonly && Required) ? " *" : string.Empty), null, properties);
		}

		// Uses the same SDT field lookup as GetDefaultThemeForItem, with the same precondition on
		// SDT and FieldSpecifier.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			Genexus.Common.Parts.SDT.SDTItem field = (Genexus.Common.Parts.SDT.SDTItem)this.GetSDTFromReference(SDT).GetField(FieldSpecifier);
			var.DefineBasedOn(field);
		}

		// A lazy iterator: it yields the node itself first, then the IsVisible variable only when
		// the enclosing GridNode asks for one, and nothing runs until it is enumerated.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			yield return (FormVariable)this;
			if (this.NeedsIsVisibleVariable())
				yield return this.GetNode<IsVisibleSDTVariable>();
		}

		// Only a GridNode ancestor is consulted, not any other BaseGridNode, so outside a GridNode
		// the result is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode grid = this.GetParent<GridNode>();
			return grid != null && grid.NeedsIsVisibleVariable();
		}

		// Returns null when the nearest BaseGridNode ancestor does not list this node in
		// GridSDTVariables, even if the node sits under that grid.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			var currentNode = this.GetParent<BaseGridNode>();
			if (currentNode != null && currentNode.GridSDTVariables.Contains(this))
				return currentNode;

			return null;
		}

		// A null reference gives null, and an object that is not an SDT also gives null through
		// the as-cast.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref == null)
				return null;

			KBObject kbObject = (KBObject)objref.GetObject(Model);
			return kbObject as SDT;
		}

		// Throws a WebPanelDesignerException naming Field when GetBaseGridNodeIfInsideGrid finds
		// no owning grid; otherwise it passes that grid to the overload.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public String GetVariableSDT()
		{
			BaseDesignerNode grid = (BaseDesignerNode)this.GetBaseGridNodeIfInsideGrid();
			if (grid == null)
				throw new WebPanelDesignerException(string.Format(Messages.SDTVariableIsNotInsideGrid, this.Field));

			return GetVariableSDT(grid);
		}
	}
}
