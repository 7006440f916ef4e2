/*
 * Generates GeneXus-style code text for a variable node typed by an SDT, and answers questions
 * about its control type. The contextual-help methods append statements to a caller's
 * StringBuilder, and the web form's type decides which statements are written. Control-type checks
 * first read a ControlInfoNode child and otherwise look up the SDT field's referenced attribute or
 * domain in the knowledge base. GetFieldSpecifier turns the dotted FieldSpecifier into an access
 * path that indexes the first item of each collection level.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Architecture.Common.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Artech.Architecture.UI.Framework.Classes;
using Artech.Common.Model;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Artech.Common.Framework.Navigation;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Nodes.Relations;
using PartNames = Artech.Genexus.Common.Parts.PartNames;
using ATT = Artech.Genexus.Common.Properties.ATT;

using Jalnora.SELDAZO.Common.Handlers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.GxMobileEnv;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;


using Jalnora.SELDAZO.ObjectDesigner.Generator;



using LanviRa.Resources;
using LanviRa.Utils;





namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template is expanded with the node's InternalName; for InternalName "Customer",
	// the Variable control becomes "SDTVar_Customer" and the GridKeySDT variable becomes
	// "GridKey_Customer".
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]	
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.ProcedureGenerationVisible, "{InternalName}_SourceDPItem", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.ProcedureGenerationVisible, "IsVisibleSDTVar_{InternalName}", true)]	
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.ProcedureGenerationVisible, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ProcedureGenerationVisible, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.ProcedureGenerationVisible, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ProcedureGenerationVisible, "SelectionSummary_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.MethodCall, MethodVisibilityType_Enum.ProcedureGenerationVisible, "&{InternalName}.CreateItem", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.ProcedureGenerationVisible, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.ProcedureGenerationVisible, "{InternalName}_DynamicComboCategoryValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.MethodStatement, MethodVisibilityType_Enum.ProcedureGenerationVisible, "'{InternalName}_SetValues'", true)]	
	
	[ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.WebPanelListAndLoad, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.WebPanelListAndLoad, "{InternalName}_var_LeftText", true)]	
	[ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.WebPanelListAndLoad, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Variable, ControlVisibilityType_Enum.WebPanelListAndLoad, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.WebPanelListAndLoad, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.WebPanelListAndLoad, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.WebPanelListAndLoad, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.WebPanelListAndLoad, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.WebPanelListAndLoad, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.WebPanelListAndLoad, "TextBlock_var_Required_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode,
		INoSkip,
		IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty,INodeGetDefaultValue,IVariablesGenerator, IGridSDTVariableNode, IGridItem,
		IGetAvailableConditionalColumnClasses,
		Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator,
		IVariablesDefinitionGenerator
	{

		// Appends code that shows the contextual help, or nothing when there is no help text or
		// the node is hidden; both checks come before the web form is inspected.
		internal void AppendContextualHelpInitializationCode( StringBuilder sb)
		{
			if (string.IsNullOrEmpty(ContextualHelpValue))
			{
				return;
			}
			if (!Visible)
			{
				return;
			}

			// The owning web form is reached through RootNode.Parent, so the node must sit under a
			// WebFormNode for this cast to yield a form type.
			WebFormGenerators_Enum webFormType = (RootNode.Parent as WebFormNode).WebFormType;

			if (webFormType == WebFormGenerators_Enum.HTML5)
			{
				// In a grid column there is no separate help image, so the help is put into the
				// column title as HTML: a floated div with the description, then a div whose title
				// attribute holds the help text, encoded at runtime by the generated
				// LanviRaEncodeForHtmlAttribute.Udp call.
				if (Parent is GridColumnsNode)
				{
					AppendStatement(sb, string.Concat(Variable, ".TitleFormat = 3"));
					AppendStatement(sb, string.Concat(Variable, ".Title = '<div class=\"LanviRaSection_FloatLeft\">",
						GetDescriptionValue(), "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(",
						ContextualHelpValue, ") + '\"/>'"));
					return;
				}

				// Outside grids on HTML5 forms, the help text becomes the tooltip of this node's
				// context help image control.
				AppendStatement(sb, ContextHelpImage + ".TooltipText = " + ContextualHelpValue);
				return;
			}

			// For non-HTML5 forms, nothing is written here when the load event already initializes
			// the help, which avoids emitting it twice.
			if (ContextHelpIsInitializedInLoadEvent())
			{
				return;
			}

			// Only Bootstrap forms get code past this point; any other form type gets no help
			// initialization from this method.
			if (webFormType == WebFormGenerators_Enum.Bootstrap)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// Emits statements that create a controls list item, attach it to this variable's control,
		// set its HTML to the help text and add it to the form's list; the item must be created
		// first and added last so that all its fields are set before it joins the list.
		private void AppendContextHelpUserControlLoadCode( StringBuilder sb)
		{
			WebFormNode webPanel = (RootNode.Parent as WebFormNode);
			// The generated variable names for the item and the list are read from properties of
			// the web form, not from this node.
			string variableName = (string)webPanel.GetPropertyValue("ContextualHelpControlsListItem");
			AppendStatement(sb, "&" + variableName + " = new K2BControlsList.ControlsListItem()");
			AppendStatement(sb, "&" + variableName + ".AttachedControl = " + Variable + ".InternalName");
			// Dynamic controls and tabbed views get the "up" position; every other control keeps
			// the item's default position.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.TabbedView))
			{
				AppendStatement(sb, "&" + variableName + ".Position = \"up\"");
			}
			AppendStatement(sb, "&" + variableName + ".Html = " + ContextualHelpValue);
			AppendStatement(sb, "&" + (string)webPanel.GetPropertyValue("ContextualHelpControlsList") + ".Add(&" + variableName + ")");
		}


		// True for dynamic combo and list boxes, and for edit controls whose input type is
		// Descriptions; any other control type gives false.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.DynamicComboBox))
				{
					return true;
				}
				if (IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
				{
					return true;
				}
				if (!IsControlInfo(LanviRaControlType_Enum.Edit))
				{
					return false;
				}
				// A ControlInfoNode child takes precedence over the input type defined on the SDT
				// field's referenced object.
				ControlInfoNode control = base.GetChildByType<ControlInfoNode>();
				if (control != null)
				{
					return (control.InputType == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
				}
				// Without a child node, the SDT item's ExternalReference is resolved in the
				// knowledge base and its InputType property is compared as an int.
				Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(this.SDT).GetStructureItemFromFieldSpecifier(this.FieldSpecifier);
				return ((Jalnora.Common.Properties.PropertiesObject)this.RootNode.KnowledgeBase.FindObject(item.ExternalReference)).GetPropertyValue<int>("InputType") == (int)Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
			}
		}

		// Compares the node's control type with controlType, taking it from a ControlInfoNode
		// child when one exists, otherwise from the ControlType property of the attribute or
		// domain the SDT field references.
		internal bool IsControlInfo( LanviRaControlType_Enum controlType)
		{
			ControlInfoNode control = base.GetChildByType<ControlInfoNode>();
			if (control != null)
			{
				return (control.ControlInfoControlType == controlType);
			}
			Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)GetSDTFromReference(this.SDT).GetStructureItemFromFieldSpecifier(this.FieldSpecifier);
			// A field with no external reference, or one whose reference is not found, counts as
			// not matching rather than raising an error.
			if (item.ExternalReference == null)
			{
				return false;
			}
			Jalnora.Architecture.Common.Objects.KBObject referencedObject = (Jalnora.Architecture.Common.Objects.KBObject)this.RootNode.KnowledgeBase.FindObject(item.ExternalReference);
			if (referencedObject == null)
			{
				return false;
			}
			if (referencedObject is Jalnora.Genexus.Common.Objects.Attribute)
			{
				return (((Jalnora.Common.Properties.PropertiesObject)(referencedObject as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == ((int)controlType));
			}
			if (referencedObject is Jalnora.Genexus.Common.Objects.Domain)
			{
				return (((Jalnora.Common.Properties.PropertiesObject)(referencedObject as Jalnora.Genexus.Common.Objects.Domain)).GetPropertyValue<int>("ControlType") == ((int)controlType));
			}
			// Referenced objects that are neither attributes nor domains carry no ControlType to
			// compare.
			return false;
		}

		// Walks FieldSpecifier one segment at a time through the SDT structure and inserts
		// "Item(0)." before each segment read from a collection level. For example, with a
		// non-collection root and "Lines" a collection level, "Lines.Amount" becomes
		// "Lines.Item(0).Amount".
		private string GetFieldSpecifier()
		{
			KBObject sdt = GetSDTFromReference(this.SDT);
			SDTStructurePart checkedPart = sdt.Parts.Get<SDTStructurePart>();
			string[] fields = FieldSpecifier.Split('.');
			StringBuilder newFieldSpecifier = new StringBuilder();
			int lastResolvedIndex = 0;
			IStructureItem item = checkedPart.Root;

			for (int i =0; i < fields.Length ; i++)
			{
				// Reaching a leaf item before all segments are used stops the walk;
				// lastResolvedIndex then stays short and null is returned below.
				if (!(item is SDTLevel))
				{
					break;
				}
				SDTLevel sdtLevel = item as SDTLevel;
				string field = fields[i];
				if (i > 0)
				{
					newFieldSpecifier.Append(".");
				}
				if (IsCollectionLevel(sdtLevel))
				{
					newFieldSpecifier.Append("Item(0)."+field);
				}
				else
				{
					newFieldSpecifier.Append(field);
				}
				// Segment names match case-insensitively and the first match is taken; a segment
				// with no match throws, naming the field and the SDT.
				IEnumerable<IStructureItem> itemsWithField = sdtLevel.Items.Where(sdtItem => (sdtItem.Name.Equals(field, StringComparison.OrdinalIgnoreCase)));
				if (!(itemsWithField.Count() > 0))
				{
					throw new WebPanelDesignerException(string.Format(Messages.ErrorSDTMissingField, field, sdt.Name));
				}
				item = itemsWithField.ElementAt(0);
				lastResolvedIndex = i;
			}
			// A path that ends on a level rather than a leaf field has no single value, so null is
			// returned.
			if (item is SDTLevel)
			{
				return null;
			}
			if (lastResolvedIndex != fields.Length - 1)
			{
				return null;
			}
			return newFieldSpecifier.ToString();
		}

		
		#region IGridSDTVariableNode Members

		// Exposes the SelectedKey and ContextualHelpValue properties to grid code that works
		// through IGridSDTVariableNode.
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}
		#endregion
	}
}
