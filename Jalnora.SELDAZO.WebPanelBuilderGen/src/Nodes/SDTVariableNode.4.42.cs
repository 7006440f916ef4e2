/*
 * Finds the SDT reference and SDT variable name that this node's field belongs to by walking up
 * its parent nodes. It also writes generated source text into a StringBuilder to hide the control
 * and to set up contextual help. GetVariableSDT and GetParentSDTAndLevel climb through grid,
 * attributes, free-style and layout-content ancestors until one of them supplies an SDT.
 * IsControlInfo and IsDynamicControlInfo read the control kind from a child ControlInfoNode if
 * there is one, and otherwise from the attribute or domain the SDT item is based on. Callers use
 * AppendInitializationCode for general setup and AppendLoadEventInitializationCode for a grid load
 * event, and both can end in AppendContextHelpUserControlLoadCode. Every generator check casts
 * Instance.RootNode to WebFormNode, so the root must be a WebFormNode.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template embeds {InternalName}, so every node gets its own names: for a node named
    // Customer, the "Variable" control becomes SDTVar_Customer. Keys such as "Variable" and
    // "ContextHelpImage" are the ones passed to GetControlName below.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ControlDefAttribute("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.RuntimeOnly, "TextBlock_var_{InternalName}", true)]
    [ControlDefAttribute("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.RuntimeOnly, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDefAttribute("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.RuntimeOnly, "{InternalName}_var_LeftText", true)]
    [ControlDefAttribute("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.RuntimeOnly, "{InternalName}_var_RightText", true)]
    [ControlDefAttribute("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.RuntimeOnly, "Table_Container_{InternalName}", true)]
    [ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.RuntimeOnly, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.RuntimeOnly, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDefAttribute("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.RuntimeOnly, "SDTVar_{InternalName}", true)]
    [ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.RuntimeOnly, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.RuntimeOnly, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.RuntimeOnly, "S_{InternalName}", true)]
    [VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.RuntimeOnly, "SelectionSummary_{InternalName}", true)]
    [VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.RuntimeOnly, "GridKey_{InternalName}", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Returns null when the reference is null, does not resolve in the current model, or
		// resolves to an object that is not an SDT.
		public Jalnora.Genexus.Common.Objects.SDT GetSDTFromReference(KBObjectReference objref)
		{
			if (objref != null)
			{
				KBObject kbObject = (KBObject)objref.GetKBObject(Instance.Model);
				if (kbObject != null && kbObject is Jalnora.Genexus.Common.Objects.SDT)
				{
					return (Jalnora.Genexus.Common.Objects.SDT)kbObject;
				}
			}
			return null;
		}

		// A node with no parent cannot be placed in any SDT, so it throws, and the message names
		// the Field.
		public string GetVariableSDT()
		{
			BaseDesignerNode parentNode = base.ParentNode;
			if (parentNode == null)
			{
				throw new WebPanelDesignerException(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.M_SDT_CanNotGenerateControl + Field);
			}
			return GetVariableSDT(parentNode);
		}

		// Recurses upward. An SDT grid returns its own SDTVariable, while a non-SDT grid asks its
		// parent. A layout content node answers only when it has ContentSDT. Any other node,
		// including null at the top, returns an empty string without climbing further.
		public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
		{
			if (baseDesignerNode is BaseGridNode)
			{
				BaseGridNode baseGridNode = baseDesignerNode as BaseGridNode;
				if (baseGridNode.IsSDTGrid)
				{
					return (string)baseGridNode.SDTVariable;
				}
				return this.GetVariableSDT(baseGridNode.ParentNode);
			}
			if (baseDesignerNode is AttributesNode)
			{
				AttributesNode attributesNode = baseDesignerNode as AttributesNode;
				// An empty LevelSDT means this attributes node sits at the SDT root and owns the
				// variable. A non-empty level is a nested item, so the variable is taken from
				// higher up.
				if (HelperFunctions.isNullOrEmpty(attributesNode.LevelSDT))
				{
					return (string)attributesNode.SDTVariable;
				}
				return this.GetVariableSDT(baseDesignerNode.ParentNode);
			}
			if (baseDesignerNode is LayoutContentNode)
			{
				LayoutContentNode layoutContentNode = baseDesignerNode as LayoutContentNode;
				if (layoutContentNode.ContentSDT != null)
				{
					return (string)layoutContentNode.SDTVariable;
				}
			}
			return string.Empty;
		}

		// Returns the SDT reference and, through levelSDT, the level path inside it. When no
		// ancestor supplies one, it returns null with an empty level.
		internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
		{
			if (node.ParentNode == null)
			{
				levelSDT = string.Empty;
				return null;
			}
			if (node.ParentNode is GridColumnsNode)
			{
				// Under grid columns, the owning grid is two levels up: columns node, then grid.
				BaseGridNode baseGridNode = node.ParentNode.ParentNode as BaseGridNode;
				levelSDT = (string)baseGridNode.LevelSDT;
				return (KBObjectReference)baseGridNode.SDT;
			}
			if (node.ParentNode is AttributesNode)
			{
				AttributesNode attributesNode = node.ParentNode as AttributesNode;
				if (attributesNode.SDT != null)
				{
					levelSDT = (string)attributesNode.LevelSDT;
					return (KBObjectReference)attributesNode.SDT;
				}
				// An attributes node without its own SDT inside a free-style section takes the SDT
				// from the grid that holds that section.
				if (node.ParentNode.ParentNode is FreeStyleSectionNode)
				{
					BaseGridNode baseGridNode2 = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
					levelSDT = (string)baseGridNode2.LevelSDT;
					return (KBObjectReference)baseGridNode2.SDT;
				}
				if (node.ParentNode.ParentNode is LayoutContentNode)
				{
					LayoutContentNode layoutContentNode = node.ParentNode.ParentNode as LayoutContentNode;
					// Layout content without ContentSDT defers to the grid above it. With
					// ContentSDT, the content's SDT is used at its root level, so the level is
					// empty.
					if (layoutContentNode.ContentSDT == null)
					{
						BaseGridNode baseGridNode3 = node.ParentNode.ParentNode.ParentNode as BaseGridNode;
						levelSDT = (string)baseGridNode3.LevelSDT;
						return (KBObjectReference)baseGridNode3.SDT;
					}
					levelSDT = string.Empty;
					return (KBObjectReference)layoutContentNode.ContentSDT;
				}
			}
			// Any other parent, including an attributes node that matched no case above, repeats
			// the search one level higher.
			return this.GetParentSDTAndLevel(node.ParentNode, out levelSDT);
		}

		// In the load event, only contextual help is emitted. Hiding the control is left to
		// AppendInitializationCode.
		public void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
		{
			this.AppendContextualHelpLoadEventInitializationCode(sb);
		}

		// Handles nodes that AppendContextualHelpInitializationCode skips because they sit inside
		// grid columns or a free-style section. It emits code only for the AbstractLayout
		// generator.
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			if (HelperFunctions.isNullOrEmpty(this.ContextualHelpValue))
			{
				return;
			}
			if ((Instance.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.AbstractLayout)
			{
				return;
			}
			this.AppendContextHelpUserControlLoadCode(sb);
		}

		internal void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendVisibilityInitializationCode(sb);
			this.AppendContextualHelpInitializationCode(sb);
		}

		// Only hidden nodes emit code, and nodes directly under grid columns are skipped. For HTML
		// outside a grid, the container control is hidden rather than just the variable.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (Visible)
			{
				return;
			}
			if (base.ParentNode is GridColumnsNode)
			{
				return;
			}
			if ((Instance.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML && !IsInsideGrid)
			{
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
			else
			{
				sb.AppendLine(GetControlName("Variable") + ".Visible = False");
			}
		}

		// Help for nodes at any depth under grid columns or a free-style section is set in the
		// load event instead.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return base.IsInsideParentType<GridColumnsNode>() || base.IsInsideParentType<FreeStyleSectionNode>();
		}

		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (HelperFunctions.isNullOrEmpty(this.ContextualHelpValue))
			{
				return;
			}
			if (!Visible)
			{
				return;
			}
			// HTML emits its help here and returns. Other generators fall through to the
			// load-event and AbstractLayout checks.
			WebFormGenerators_Enum webFormGenerators_Enum = (Instance.RootNode as WebFormNode).WebFormGenerator;
			if (webFormGenerators_Enum == WebFormGenerators_Enum.HTML)
			{
				if (base.ParentNode is GridColumnsNode)
				{
					sb.AppendLine(GetControlName("Variable") + ".TitleFormat = 3");
					// ContextualHelpValue is spliced in as an expression of the generated
					// language, not as a quoted literal. It is wrapped in the encoding call and
					// joined into the column title next to the Description.
					sb.AppendLine(GetControlName("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.Description + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + this.ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					// ContextualHelpValue is spliced in unquoted, so it must already be a valid
					// expression in the generated code.
					sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + this.ContextualHelpValue);
				}
				return;
			}
			if (ContextHelpIsInitializedInLoadEvent())
			{
				return;
			}
			if (webFormGenerators_Enum != WebFormGenerators_Enum.AbstractLayout)
			{
				return;
			}
			this.AppendContextHelpUserControlLoadCode(sb);
		}

		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormNode = Instance.RootNode as WebFormNode;
			// The root form supplies the variable names. If the item name is HelpItem, the first
			// line is "&HelpItem = new SELDAZOControlsList.ControlsListItem()".
			string str = (string)webFormNode.GetPropertyValue("ContextualHelpControlsListItem");
			sb.AppendLine("&" + str + " = new SELDAZOControlsList.ControlsListItem()");
			sb.AppendLine("&" + str + ".AttachedControl = " + GetControlName("Variable") + ".InternalName");
			// Dynamic and edit controls get Position "up". Other controls get no Position line at
			// all.
			if (this.IsDynamicControlInfo || this.IsControlInfo(LanviRaControlType_Enum.Edit))
			{
				sb.AppendLine("&" + str + ".Position = \"up\"");
			}
			sb.AppendLine("&" + str + ".Html = " + this.ContextualHelpValue);
			// The item is added last, after all of its fields have been set.
			sb.AppendLine("&" + webFormNode.GetPropertyValue("ContextualHelpControlsList") + ".Add(&" + str + ")");
		}

		// True for dynamic list boxes and suggest controls. A dynamic combo box counts only when
		// its input type is Descriptions.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (this.IsControlInfo(LanviRaControlType_Enum.DynamicListBox) || this.IsControlInfo(LanviRaControlType_Enum.Suggest))
				{
					return true;
				}
				if (!this.IsControlInfo(LanviRaControlType_Enum.DynamicComboBox))
				{
					return false;
				}
				ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
				if (controlInfoNode != null)
				{
					return controlInfoNode.InputType == ATT.InputType_Enum.Descriptions;
				}
				SDTItem sDTItem = (SDTItem)HelperFunctions.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				// Compares the InputType property, read as an int, of the object the SDT item is
				// based on.
				return ((PropertiesObject)KBObject.Get(Instance.Model, sDTItem.BasedOn.Key)).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
			}
		}

		// A child ControlInfoNode takes precedence. Otherwise the ControlType of the attribute or
		// domain behind the SDT item is compared as an int. A missing BasedOn, an unresolved key,
		// or any other object kind gives false.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				return controlInfoNode.ControlType == controlType;
			}
			SDTItem sDTItem = (SDTItem)HelperFunctions.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
			if (sDTItem.BasedOn == null)
			{
				return false;
			}
			KBObject kBObject = (KBObject)KBObject.Get(Instance.Model, sDTItem.BasedOn.Key);
			if (kBObject == null)
			{
				return false;
			}
			if (kBObject is Jalnora.Genexus.Common.Objects.Attribute)
			{
				return ((PropertiesObject)(kBObject as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			if (kBObject is Domain)
			{
				return ((PropertiesObject)(kBObject as Domain)).GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			return false;
		}
	}
}
