/*
 * Supplies what the generator needs for a layout content node in a web panel designer: conditions
 * and slot methods for its dynamic layout, variables taken from layout variable nodes, form
 * variables for an SDT base and auxiliary variables, and the knowledge base objects the layout
 * depends on. Most members are explicit interface implementations, so callers reach them through
 * the interfaces. The variable and form-variable members reach the layout definition through
 * DynamicLayout, its FormDesignerPart version and the LayoutDefinitionRootNode. Property
 * visibility follows SelectedLayoutType, and LayoutVariableNode is the only child type offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Persistence;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("LayoutContent", false, "LayoutContent", InternalNameVisible = false,
		ManagesChildrenSet = true, CaptionProperties = "DynamicLayout")]
	[ControlDefAttribute("InvisibleControlsSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Session, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDefAttribute("SDTVariable", VariableVisibilityType_Enum.Session, "{InternalName}_SDT", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	public partial class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
	{
		/// <summary>
		/// The slot name is the node's InternalName, so descendants whose LayoutSlotName equals it
		/// belong to this node's slot.
		/// </summary>
		public string LayoutSlotName
		{
			get { return this.InternalName; }
		}

		#region IMethodsGenerator Members

		IEnumerable<KeyValuePair<string, ILayoutCondition>> IDynamicMethodsGenerator.GetConditions()
		{
			// Conditions come from the LayoutIfEmpty setting combined with the start condition;
			// the empty string only serves as the receiver of the extension method.
			return string.Empty.GetConditionsFor(((IContentPageProperties)this).LayoutIfEmpty, LayoutGeneratorUtilities.StartCondition);
		}

		IEnumerable<MethodDef> IMethodsGenerator.GetItems()
		{
			// Only DynamicLayoutActionNode descendants bound to this node's slot count; slot
			// methods are built only when at least one exists, otherwise an empty array is
			// returned.
			DynamicLayoutActionNode[] tvs = this.FindAllDescendants<DynamicLayoutActionNode>(false).Where(tv => tv.LayoutSlotName == this.InternalName).ToArray();
			if (tvs.Length > 0)
				return LayoutGeneratorUtilities.Methods
						.GetDynamicLayoutSlotMethods(this, tvs);
			return new MethodDef[] { };
		}
		#endregion

		#region IDynamicVariablesGenerator Members

		IEnumerable<Variable> IDynamicVariablesGenerator.GetVariables()
		{
			List<Variable> vs = new List<Variable>();
			// Walks every LayoutVariableNode under the root definition's elements and produces one
			// Variable per node, named by the postfix format and tagged with the node's slot.
			foreach (BaseDesignerNode node in ((NodeCollection<BaseDesignerNode>)(this.DynamicLayout.Get<FormDesignerPart>().Version.Get<LayoutDefinitionRootNode>().RootDefinition.Elements)).FindDescendants<LayoutVariableNode>(false))
			{
				// Nodes assigned to the txtDefinition slot are skipped and get no variable here.
				if (node is LayoutVariableNode && ((LayoutVariableNode)node).LayoutSlotName == this.txtDefinition.InternalName)
					continue;

				Variable dynVar;
				// When the node's SDTName equals the InternalName of the SDT entity node, the
				// entity postfix format builds the name; otherwise the plain variable postfix
				// format does. Both formats take SDTName and Variable.
				if (node is LayoutVariableNode && this.TryGet<FormDesignerPart>().Version.TryGet<LayoutDefinitionRootNode>().TryGet<LayoutSDTNode>().TryGet<LayoutSDTEntityNode>().InternalName == ((LayoutVariableNode)node).SDTName)
					dynVar = new Variable(string.Format(PropertiesNames.EntityPostfixFormat, ((LayoutVariableNode)node).SDTName, ((LayoutVariableNode)node).Variable), ((ILayoutDefinitionNode)node).LayoutSlotName);
				else
					dynVar = new Variable(string.Format(PropertiesNames.VarPostfixFormat, ((LayoutVariableNode)node).SDTName, ((LayoutVariableNode)node).Variable), ((ILayoutDefinitionNode)node).LayoutSlotName);

				vs.Add(dynVar);
			}
			return vs;
		}

		#endregion

		#region IVariablesGenerator Members

		IEnumerable<FormVariable> IVariablesGenerator.GetItems(VariablesPart varPart)
		{
			// The SDT variable is emitted only when BasedOnSDT is set; its name matches the
			// SDTVariable declared in the class attributes, and its custom type falls back to an
			// empty string when the DataStructure property is null.
			if (this.BasedOnSDT != null)
			{
				Jalnora.Genexus.Common.Variable sdtVariable = new Jalnora.Genexus.Common.Variable(varPart);
				sdtVariable.SetPropertyValue("ATTCUSTOMTYPE", this.BasedOnSDTObject.GetPropertyValue(PropertiesNames.DataStructure) ?? string.Empty);
				yield return new FormVariable(sdtVariable, "SDTVariable");
			}

			LayoutDefinitionRootNode layoutVersion = this.DynamicLayout.Get<FormDesignerPart>().Version.Get<LayoutDefinitionRootNode>();
			// Each auxiliary variable of the layout version is cloned into the given VariablesPart
			// and keeps its own name.
			foreach (Jalnora.Genexus.Common.Variable auxVariable in layoutVersion.GetAuxiliarVariables())
			{
				yield return new FormVariable((Jalnora.Genexus.Common.Variable)auxVariable.Clone(varPart), auxVariable.Name);
			}
		}

		#endregion

		#region ILayoutContent Members
		IEnumerable<KBObject> ILayoutContent.GetDynamicIncludes()
		{
			LayoutDefinitionRootNode version = ((ILayoutContent)this).Version;
			// Each definition list is empty when the version or its RootDefinition is null;
			// otherwise it holds the definitions whose InternalName equals the txtDefinition slot
			// name.
			IEnumerable<LayoutDefinitionVariableNode> layoutVariableDefinitions = version == null || version.RootDefinition == null ? new LayoutDefinitionVariableNode[] { } : ((ILayoutDefinitions)version.RootDefinition).Definitions.FindAll<LayoutDefinitionVariableNode>(v => v.InternalName == this.txtDefinition.InternalName);
			IEnumerable<LayoutDefinitionImageNode> layoutImageDefinitions = version == null || version.RootDefinition == null ? new LayoutDefinitionImageNode[] { } : ((ILayoutDefinitions)version.RootDefinition).Definitions.FindAll<LayoutDefinitionImageNode>(img => img.InternalName == this.txtDefinition.InternalName);
			IEnumerable<LayoutDefinitionTextblockNode> layoutTextblockDefinitions = version == null || version.RootDefinition == null ? new LayoutDefinitionTextblockNode[] { } : ((ILayoutDefinitions)version.RootDefinition).Definitions.FindAll<LayoutDefinitionTextblockNode>(txt => txt.InternalName == this.txtDefinition.InternalName);

			// Yields images whose slot has no matching image definition; BasedOn is cast with as,
			// so a non-KBObject value yields null.
			foreach (ImageNode img in version == null || version.RootDefinition == null ? new ImageNode[] { } : version.FindDescendants<ImageNode>(false).Where(img => Enumerable.Any(layoutImageDefinitions, v => v.InternalName == img.LayoutSlotName) == false))
			{
				yield return img.BasedOn as KBObject;
			}
			// Same rule as for images, applied to text blocks against the text block definitions.
			foreach (TextBlockNode txt in version == null || version.RootDefinition == null ? new TextBlockNode[] { } : version.FindDescendants<TextBlockNode>(false).Where(txt => Enumerable.Any(layoutTextblockDefinitions, v => v.InternalName == txt.LayoutSlotName) == false))
			{
				yield return txt.BasedOn as KBObject;
			}
			// Picks root elements that are layout definition nodes sharing a slot with a variable
			// definition, then yields the SDT object for variable nodes with a non-blank SDTName,
			// or the object behind image and text block nodes when present.
			foreach (BaseDesignerNode layoutNode in version == null || version.RootDefinition == null ? new List<BaseDesignerNode>() : version.RootDefinition.Elements.FindAll(ret => ret is ILayoutDefinitionNode && layoutVariableDefinitions.Any(v => v.LayoutSlotName == ((ILayoutDefinitionNode)ret).LayoutSlotName)))
			{
				if (layoutNode is LayoutVariableNode && ((LayoutVariableNode)layoutNode).SDTName.IsNotBlank())
					yield return KBModel.Instance.DocumentsManager.Get(KBReference.Parse(((LayoutVariableNode)layoutNode).SDTName)).KBObject;
				else if (layoutNode is ImageNode && ((ImageNode)layoutNode).KBObjectDocument != null)
					yield return ((ImageNode)layoutNode).KBObjectDocument.KBObject;
				else if (layoutNode is TextBlockNode && ((TextBlockNode)layoutNode).KBObject != null)
					yield return ((TextBlockNode)layoutNode).KBObject;
			}
			// Unlike the loops above, these condition checks cast the version directly, so they
			// are skipped when the version is null.
			if (version == null)
				yield break;
			// A condition contributes its object only when it is a LayoutCondition with a
			// non-blank ConditionComponent; LayoutIfNotEmpty below follows the same rule.
			if (((IWebFormLayout)version).LayoutIfEmpty is LayoutCondition && ((LayoutCondition)((IWebFormLayout)version).LayoutIfEmpty).ConditionComponent.IsNotBlank())
			{
				yield return ((LayoutCondition)((IWebFormLayout)version).LayoutIfEmpty).ObjectDocument.KBObject;
			}
			if (((IWebFormLayout)version).LayoutIfNotEmpty is LayoutCondition && ((LayoutCondition)((IWebFormLayout)version).LayoutIfNotEmpty).ConditionComponent.IsNotBlank())
			{
				yield return ((LayoutCondition)((IWebFormLayout)version).LayoutIfNotEmpty).ObjectDocument.KBObject;
			}
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Always reports the node as a user control.
		/// </summary>
		bool IAbstractWebFormGenerator.IsUserControl
		{
			get { return true; }
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Properties not listed stay visible. Example: Top shows only for DynamicLayout or
		/// Infinite layouts while the content grid is not in GridContentView.
		/// </summary>
		bool INodeIsVisibleProperty.IsVisible(string propertyName)
		{
			switch (propertyName)
			{
				case NodePropertyNames.LayoutIfEmpty:
				case NodePropertyNames.LayoutIfNotEmpty:
				case NodePropertyNames.NumberOfRows:
				case NodePropertyNames.NumberOfColumns:
				case NodePropertyNames.ColumnRowRatio:
				case NodePropertyNames.ColumnsWidth:
				case NodePropertyNames.RowsHeight:
					// Grid and condition properties apply only to the dynamic layout type.
					return ((IContentPageProperties)this).SelectedLayoutType == ContentPageLayoutType.DynamicLayout;
				case PropertiesNames.BasedOnSDT:
					// BasedOnSDT applies only to the legacy work panel layout.
					return ((IContentPageProperties)this).SelectedLayoutType == ContentPageLayoutType.LegacyWorkPanel;
				case NodePropertyNames.DynamicLayout:
				case NodePropertyNames.Width:
				case "Left":
				case NodePropertyNames.Heigth:
					return ((IContentPageProperties)this).SelectedLayoutType == ContentPageLayoutType.DynamicLayout || ((IContentPageProperties)this).SelectedLayoutType == ContentPageLayoutType.Infinite;
				case PropertiesNames.Top:
					return (((IContentPageProperties)this).SelectedLayoutType == ContentPageLayoutType.DynamicLayout || ((IContentPageProperties)this).SelectedLayoutType == ContentPageLayoutType.Infinite) && this.grdContentContent.LayoutView != GridLayoutView.GridContentView;
				default:
					return true;
			}
		}

		#endregion

		#region Child Node Types

		/// <summary>
		/// LayoutVariableNode is the only child type offered for this node.
		/// </summary>
		public IEnumerable<Type> GetNodeTypes()
		{
			yield return typeof(LayoutVariableNode);
			yield break;
		}

		#endregion

		#region IGridElementContent Members

		/// <summary>
		/// This content can always be used as a grid element, and as one with multiple elements.
		/// </summary>
		bool IGridElementContent.IsAvailableAsGridElement
		{
			get { return true; }
		}

		bool IGridElementContent.HasMultipleElements
		{
			get { return true; }
		}

		#endregion
	}
}
