/*
 * Emits generated initialization code for a web-form node bound to an SDT field, and answers
 * questions about that field's control type. AppendInitializationCode writes three parts into one
 * StringBuilder in a fixed order: visibility, then contextual help, then dynamic combo setup. The
 * visibility and help branches depend on the enclosing WebFormNode's generator type and on the
 * node's parent. Control-type checks use a ControlInfoNode child if there is one, and otherwise
 * read the ControlType and InputType properties of the KB object behind the SDT field that
 * FieldSpecifier names. GetFieldSpecifier turns that dotted path into an access expression through
 * the SDT structure.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.EventHandlers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Writer;
using Jalnora.SELDAZO.ObjectDesigner.GUI.Classes.Custom;
using LanviRa.Resources;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare named controls, variables and methods whose generated names are
    // built from the node's internal name. The keys passed to UdmGetDefaultValue below, such as
    // Variable and ContextHelpImage, appear among these declarations.
    [ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Object, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Object, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Object, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.Object, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Object, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Object, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Object, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Object, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Object, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Object, "TextBlock_var_Required_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Object, "{InternalName}_SourceDPItem", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Object, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Object, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Object, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Object, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Object, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Control, MethodVisibilityType_Enum.Object, "&{InternalName}.CreateItem", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Object, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Object, "{InternalName}_DynamicComboCategoryValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.Object, "'{InternalName}_SetValues'", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		// Writes the visibility statements first, then the contextual help, then the dynamic combo
		// setup. Each helper appends whole lines, and any of them may append nothing.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendDynamicComboboxLanviRaInitialization(sb);
		}

		// Emits a hide statement only for a hidden node whose direct parent is not a
		// GridColumnsNode. On a SearchForm generator the whole table container is hidden, unless
		// IsBCColumnRenderControl holds. In that case, as on every other generator, only the
		// variable control is hidden.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (!Visible)
			{
				if (!(Parent is GridColumnsNode))
				{
					if (this.GetParentNodeByType<WebFormNode>().GetGeneratorType() == WebFormGenerators_Enum.SearchForm)
					{
						if (!IsBCColumnRenderControl())
						{
							sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
						}
						else
						{
							sb.AppendLine($"{UdmGetDefaultValue("Variable")}.Visible = False");
						}
					}
					else
					{
						sb.AppendLine($"{UdmGetDefaultValue("Variable")}.Visible = False");
					}
				}
			}
		}

		// True when any ancestor is a grid-columns node or a free-style section node. On
		// non-SearchForm generators, help for such nodes is then not emitted by
		// AppendContextualHelpInitializationCode.
		private bool ContextHelpIsInitializedInLoadEvent() => IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();

		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Nothing is emitted for hidden nodes or for empty help text. ContextualHelpValue is
			// spliced into the generated code unquoted, as an expression.
			if (!string.IsNullOrEmpty(ContextualHelpValue) && Visible)
			{
                // Despite its name, this is true whenever the generator is not SearchForm, so the
                // branch below runs only on SearchForm.
                bool isNotBCSearchForm = this.GetParentNodeByType<WebFormNode>().GetGeneratorType() != WebFormGenerators_Enum.SearchForm;
				if (!isNotBCSearchForm)
				{
					if (Parent is GridColumnsNode)
					{
						// With a direct GridColumnsNode parent, the help goes into the column
						// title. The title is built as HTML: the description floats left, followed
						// by a help div whose title attribute holds the HTML-attribute-encoded
						// help text.
						sb.AppendLine(UdmGetDefaultValue("Variable") + ".TitleFormat = 3");
						sb.AppendLine($"{UdmGetDefaultValue("Variable")}.Title = '<div class=\"LanviRaSection_FloatLeft\">{GetDescriptionValue()}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({ContextualHelpValue}) + '\"/>'");
					}
					else
					{
						sb.AppendLine($"{UdmGetDefaultValue("ContextHelpImage")}.TooltipText = {ContextualHelpValue}");
					}
				}
				else if (!ContextHelpIsInitializedInLoadEvent())
				{
					// Outside SearchForm, help is registered through the controls list, unless an
					// enclosing grid-columns or free-style section node handles it.
					AppendContextHelpUserControlLoadCode(sb);
				}
			}
		}

		// Emits statements that build one controls-list item and add it to the form's list. The
		// item and list variable names come from the web form's ContextualHelpControlsListItem and
		// ContextualHelpControlsList properties. The item is created and filled before it is
		// added.
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormNode = this.GetParentNodeByType<WebFormNode>();
			string itemVariable = webFormNode.GetPropertyValueString("ContextualHelpControlsListItem");
			sb.AppendLine($"&{itemVariable} = new SELDAZOControlsList.ControlsListItem()");
			sb.AppendLine($"&{itemVariable}.AttachedControl = " + UdmGetDefaultValue("Variable") + ".InternalName");
			// Dynamic controls (check box lists, radio buttons and description combos) and HTML
			// controls get Position set to up; this code sets no Position for any other control.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Html))
			{
				sb.AppendLine($"&{itemVariable}.Position = " + "\"up\"");
			}
			sb.AppendLine($"&{itemVariable}.Html = {ContextualHelpValue}");
			sb.AppendLine($"&{webFormNode.GetPropertyValueString("ContextualHelpControlsList")}.Add(&{itemVariable})");
		}

		// True for check box lists and radio buttons, and for combo boxes only when their input
		// type is Descriptions. Every other control type gives false.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.CheckBoxList))
					return true;

				if (IsControlInfo(LanviRaControlType_Enum.RadioButton))
					return true;

				if (!IsControlInfo(LanviRaControlType_Enum.ComboBox))
					return false;

                // A ControlInfoNode child takes precedence over the field's own definition, the
                // same way IsControlInfo resolves the control type.
                var controlInfoNode = GetChildByType<ControlInfoNode>();
                if (controlInfoNode != null)
                    return controlInfoNode.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;

                // Without such a child, InputType is read from the KB object that the SDT field's
                // design model reference points to.
                SDT sdt = GetSDTFromReference(SDT);
                var sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)sdt.GetFieldFromPath(FieldSpecifier);

                return ((Jalnora.Common.Properties.PropertiesObject)KBObject.Get(sdt.Model, sdtItem.GetDesignModelReference().ObjectKey)).GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
			}
		}

		// Compares the field's effective control type with controlType. A ControlInfoNode child
		// decides first. Otherwise the SDT field's design model reference is looked up, and if it
		// is an Attribute or a Domain, its ControlType property is compared as an int. A field
		// with no reference, or whose reference is another kind of object, yields false.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			KBObject kb = null;
            ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();

            if (controlInfoNode != null)
                return controlInfoNode.ControlType == controlType;

            SDT sdt = GetSDTFromReference(SDT);
            var sdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)sdt.GetFieldFromPath(FieldSpecifier);

			if (sdtItem.GetDesignModelReference() != null)
				kb = KBObject.Get(sdt.Model, sdtItem.GetDesignModelReference().ObjectKey);

			// Attribute or domain
			if (kb != null)
			{
				if (kb is Jalnora.Genexus.Common.Objects.Attribute)
				{
					return (kb as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == ((int)controlType);
				}

				if (kb is Domain)
				{
					return (kb as Domain).GetPropertyValue<int>("ControlType") == ((int)controlType);
				}
			}

			return false;
		}

		// Converts the dotted FieldSpecifier into an access path through the SDT structure,
		// inserting Item(0). wherever the current level is a collection. Names match
		// case-insensitively and the first match wins; a missing name throws
		// WebPanelDesignerException. For example, take A.B where the root is not a collection and
		// A is a collection level holding the leaf B: the result is A.Item(0).B.
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference((this).SDT);
			Jalnora.Genexus.Common.Parts.SDTStructurePart structurePart = sdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
			string[] elements = FieldSpecifier.Split('.');
			StringBuilder sb = new StringBuilder();
			int capturePart = 0;
			var structureItem = structurePart.Root;
			// The walk stops as soon as the current item is no longer a level, meaning a leaf
			// field was reached, even if path elements remain.
			for (int part = 0; part < elements.Length && structureItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel; part++)
			{
                var structureLevel = structureItem as Jalnora.Genexus.Common.Parts.SDT.SDTLevel;

                string field = elements[part];

                if (part > 0)
                    sb.Append(".");

                if (structureLevel.IsCollection)
                    sb.Append("Item(0)." + field);
                else
                    sb.Append(field);

                var items = structureLevel.Items.Where(c => c.Name.EqualsIgnoreCase(field));
                if (items.Count() > 0)
                    structureItem = (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem)items.ElementAt(0);
                else
                    throw new WebPanelDesignerException(string.Format(Messages.SDT_FieldSpecifierForGridNotFound, field, sdt.Name));

                // Records the index of the last element consumed, which is compared with the path
                // length below.
                capturePart = part;
			}

			// A path that ends on a level names a compound, not a field, so there is no single
			// value to address.
			if (structureItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
				return null;

			// Only a path that is fully consumed and ends on a leaf yields a result. With A.B
			// where A is already a leaf, the loop stops after part 0, and capturePart 0 differs
			// from 1, so null is returned.
			if (capturePart == elements.Length - 1)
				return sb.ToString();

			return null;
		}

		// Method forms of the SelectedKey and ContextualHelpValue properties.
		public bool IsSelectedKey() => SelectedKey;

        public string GetContextualHelpValue() => ContextualHelpValue;
	}
}
