/*
 * Builds the generated event source text for an SDT-based variable node by appending statements to
 * a caller's StringBuilder, covering hiding, contextual help and dynamic combo setup.
 * AppendInitializationCode is the entry point and runs the visibility, contextual help and dynamic
 * combo steps in that order. The contextual help steps branch on the generator type of the root
 * WebFormNode. Inside a WebForm, help text goes into the control's title or tooltip. Inside a
 * UserControl, it becomes an entry in a form-wide controls list. Control-type checks prefer a
 * ControlInfoNode child and otherwise read the ControlType property of the attribute or domain
 * that the SDT item is based on.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using static Jalnora.SELDAZO.WebPanelBuilderGen.WPBResources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control names declared here, such as Variable, ContextHelpImage and TableContainer, are
	// the same strings that the methods below pass to GetPropertyValue.
	[ControlDef("TableContainer", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RightText", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Method, MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'", true)]
	[ControlDef("Variable", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[ControlDef("LeftText", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.Block, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region Contextual Help

		// Unlike AppendContextualHelpInitializationCode, this checks neither Visible nor the
		// parent type, so any node with help text in a UserControl gets a controls-list entry.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			// A null or empty help value means there is nothing to attach.
			if (String.IsNullOrEmpty(ContextualHelpValue))
			{
				return;
			}
			if ((Instance.Root as WebFormNode).WebFormGeneratorType() == WebFormGenerators_Enum.UserControl)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// The order of these calls is the order in which their statements appear in the generated
		// code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendDynamicComboboxLanviRaInitialization(sb);
		}

		// Only nodes that are not visible produce a statement; visible nodes return with nothing
		// appended.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (Visible)
			{
				return;
			}

			// A node whose direct parent is a GridColumnsNode gets no hide statement here.
			if (this.GetParent() is GridColumnsNode)
			{
				return;
			}

			// In a WebForm, a node inside a grid hides its own variable control, while a node
			// elsewhere hides its whole table container.
			if ((Instance.Root as WebFormNode).WebFormGeneratorType() == WebFormGenerators_Enum.WebForm)
			{
				if (this.IsInsideGrid())
				{
					sb.AppendLine(string.Concat(this.GetPropertyValue("Variable"), ".Visible = False"));
				}
				else
				{
					sb.AppendLine(string.Concat(GetTableContainerControlName(), ".Visible = False"));
				}
				return;
			}

			// For every generator type other than WebForm, the variable control itself is hidden.
			sb.AppendLine(string.Concat(this.GetPropertyValue("Variable"), ".Visible = False"));
		}

		// Checks any ancestor, not just the direct parent, so a node nested anywhere under grid
		// columns or a free-style section counts.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Help is emitted only when there is help text and the node is visible.
			if (String.IsNullOrEmpty(ContextualHelpValue))
				return;
			if (!this.Visible)
				return;
			WebFormGenerators_Enum webFormGeneratorType = (Instance.Root as WebFormNode).WebFormGeneratorType();

			// A WebForm grid column puts the description and a help marker into its column title
			// as HTML. The help text is passed through LanviRaEncodeForHtmlAttribute.Udp in the
			// generated code, because ContextualHelpValue is spliced in as an expression and not
			// as a quoted literal.
			if (webFormGeneratorType == WebFormGenerators_Enum.WebForm)
			{
				if (this.GetParent() is GridColumnsNode)
				{
					sb.AppendLine(string.Concat(this.GetPropertyValue("Variable"), ".TitleFormat = 3"));
					sb.AppendLine(string.Concat((string)this.GetPropertyValue("Variable"), ".Title = '<div class=\"LanviRaSection_FloatLeft\">", GetDescriptionValue(), "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(", ContextualHelpValue, ") + '\"/>'"));
				}
				else
				{
					// Other WebForm variables put the help text into the tooltip of their help
					// image control.
					sb.AppendLine(string.Concat(this.GetPropertyValue("ContextHelpImage"), ".TooltipText = ", ContextualHelpValue));
				}
				return;
			}

			// Outside WebForm, nodes under grid columns or a free-style section are skipped here
			// and left to the load-event variant.
			if (ContextHelpIsInitializedInLoadEvent())
			{
				return;
			}

			// Generator types other than WebForm and UserControl emit nothing.
			if (webFormGeneratorType == WebFormGenerators_Enum.UserControl)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// The item and list variable names come from properties of the root WebFormNode, so every
		// node reuses the same item variable. Each call re-creates it with new before filling it
		// and adding it. For example, with item name Item the first line is "&Item = new
		// SELDAZOControlsList.ControlsListItem()".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormNode = (Instance.Root) as WebFormNode;
			string itemName = (string)webFormNode.GetPropertyValue("ContextualHelpControlsListItem");

			sb.AppendLine(string.Concat("&", itemName, " = new SELDAZOControlsList.ControlsListItem()"));
			sb.AppendLine(string.Concat("&", itemName, ".AttachedControl = ", (string)this.GetPropertyValue("Variable"), ".InternalName"));
			// Position is set to "up" only for dynamically loaded controls and Edit controls;
			// other controls leave it unset.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Edit))
			{
				sb.AppendLine(string.Concat("&", itemName, ".Position = \"up\""));
			}
			sb.AppendLine(string.Concat("&", itemName, ".Html = ", ContextualHelpValue));
			sb.AppendLine(string.Concat("&", (string)webFormNode.GetPropertyValue("ContextualHelpControlsList"), ".Add(&", itemName, ")"));
		}

		#endregion

		/// <summary>
		/// Determines if the SDT node corresponds to a control info whose values are loaded dynamically
		/// </summary>
		internal bool IsDynamicControlInfo
		{
			// DynamicCombobox and StaticTreeView always count as dynamic. RadioButton counts only
			// when its input type is Descriptions. That input type is read from a ControlInfoNode
			// child if present, otherwise from the object the SDT item is based on.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.DynamicCombobox))
				{
					return true;
				}
				else if (IsControlInfo(LanviRaControlType_Enum.StaticTreeView))
				{
					return true;
				}
				else if (IsControlInfo(LanviRaControlType_Enum.RadioButton))
				{
					ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
					if (controlInfoNode != null)
					{
						return (controlInfoNode.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
					}
					SDTItem sdtItem = (SDTItem)SDTHelper.GetItem(GetSDTFromReference(SDT), FieldSpecifier);
					return ((Jalnora.Common.Properties.PropertiesObject)KBObject.Get(Instance.Model, sdtItem.BasedOn.ObjectKey)).GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				}
				return false;
			}
		}

		/// <summary>
		/// Determines if the type of the SDT node corresponds to the specified control info type.
		/// </summary>
		/// <param name="controlType">Type of the control.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			// A ControlInfoNode child takes precedence over anything defined on the SDT item.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				return controlInfoNode.ControlType == controlType;
			}
			SDTItem sdtItem = (SDTItem)SDTHelper.GetItem(GetSDTFromReference(SDT), FieldSpecifier);
			// The result is false when the item has no BasedOn, when the object is not found in
			// the model, or when it is neither an Attribute nor a Domain.
			if (sdtItem.BasedOn == null)
			{
				return false;
			}
			KBObject contentKBObject = KBObject.Get(Instance.Model, sdtItem.BasedOn.ObjectKey);
			if (contentKBObject != null)
			{
				if (contentKBObject is Jalnora.Genexus.Common.Objects.Attribute)
				{
					// The stored ControlType is an int, so the enum is cast to int for the
					// comparison.
					return ((Jalnora.Common.Properties.PropertiesObject)(contentKBObject as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
				if (contentKBObject is Jalnora.Genexus.Common.Objects.Domain)
				{
					return ((Jalnora.Common.Properties.PropertiesObject)(contentKBObject as Jalnora.Genexus.Common.Objects.Domain)).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
			}
			return false;
		}

		// Walks the SDT structure along the dot-separated FieldSpecifier and builds an access
		// path, inserting "Item(0)." wherever a level is a collection. For example,
		// "Lines.Amount", where the root is not a collection, Lines is a collection level and
		// Amount is a leaf, yields "Lines.Item(0).Amount". It returns null when the path ends on a
		// level or stops before its last segment.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);

			var sdtPart = sdt.Parts.Get<SDTStructurePart>();

			string[] parts = FieldSpecifier.Split('.');
			StringBuilder sb = new StringBuilder();

			ISDTStructureItem currentItem = sdtPart.Root as ISDTStructureItem;
			int last = 0;

			for (int i = 0; i < parts.Length; i++)
			{
				// Reaching a non-level item before the parts run out stops the walk, leaving last
				// at the previous index.
				if (!(currentItem is SDTLevel))
				{
					break;
				}

				var variable = parts[i];
				if (i > 0)
				{
					sb.Append(".");
				}

				var level = currentItem as SDTLevel;

				if (level.IsCollection) {
					sb.Append("Item(0).");
				}

				sb.Append(variable);
				// When several items share a name, the first one found is used.
				var items = level.Items.Where((entry) => entry is ISDTStructureItem && (entry as ISDTStructureItem).Name == variable);
				if (items.Count() <= 0)
				{
					// A segment that matches no item in its level aborts generation with an error
					// naming the segment and the SDT.
					throw new WebPanelDesignerException(string.Format(Messages.ErrorInGXToolsSdtItem, variable, sdt.Name));
				}
				currentItem = items.ElementAt(0) as ISDTStructureItem;
				last = i;
			}

			// A path that ends on a level does not denote a single field.
			if (currentItem is SDTLevel)
			{
				return null;
			}

			// This succeeds only when every segment was consumed.
			if (last == (parts.Length - 1))
			{
				return sb.ToString();
			}

			return null;
		}

		// Returns the SelectedKey property unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}
	}
}
