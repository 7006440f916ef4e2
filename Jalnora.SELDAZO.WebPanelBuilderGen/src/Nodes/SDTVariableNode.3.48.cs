/*
 * Renders a designer node bound to one field of an SDT as web form markup, in both a classic form
 * (GetWebForm) and an abstract layout form (GetAbstractWebForm), and declares the form variables
 * the node needs. Both render paths branch the same way: a node whose direct designer parent is a
 * GridColumnsNode becomes a grid column, and any other node becomes an attributes-section
 * variable. Each path first builds a fresh property dictionary with a shared builder, then adds
 * path-specific keys such as invite message, line limit, tooltip and alternate text. The bound SDT
 * item is reached through GetSDTFromReference(SDT) plus FieldSpecifier.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Messages;
using Jalnora.SELDAZO.Common.Runtime.Common;
using Jalnora.SELDAZO.Common.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Several name templates match names built below, e.g. the Label template equals the
	// "TextBlock_var_" + InternalName used by GenerateWebDescription, and the Variable and
	// side-text templates mirror the other names formatted in this class.
	[ControlDef("ContextHelpImage", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
	[ControlDef("Variable", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Image, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Public, "IsVisibleSDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Returns object because results differ in type: a ClassType for date, date-time or
		// switch/checkbox cases, but the plain defaultTheme string otherwise. The base type is
		// checked first, so a DATE field shown as a checkbox still gets dateTheme.
		internal object GetDefaultThemeForItem(KBModel model, string defaultTheme, string dateTheme,
			string dateTimeTheme, string checkBoxTheme)
		{
			// The direct cast assumes SDT is set and FieldSpecifier names an SDTItem within it.
			var field = (SDTItem)this.GetSDTFromReference(this.SDT).Get(this.FieldSpecifier);
			switch (field.GetBaseType())
			{
				case eDBType.DATE:
					return new ClassType(model, dateTheme);
				case eDBType.DATETIME:
					return new ClassType(model, dateTimeTheme);
			}

			if (this.IsControlInfo(LanviRaControlType_Enum.Switch) || this.IsControlInfo(LanviRaControlType_Enum.CheckBox))
			{
				return new ClassType(model, checkBoxTheme);
			}

			return defaultTheme;
		}

		// The Classic generator check comes first, so "Label" wins over any filter or grid
		// placement; the other themes add "_Block" only when DescriptionLayout is exactly "Top",
		// e.g. a filter with "Top" yields "TextBlock_FilterDesc_Block".
		private ClassType GetDefaultDescriptionThemeValue()
		{
			if ((this.GetParentWebForm() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
				return new ClassType(this.KBModel, "Label");

			if (base.IsInsideParentType<FiltersNode>())
			{
				return new ClassType(this.KBModel, string.Format("TextBlock_FilterDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : string.Empty));
			}

			AttributesNode parent = base.GetParent<AttributesNode>();

			// Only attributes whose AttributesNode sits in a grid or multiple selection node get
			// the box-title theme; everything else falls through to the transaction-attribute
			// description theme.
			if (parent != null &&
				(parent.GetParent<BaseDesignerNode>() is BaseGridNode || parent.GetParent<BaseDesignerNode>() is MultipleSelectionNode))
				return new ClassType(this.KBModel, string.Format("TextBlock_BoxTitle{0}", this.DescriptionLayout == "Top" ? "_Block" : string.Empty));

			return new ClassType(this.KBModel, string.Format("TextBlock_TrnAttDesc{0}", this.DescriptionLayout == "Top" ? "_Block" : string.Empty));
		}

		// Emits the label, then a required-symbol component only when the node is editable and
		// required; e.g. Required true with Readonly false gives two components, while Readonly
		// true gives the label alone.
		public string GenerateWebDescription
		{
			get
			{
				return WebForm.Component(
					string.Format("TextBlock_var_{0}", this.InternalName),
					(this.DescriptionTheme != null ? this.DescriptionTheme.ToString() : String.Empty),
					this.Description) +
				((this.Readonly || !this.Required) ? string.Empty :
				WebForm.Component(
					string.Format("TextBlock_var_Required_{0}", this.InternalName),
					(this.RequiredSymbolTheme != null ? this.RequiredSymbolTheme.ToString() : String.Empty),
					this.RequiredSymbol));
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties;
			string themeStr;

			// Grid columns render as a single GridVariable whose title appends " *" for editable
			// required fields, e.g. Description "Name" becomes "Name *".
			if (this.GetParent<BaseDesignerNode>() is GridColumnsNode)
			{
				this.GetPropertiesForGridVariable(out properties, out themeStr);
				this.AppendWebFormSpecificProperties(properties);
				return WebForm.GridVariable(this.GetVariableSDT(), themeStr, string.Format("{0}{1}", this.Description, ((!this.Readonly) && (this.Required)) ? " *" : ""), this.Visible, null, properties);
			}

			Dictionary<string, object> variableProperties;
			string variableThemeStr;

			StringBuilder webForm = new StringBuilder();

			// Outside a grid, the output is left text, variable, right text concatenated in that
			// order, with each side text emitted only when it is non-empty.
			this.GetPropertiesForAttributesSectionVariable(out variableProperties, out variableThemeStr);
			this.AppendWebFormSpecificProperties(variableProperties);

			//Left Text
			if (!string.IsNullOrEmpty(this.LeftText))
				webForm.Append(WebForm.Component(
					string.Format("{0}_var_LeftText", this.InternalName),
					(this.LeftTextTheme != null ? this.LeftTextTheme.ToString() : String.Empty),
					this.LeftText));

			//Variable
			webForm.Append(WebForm.Variable(this.GetVariableSDT(),
				variableThemeStr,
				null,
				variableProperties));

			//Right Text
			if (!string.IsNullOrEmpty(this.RightText))
				webForm.Append(WebForm.Component(
					string.Format("{0}_var_RightText", this.InternalName),
					(this.RightTextTheme != null ? this.RightTextTheme.ToString() : String.Empty),
					this.RightText));
			return webForm.ToString();
		}

		// Invite message and line limit apply only to editable nodes and use the indexer, so they
		// replace an existing key; "title" uses Add, so that key must not already be in the
		// dictionary.
		private void AppendWebFormSpecificProperties(Dictionary<string, object> properties)
		{
			if (!this.Readonly && !String.IsNullOrEmpty(this.InviteMessage))
				properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);
			if (!this.Readonly && this.MaxNumbersOfLines > 0)
				properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;
			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));
		}

		// Width and height are emitted only when AutoResize is off and the value is non-empty;
		// Format is written as its type-converter string, and ControlInfo child properties are
		// merged after the base keys.
		private void GetPropertiesForAttributesSectionVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ReadOnly", this.Readonly);
			properties.Add("AutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", this.FieldSpecifier);
			properties.Add("ControlName", this.TrueNodeInnerName("Variable"));

			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("GxWidth", this.Width);

				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("GxHeight", this.Height);
			}

			properties.Add("GxFormat", TypeDescriptor.GetConverter(typeof(Format_Enum)).ConvertToString(this.Format));

			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = (this.GetChildByType("ControlInfo") as ControlInfoNode)) != null)
				controlInfoNode.GetControlInfoProperties(properties);

			// A missing Theme yields an empty string instead of null, which the render calls
			// receive as the theme.
			themeStr = this.Theme != null ? this.Theme.ToString() : String.Empty;
		}

		// Mirrors the attributes-section builder with column-prefixed keys, except that height is
		// written as "Height"; it uses GetFieldSpecifier() rather than the FieldSpecifier property
		// and also records ReturnOnClick.
		private void GetPropertiesForGridVariable(out Dictionary<string, object> properties, out string themeStr)
		{
			properties = new Dictionary<string, object>();

			properties.Add("ColReadOnly", this.Readonly);
			properties.Add("ColAutoResize", this.AutoResize);
			properties.Add("FieldSpecifier", this.GetFieldSpecifier());
			properties.Add("ControlName", this.TrueNodeInnerName("Variable"));

			if (!this.AutoResize)
			{
				if (!String.IsNullOrEmpty(this.Width))
					properties.Add("ColWidth", this.Width);

				if (!String.IsNullOrEmpty(this.Height))
					properties.Add("Height", this.Height);
			}

			themeStr = this.Theme != null ? this.Theme.ToString() : String.Empty;
			properties.Add("ReturnOnClick", this.ReturnOnClick);

			ControlInfoNode controlInfoNode;
			if ((controlInfoNode = (this.GetChildByType("ControlInfo") as ControlInfoNode)) != null)
				controlInfoNode.GetControlInfoProperties(properties);
		}

		// Uses the same GridColumnsNode test as GetWebForm so both renderers agree on which nodes
		// are grid columns.
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (GetParent<BaseDesignerNode>() is GridColumnsNode)
				return GetAbstractWebFormForGrid();

			return GetAbstractWebFormForAttributesSection();
		}

		private string GetAbstractWebFormForAttributesSection()
		{
			Dictionary<string, object> properties;
			string theme, labelVar;

			this.GetPropertiesForAttributesSectionVariable(out properties, out theme);
			this.AppendAbstractSpecificProperties(properties);

			// The required class depends on Required alone, unlike the " *" title, which also
			// needs the node to be editable; e.g. theme "Attribute" with Required true becomes
			// "Attribute Attribute_Required".
			theme = $"{theme}{(Required ? " Attribute_Required" : "")}";
			labelVar = this.Description;

			return WebLayoutHelper.Variable(this.GetVariableSDT(), theme, labelVar, null, properties);
		}

        // The abstract form stores the invite message under "inviteMessage" without quote parsing,
        // whereas the classic and grid paths use "invitemsg" with parsed quotes.
        private void AppendAbstractSpecificProperties(Dictionary<string, object> properties)
        {
            if (!this.Readonly && !String.IsNullOrEmpty(this.InviteMessage))
                properties["inviteMessage"] = this.InviteMessage;

            if (!this.Readonly && this.MaxNumbersOfLines > 0)
                properties["MaxTextNumberLines"] = this.MaxNumbersOfLines;

			// The built-in label is suppressed when there is no description or when WebFormHelper
			// decides the description is rendered separately.
			if (string.IsNullOrEmpty(Description) || WebFormHelper.ShouldGenerateSeparateDescription(this))
				properties["labelPosition"] = "None";		

            if (!string.IsNullOrEmpty(this.Tooltip))
                properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!String.IsNullOrEmpty(this.AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);
        }

        private string GetAbstractWebFormForGrid()
		{
			Dictionary<string, object> properties;
			string theme;
			this.GetPropertiesForGridVariable(out properties, out theme);

			// The responsive classes are joined with spaces and prefixed with one leading space;
			// visibility travels as ColVisible here instead of the separate argument used by the
			// classic grid path.
			properties["ColumnClass"] = " " + String.Join(" ", WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge));
			properties["ColVisible"] = this.Visible;

            if (!String.IsNullOrEmpty(this.InviteMessage) && !this.Readonly)
                properties["invitemsg"] = WebLayoutHelper.ParseQuotesInText(this.InviteMessage);

			if (!string.IsNullOrEmpty(this.Tooltip))
				properties.Add("title", WebLayoutHelper.ParseQuotesInText(this.Tooltip));

            if (!String.IsNullOrEmpty(this.AlternateText))
                properties["alt"] = WebLayoutHelper.ParseQuotesInText(this.AlternateText);

			// The column title gets the same " *" rule as the classic grid path.
			return WebLayoutHelper.SimpleGridVariable(this.GetVariableSDT(), theme, string.Format("{0}{1}", this.Description, ((!this.Readonly) && (this.Required)) ? " *" : ""), null, properties);
        }

		public void DefineVariableBasedOnSDTITem(Variable var)
		{
			// Uses the same SDT lookup and cast as GetDefaultThemeForItem, so the same
			// preconditions on SDT and FieldSpecifier apply.
			var dataItem = (SDTItem)this.GetSDTFromReference(this.SDT).Get(this.FieldSpecifier);
			var.DefineBasedOnSDTItem(dataItem);
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// Runs as an iterator, so these checks happen only when enumeration starts; nothing is
			// produced unless base generation is on and the part is in Definition mode.
			if (!this.BaseVariableGeneration() || varParts.GenerationBehavior != VariablesGenerationBehavior.Definition)
				yield break;

			// The grid key variable is typed by the bound SDT's full name and is produced whenever
			// generation proceeds.
			yield return new FormVariable()
			{
				VariableSignature = this.GridKeySDT,
				Description = Resources.GridKeySDTDescription,
				Type = new ClassType(this.KBModel, this.SDT.FullName)
			};

			//We generate this variable only when the Grid is Simple, because if its inside 
			//of a Responsive Table, this functionality is not enabled, but we must know if
			//the node is visible
			if (this.NeedsIsVisibleVariable())
				yield return new FormVariable()
				{
					VariableSignature = this.IsVisibleSDTVariable,
					Description = Resources.IsVisibleSDTVariableDescription,
					Type = new ClassType(this.KBModel, KBObjectReference.FromDescriptor(KBObject.Get(this.KBModel, 93485)).FullName),
					IsCollection = false,
					IsCollectionSpecified = true,
					IsShared = false,
					IsSharedSpecified = true
				};
		}

		/// <summary>
		/// Determines if we need the is visible variable
		/// </summary>
		/// <returns></returns>
		private bool NeedsIsVisibleVariable()
		{
			// The visibility variable is needed only for a simple GridNode that has runtime column
			// selection; any other ancestor or grid kind yields false.
			GridNode gridNode;
			if ((gridNode = this.GetParent<GridNode>()) != null && gridNode.IsSimpleGrid())
				return gridNode.HasRuntimeColumnSelection();

			return false;
		}

		/// <summary>
		/// Gets the Grid node, if the SDTVariable is inside the grid
		/// </summary>
		/// <returns>BaseGridNode</returns>
		public BaseGridNode GetBaseGridNodeIfInsideGrid()
		{
			// Having a BaseGridNode ancestor is not enough; the grid must also list this node
			// among its GridSDTVariables, otherwise null is returned.
			BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();
			if (baseGridNode != null && baseGridNode.GridSDTVariables.Contains(this))
				return baseGridNode;

			return null;
		}

		/// <summary>
		/// Get the SDT object defined in the reference
		/// </summary>
		/// <param name="objref">Reference of the SDT object</param>
		/// <returns>The SDT object</returns>
		public SDT GetSDTFromReference(KBObjectReference objref)
		{
			// A null reference returns null, and so does an object that is not an SDT, because of
			// the "as" cast.
			if (objref != null)
			{
				var sdt = objref.Get(this.KBModel) as SDT;
				return sdt;
			}
			return null;
		}

		/// <summary>
		/// Returns the SDTVariable representation 
		/// </summary>
		public string GetVariableSDT()
		{
			// Having no variables node is reported as a WebPanelDesignerException formatted with
			// Field; otherwise the work goes to the overload that takes the variables node.
			BaseDesignerNode variablesNode = (BaseDesignerNode)this.GetVariablesNode();
			if (variablesNode == null)
			{
				throw new WebPanelDesignerException(string.Format(Resources.WebFormHelperException, this.Field));
			}
			return GetVariableSDT(variablesNode);
		}
	}
}
