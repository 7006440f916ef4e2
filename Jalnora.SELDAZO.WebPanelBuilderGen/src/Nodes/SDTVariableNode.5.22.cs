/*
 * Describes an SDT-field variable node in the web panel designer, whose attributes declare the
 * controls, variables and methods tied to each node through name templates built around
 * {InternalName}. The code shown writes contextual-help initialization lines into a StringBuilder,
 * choosing the form of those lines from the ancestor web form's generator type and from whether
 * the parent is a grid columns node. A control type set on a ControlInfoNode child takes
 * precedence; otherwise the type comes from the ControlType property of the attribute or domain
 * that the SDT field is based on. GetFieldSpecifier walks the SDT structure along the dotted field
 * path and inserts Item(0) at each collection level.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Runtime.CompilerServices;

	using Jalnora.SELDAZO.Common;
	using Artech.Common.Helpers.Structure;
	using Artech.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

	// Each declaration pairs a logical name, used with GetVariableName such as "Variable" or
	// "ContextHelpImage", with a naming template containing {InternalName}.
	[ControlDef("RightText", ControlType_Enum.GridLabel, ControlVisibilityType_Enum.Output, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.GridLabel, ControlVisibilityType_Enum.Output, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.GridLabel, ControlVisibilityType_Enum.Output, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.GridLabel, ControlVisibilityType_Enum.Output, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.GridLabel, ControlVisibilityType_Enum.Output, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.GridLabel, ControlVisibilityType_Enum.Output, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.GridLabel, ControlVisibilityType_Enum.Output, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.GridLabel, ControlVisibilityType_Enum.Output, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.GridLabel, ControlVisibilityType_Enum.Output, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.GridLabel, ControlVisibilityType_Enum.Output, "TextBlock_var_Required_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
	InternalNameVisible = false,
	InternalNameDescription = "Name",
	CaptionProperties = "SDT:Field")]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Output, "{InternalName}_SourceDPItem", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Output, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Output, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Output, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Output, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Output, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.CallExtern, MethodVisibilityType_Enum.Output, "&{InternalName}.CreateItem", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Output, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Output, "{InternalName}_DynamicComboCategoryValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Definition, MethodVisibilityType_Enum.Output, "'{InternalName}_SetValues'", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
	#pragma warning disable 109

		#region Private Methods

		// Writes nothing when there is no help text or the node is not visible; otherwise the
		// generator type picks between Native_X title or tooltip code and the Dotnet user-control
		// code.
		[MethodImpl(MethodImplOptions.NoInlining)] 
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (String.IsNullOrEmpty(this.ContextualHelpValue))
				return;

			if (!Visible)
				return;

			WebFormNode webForm = GetFirstAncestor<WebFormNode>();

			Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum webFormGenerator = webForm.WebFormGeneratorType;

			if (webFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Native_X)
			{
				// Inside a grid the help cannot sit next to the cell, so it goes into the column
				// title: the description floats left, and a help div carries the help text,
				// encoded with LanviRaEncodeForHtmlAttribute, in its title attribute.
				if (GetParent() is GridColumnsNode)
				{
					// Set Context Help for this variable
					sb.AppendLine(String.Concat(this.GetVariableName("Variable"), ".TitleFormat = 3"));
					sb.AppendLine(String.Concat(this.GetVariableName("Variable"), ".Title = '<div class=\"LanviRaSection_FloatLeft\">", this.GetDescriptionValue(), "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(", this.ContextualHelpValue, ") + '\"/>'"));
				}
				else
				{
					// Outside a grid, the help text becomes the tooltip of the node's
					// ContextHelpImage control. It is appended without quotes, so
					// ContextualHelpValue is written as an expression in the generated code.
					sb.AppendLine(String.Concat(this.GetVariableName("ContextHelpImage"), ".TooltipText = ", this.ContextualHelpValue));
				}
			}
			else
			{
				// Generators other than Native_X emit nothing here when the help is set up in the
				// load event, and only Dotnet gets any code at all.
				if (ContextHelpIsInitializedInLoadEvent())
					return;

				if (webFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Dotnet)
					AppendContextHelpUserControlLoadCode(sb);
			}
		}


		// Builds one item for the web form's contextual-help list. The item variable belongs to
		// the web form and is reused by every node, so it is re-created first, then filled, and
		// only then added to the list.
		[MethodImpl(MethodImplOptions.NoInlining)] 
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webForm;
			string sdtCtrVariableName;

			webForm = this.GetFirstAncestor<WebFormNode>();

			sdtCtrVariableName = webForm.GetVariableName("ContextualHelpControlsListItem");
			sb.AppendLine(string.Concat("&", sdtCtrVariableName, " = new SELDAZOControlsList.ControlsListItem()"));
			sb.AppendLine(string.Concat(new string[] { "&", sdtCtrVariableName, ".AttachedControl = ", this.GetVariableName("Variable"), ".InternalName" }));

			// Dynamic controls show their help above the control
			if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.SDTLABEL))
			{
				// Dynamic controls and SDT labels get "up" so their help is shown above the
				// control.
				sb.AppendLine("&" + sdtCtrVariableName + ".Position = \"up\"");
			}

			// The help value is inserted unquoted, the same as in the Native_X tooltip branch.
			sb.AppendLine(string.Concat("&", sdtCtrVariableName, ".Html = ", this.ContextualHelpValue));

			// And add the generated item to the context help UC collection
			sb.AppendLine(string.Concat(new string[] { "&", webForm.GetVariableName("ContextualHelpControlsList"), ".Add(&", sdtCtrVariableName, ")" }));
		}
		#endregion

		#region Control Info

		// True for DynamicComboBox and ImageWithPopup. A ForeignKey counts only when its input
		// type is Descriptions, which is read from the ControlInfoNode child if there is one,
		// otherwise from the based-on object's InputType property.
		internal bool IsDynamicControlInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)] 
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.DynamicComboBox) || IsControlInfo(LanviRaControlType_Enum.ImageWithPopup))
					return true;

				if (!IsControlInfo(LanviRaControlType_Enum.ForeignKey))
					return false;

				ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
				if (controlInfoNode != null)
					return controlInfoNode.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;

				// else...
				SDTItem field = GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier);
				// This branch runs only when IsControlInfo(ForeignKey) was true without a
				// ControlInfoNode, which required BasedOn to resolve to an attribute or domain.
				KBObject basedOnObject = KBObject.Model.Objects.Get(field.BasedOn.Key);
				return basedOnObject.GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
			}
		}

		#endregion

#region Private Members

		// Returns false when the field has no BasedOn, when the key resolves to no object, or when
		// the object is neither an Attribute nor a Domain.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				return controlInfoNode.ControlType == controlType;

			// else...
			SDTItem field = GetSDTFromReference(SDT).GetSDTItem(FieldSpecifier);
			if (field.BasedOn == null)
				return false;

			KBObject tmpKbObject = KBObject.Model.Objects.Get(field.BasedOn.Key);
			if (tmpKbObject == null)
				return false;

			// check if the attribute has ControlType PROPERTY setted...
			if (tmpKbObject is Jalnora.Genexus.Common.Objects.Attribute)
				return (tmpKbObject as Jalnora.Genexus.Common.Objects.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
			
			// check if the domain of the attribute has ControlType PROPERTY setted...
			if (tmpKbObject is Jalnora.Genexus.Common.Objects.Domain)
				return (tmpKbObject as Jalnora.Genexus.Common.Objects.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;

			// else...
			return false;
		}

		// Example: with FieldSpecifier "Customer.Name", a non-collection root, and Customer a
		// collection level holding Name, pass 0 appends "Customer", and pass 1 appends
		// ".Item(0).Name", giving "Customer.Item(0).Name".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
			string[] structureItems = FieldSpecifier.Split('.');

			StringBuilder structureItemsBuilder = new StringBuilder();

			int lastFound = 0;
			ISDTStructureItem item = structurePart.Root;
			int count = 0;
			// The loop stops once every path segment is used or once it reaches a non-level item,
			// which is a leaf.
			while (count < structureItems.Length && item is SDTLevel)
			{
				SDTLevel level = item as SDTLevel;
				string fieldName = structureItems[count];
				if (count > 0)
					structureItemsBuilder.Append(".");
				if (level.IsCollection)
					structureItemsBuilder.Append("Item(0)." + fieldName);
				else
					structureItemsBuilder.Append(fieldName);

				// Names are matched case-insensitively and the first match is taken. A segment
				// that matches nothing throws a WebPanelDesignerException built from the
				// IncorrectKey message.
				IEnumerable<IStructureItem> matchingItems = level.Items.Where<IStructureItem>(i => i.Name.Equals(fieldName, StringComparison.OrdinalIgnoreCase));
				if (matchingItems.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Jalnora.Genexus.Common.Resources.ErrorMessages.GetString("IncorrectKey"), fieldName, sdt.Name));
				}

				item = (ISDTStructureItem)matchingItems.ElementAt(0);
				lastFound = count;
				count++;
			}

			// A path that ends on a level rather than on a leaf field yields null.
			if (item is SDTLevel)
				return null;

			// If a leaf is reached before the path ends, as with "Name.Extra", lastFound stays
			// below Length - 1 and the result is null.
			if (lastFound == structureItems.Length - 1)
				return structureItemsBuilder.ToString();

			return null;
		}
		#endregion

		// Reports the SelectedKey property through a method.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		// Returns the raw help expression, the same value the code generation above appends.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}
	}
}
