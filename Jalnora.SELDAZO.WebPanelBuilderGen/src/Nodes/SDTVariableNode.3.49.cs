/*
 * Produces the classic web form markup, the abstract web form markup and the variable declarations
 * for a designer node that shows one field of a referenced SDT. GetWebForm and GetAbstractWebForm
 * both check whether the parent is a GridColumnsNode and pick a grid or attributes-section path.
 * On either path a property dictionary is first built by a shared helper and then extended with
 * form-specific entries before it is passed to WebForm or WebLayoutHelper. Default themes come
 * from the SDT item's type, the chosen control type and the kind of node that contains this one.
 * GetVariables yields the variables the panel has to declare for this node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelGenerators;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HasReference, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HasReference, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HasReference, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.HasReference, "GridKey_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Any, ControlVisibilityType_Enum.HasReference, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Any, ControlVisibilityType_Enum.HasReference, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Any, ControlVisibilityType_Enum.HasReference, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Any, ControlVisibilityType_Enum.HasReference, "{InternalName}_var_RightText", true)]
	[ControlDef("Variable", ControlType_Enum.Any, ControlVisibilityType_Enum.HasReference, "SDTVar_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Any, ControlVisibilityType_Enum.HasReference, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Any, ControlVisibilityType_Enum.HasReference, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Any, ControlVisibilityType_Enum.HasReference, "RunTimeSelector_TextBlock_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{

		// Looks up the SDT item named by FieldSpecifier and checks the conditions in a fixed
		// order: date, then date-time, then check box, then radio button. Because type is checked
		// first, a DATE field shown as a check box still gets dateTheme. If no condition matches,
		// defaultTheme is returned as a plain string rather than wrapped in a ClassType, which is
		// why the return type is object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme, string dateTimeTheme, string checkBoxTheme)
		{
			SDTItem field;
			// Precondition: the referenced SDT must contain an item named FieldSpecifier whose
			// runtime type is SDTItem, otherwise the cast throws.
			field = (SDTItem)GetSDTFromReference(this.SDT).Structure.GetItemByName(this.FieldSpecifier);
			if (field.Type == eDBType.DATE)
			{
				return new ClassType(model, dateTheme);
			}
			else if (field.Type == eDBType.DATE_TIME)
			{
				return new ClassType(model, dateTimeTheme);
			}
			else if (this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.CheckBox))
			{
				return new ClassType(model, checkBoxTheme);
			}
			else if (this.IsControlInfo(ControlInfoNode.LanviRaControlType_Enum.RadioButton))
			{
				return new ClassType(model, checkBoxTheme);
			}
			return defaultTheme;
		}

		// V20 web forms always use the "Label" class. Otherwise the class depends on the
		// container, and a DescriptionLayout of "Top" appends "_Block". For example, inside a
		// FiltersNode with layout "Top" the result is "TextBlock_FilterDesc_Block", and with any
		// other layout it is "TextBlock_FilterDesc".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ClassType GetDefaultDescriptionThemeValue()
		{
			AttributesNode attributesNode;
			if (this.GetWebForm() == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.V20)
			{
				return new ClassType(this.Model, "Label");
			}

			if (this.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(this.Model, String.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}

			// When there is no AttributesNode ancestor, neither type test matches and the
			// attribute-description class is used.
			attributesNode = this.GetParent<AttributesNode>();
			if (attributesNode is MultipleSelectionNode)
			{
				return new ClassType(this.Model, String.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			if (attributesNode is BaseGridNode)
			{
				return new ClassType(this.Model, String.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
			}
			return new ClassType(this.Model, String.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : ""));
		}

		// Concatenates a label for the description with a second label for the required symbol.
		// The second label is added only when the field is editable and required. A null theme
		// becomes an empty class string instead of throwing.
		public string GenerateWebDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return WebLayoutHelper.Label(String.Format("TextBlock_var_{0}", this.BaseName), this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : String.Empty, this.Description) +
					(!this.Readonly && this.Required ?
						WebLayoutHelper.Label(String.Format("TextBlock_var_Required_{0}", this.BaseName), this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : String.Empty, this.RequiredSymbol) :
						String.Empty);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> gridProperties;
			string gridTheme;
			StringBuilder stringBuilder;
			Dictionary<string, object> properties;
			string themeStr;

			// Grid columns take a separate path. The column title gets a " *" suffix only when the
			// field is editable and required, so "Name" becomes "Name *".
			if (this.GetParent() is GridColumnsNode)
			{
				GetPropertiesForGridVariable(out gridProperties, out gridTheme);
				AppendWebFormSpecificProperties(gridProperties);

				return WebForm.GridVariable(this.GetVariableSDT(),
                    gridTheme,
					String.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""),
					this.Visible, 
					null, //no support for control info right now
					gridProperties);
			}

			// Outside a grid, the output is the left text label, then the variable, then the right
			// text label. An empty or null left or right text produces no label at all.
			stringBuilder = new StringBuilder();
			if (!String.IsNullOrEmpty(this.LeftText))
			{
				stringBuilder.Append(WebLayoutHelper.Label(
									String.Format("{0}_var_LeftText", this.BaseName),
									this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : String.Empty, 
									this.LeftText));
			}

			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);
			// The form-specific entries must be added after the base dictionary is built, because
			// they are meant to land in the same dictionary that is handed to WebForm.Variable.
			AppendWebFormSpecificProperties(properties);
			stringBuilder.Append(WebForm.Variable(
									this.GetVariableSDT(), 
									themeStr,
									null, //no support for control info right now 
									properties));
		
			if (!String.IsNullOrEmpty(this.RightText))
			{
				stringBuilder.Append(WebLayoutHelper.Label(
									String.Format("{0}_var_RightText", this.BaseName),
									this.RightTextTheme != null ? this.RightTextTheme.ToString() : String.Empty, 
									this.RightText));
			}

			return stringBuilder.ToString();
		}

		// The invite message and the line limit are skipped for read-only fields. A
		// MaxNumbersOfLines of zero or less adds nothing. These two entries use the indexer and so
		// overwrite any existing key, while "title" uses Add, which throws ArgumentException if
		// "title" is already present.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
		}

		// Width and height are emitted only when AutoResize is off, so with AutoResize on, any
		// values set for them are ignored. Format is written through the enum's TypeConverter, so
		// the entry holds its string name. When the ControlInfo property is a ControlInfoNode, it
		// adds its own entries to this same dictionary.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();
			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", this.FieldSpecifier);
			properties.Add("ControlName", this.GetControlName("Variable"));
			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("GxWidth", this.Width);
				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("GxHeight", this.Height);
			}
			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(this.Format));
			ControlInfoNode ci;
			if ((ci = this.GetProperty("ControlInfo") as ControlInfoNode) != null)
				ci.GetControlInfoProperties(properties);

			themeStr = Theme != null ? Theme.ToString() : String.Empty;
		}

		// This is the grid counterpart of the attributes-section builder. Most keys carry a "Col"
		// prefix, but height is still written as "Height". The field specifier comes from
		// GetFieldSpecifier() rather than the raw FieldSpecifier property, and ReturnOnClick is
		// added only here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			ControlInfoNode ci;

			properties = new Dictionary<string, object>();
			
			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", GetFieldSpecifier());
			properties.Add("ControlName", this.GetControlName("Variable"));

			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("ColWidth", this.Width);
				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("Height", this.Height);
			}

			themeStr = Theme != null ? Theme.ToString() : String.Empty;
			properties.Add("ReturnOnClick", ReturnOnClick);

			if ((ci = this.GetProperty("ControlInfo") as ControlInfoNode) != null)
				ci.GetControlInfoProperties(properties);
		}

		// Uses the same GridColumnsNode test as GetWebForm, so both outputs always pick matching
		// grid or non-grid shapes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.GetParent() is GridColumnsNode)
				return GetAbstractWebFormForGrid();

			return GetAbstractWebFormForAttributesSection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string themeStr;

			GetPropertiesForAttributesSectionVariable(out properties, out themeStr);

			// The required class is added even when the field is read-only, unlike the " *" suffix
			// used for grid titles. If the theme is empty, the result is " Attribute_Required"
			// with a leading space.
			if (Required)
				themeStr += " Attribute_Required";
            string label = Description;

			AppendAbstractSpecificProperties(properties);
            return WebLayoutHelper.Variable(GetVariableSDT(), themeStr, label, properties: properties);
		}

		// The abstract form uses the key "inviteMessage" and stores the raw text, while the
		// classic form uses "invitemsg" with quotes parsed. The label is hidden through
		// labelPosition "None" when the description is empty or is generated as a separate
		// control.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
		{
			if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
				properties["inviteMessage"] = InviteMessage;
            if (!Readonly && MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = MaxNumbersOfLines;
            if (String.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
                properties["labelPosition"] = "None";
            if (!String.IsNullOrEmpty(Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!String.IsNullOrEmpty(AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> gridProperties;
			string gridTheme;

			this.GetPropertiesForGridVariable(out gridProperties, out gridTheme);

			// The leading space separates these responsive classes from whatever the renderer puts
			// before them. The classes are derived from the four ShowIn size flags.
			gridProperties["ColumnClass"] = " " + WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            // Visibility is written as a column property here, while the classic grid path passes
            // Visible as a separate argument.
            gridProperties["ColVisible"] = this.Visible;

            if (!Readonly && !String.IsNullOrEmpty(InviteMessage))
                gridProperties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(InviteMessage);
            if (!String.IsNullOrEmpty(Tooltip))
                gridProperties.Add("title", WebLayoutHelper.ParseQuotesInText(Tooltip));
            if (!String.IsNullOrEmpty(AlternateText))
                gridProperties["alt"] = WebLayoutHelper.ParseQuotesInText(AlternateText);

			return WebLayoutHelper.SimpleGridVariable(this.GetVariableSDT(),
					gridTheme,
					String.Format("{0}{1}", Description, !Readonly && Required ? " *" : ""),
					properties: gridProperties);
		}

		// Uses the same item lookup as GetDefaultThemeForItem, so the same precondition on
		// FieldSpecifier applies.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			SDTItem sdtItem = (SDTItem)GetSDTFromReference(this.SDT).Structure.GetItemByName(this.FieldSpecifier);
			var.DefineBasedOnSDTItem(sdtItem);
		}

		// This is a lazy iterator, so nothing runs until it is enumerated. The field's own
		// variable is always yielded first. The selection-summary variable is yielded only when
		// SelectionSummary is explicitly true, and a null value counts as false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
            yield return new FormVariable(this.Description,
                this.GetVariableSDT(),
                UpdateMode: UpdateBehavior_Enum.Never,
                Visible: this.Visible);
                
          if (this.SelectionSummary.HasValue && this.SelectionSummary.Value)
					yield return new FormVariable(DescriptionHelper.GetLabel("1135"),
						CommonUI.SelectionSummaryVariableFmt.FormatWith(BaseName),
						UpdateMode: UpdateBehavior_Enum.Never,
                        TipoDataChSelectionSummary: true);

				// The grid-key check runs whether or not a selection summary was yielded. The grid
				// node is null when this node is not one of its grid's SDT variables. When
				// IsKeyForRow is true, the node must actually be a GridNode for the cast to
				// succeed.
				BaseGridNode bgn = this.GetBaseGridNodeIfInsideGrid();

				if (this.IsKeyForRow(bgn))
					yield return new FormVariable(DescriptionHelper.GetLabel("695"),
						CommonUI.GridKeySDTFmt.FormatWith(BaseName),
						UpdateMode: CommonUI.GetUpdateBehaviorForVariable(IsRowInitializationVariable((GridNode)bgn)));
		}

		// An IsVisible variable is needed only when some GridNode ancestor exists and has server
		// events. Outside any grid, the result is false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool NeedsIsVisibleVariable()
		{
			GridNode gridParent;
			gridParent = this.GetParent<GridNode>();
			return gridParent != null && gridParent.HasServerEvents;
		}

		
		// The nearest BaseGridNode ancestor counts only if it lists this node in its
		// GridSDTVariables. A node that sits under a grid but is not registered there gets null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			BaseGridNode parent = this.GetParent<BaseGridNode>();

			if (parent != null && parent.GridSDTVariables.Contains(this))
				return parent;

			return null;
		}

		// Returns null in three cases: the reference is null, the model has no object for it, or
		// the object is not an SDT.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject o = objref.GetKBObject(this.Model);
				if (o != null)
				{
					if (o is SDT)
					{
						return o as SDT;
					}
				}
			}
			return null;
		}

        // Throws a WebPanelDesignerException that names the field when the node has no parent.
        // Otherwise it delegates to the overload that takes the parent, and the parent must be a
        // BaseDesignerNode for the cast to succeed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVariableSDT()
        {
            BaseDesignerNode parent = (BaseDesignerNode)this.GetParent();
            if (parent == null)
                throw new WebPanelDesignerException(NodeMessages.SDTVarParentIsNull.FormatWith(this.Field));

            return this.GetVariableSDT(parent);
        }
    }
}
