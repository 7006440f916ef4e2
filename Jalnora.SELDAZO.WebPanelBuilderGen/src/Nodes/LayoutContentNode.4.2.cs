/*
 * Turns a dynamic layout definition into generated code and form content for one layout content
 * node, which sits either inside a grid node or on its own. The layout definition is read from the
 * root element of a FormDesignerPart, reached through GetLayoutDefinitionUIElements or through the
 * DynamicLayout object. Its events and auxiliary variables become method and variable definitions
 * for this node, with names resolved through transformation maps. The node's LayoutVariableNode
 * children are kept in step with the definition's variable slots and the data source's primary key
 * attributes. The data source is read from the parent grid when there is one, else from the node's
 * own properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common.Objects.Reference;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Style;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.Common.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using LayoutNodes = Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

	#region Designer Node

	[ControlDef("InvisibleControlsSection", ControlType_Enum.Container, ControlVisibilityType_Enum.Invisible, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Invisible, "{InternalName}_SDT", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[NodeDefinition("LayoutContent", false, "LayoutContent", InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	public partial class LayoutContentNode : BaseDesignerNode, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty,
		IAbstractWebFormGenerator, LayoutNodes.ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties, IGridElementContent
	{
		#region Node Overrides

		#region GetSupportChildsTypes

		/// <summary>
		/// Only these six node types are accepted as children; the first two come from the
		/// LayoutNodes alias, the rest from this namespace.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			return new Type[] { 
				typeof(LayoutNodes.LayoutControlNode),
				typeof(LayoutNodes.LayoutStaticContentNode),
				typeof(LayoutVariableNode),
				typeof(GRCellNode),
				typeof(SubfileNode),
				typeof(SubfileInSubpanelNode)
			};
		}
		#endregion

		#region GetDynamicMethods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			// Stays empty and is returned as is when no layout elements node is found.
			ICollection<MethodDefAttribute> result = new BaseCollection<MethodDefAttribute>();
			LayoutNodes.LayoutDefinitionUIElementsNode layoutElementsNode = GetLayoutDefinitionUIElements();
			if (layoutElementsNode != null)
			{
				// The root element is cast directly, so a root of any other type throws
				// InvalidCastException.
				LayoutNodes.LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutNodes.LayoutDefinitionRootNode)layoutElementsNode.FormDesignerPart.RootElement;

				// Get Controls and Variables transformationMaps:
				Dictionary<string, string> controlTransformationMap = new Dictionary<string, string>();
				Dictionary<string, string> variableTransformationMap = new Dictionary<string, string>();
				Dictionary<string, string> eventMap = new Dictionary<string, string>();
				// The root fills all three maps for this node; each event then resolves its final
				// name pattern against them.
				layoutDefinitionRootNode.GetControlsAndVariablesTransformationMap(this, controlTransformationMap, variableTransformationMap, eventMap);

				//generate the event for the layout: one for each UIEvent in the layout definition
				foreach (LayoutNodes.LayoutDefinitionEventNode layoutEvent in layoutDefinitionRootNode.GetLayoutDefinitionEventNodes())
				{
					// Because of short-circuiting, unflagged events are always added without
					// touching Parent; flagged events need a BaseGridNode parent whose
					// ShouldIncludeRowSelection returns true.
					if (!layoutEvent.IncludeOnlyIfGridElementsAreSelectable || (Parent as BaseGridNode).ShouldIncludeRowSelection())
					{
						// Name, type and visibility are copied from the layout event; only the
						// name pattern depends on the maps built above.
						MethodDefAttribute methodDef = new MethodDefAttribute(
						    layoutEvent.MethodName,
						    layoutEvent.MethodType,
						    layoutEvent.MethodVisibilityTypeEnum,
						    layoutEvent.GetFinalGenerationEventNamePattern(controlTransformationMap, variableTransformationMap, eventMap),
						    false
						    );
						result.Add(methodDef);
					}
				}
			}
			return result;
		}
		#endregion

		#region GetMethod
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetMethod(MethodDefAttribute method)
		{
			// The InternalId of a generated method definition holds the layout event name, which
			// is used here to find the event node.
			string eventName = (string)method.InternalId;
			LayoutNodes.LayoutDefinitionUIElementsNode layoutElementsNode = GetLayoutDefinitionUIElements();
			LayoutNodes.LayoutDefinitionEventNode layoutEvent = (LayoutNodes.LayoutDefinitionEventNode) ((LayoutNodes.LayoutDefinitionRootNode)layoutElementsNode.FormDesignerPart.RootElement).GetLayoutDefinitionEventNode(eventName);

			// The source text comes from the root's GetDynamicEvent, keyed by the event node's
			// InternalId and this node.
			return ((LayoutNodes.LayoutDefinitionRootNode)layoutElementsNode.FormDesignerPart.RootElement).GetDynamicEvent(layoutEvent.InternalId, this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetStandardMethodSource(string eventId)
		{
			LayoutNodes.LayoutDefinitionRootNode rootNodeLayoutDefinition = ((LayoutNodes.LayoutDefinitionRootNode) GetLayoutDefinitionUIElements().FormDesignerPart.RootElement);
			// Same lookup as GetMethod, but keyed directly by an event id string and with no
			// intermediate variables.
			return rootNodeLayoutDefinition.GetDynamicEvent(rootNodeLayoutDefinition.GetLayoutDefinitionEventNode(eventId).InternalId, this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetMethodParameters(MethodDefAttribute method)
		{
			// No parameter text is supplied for the generated methods.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			// Parameters the user edited are not kept for these methods.
			return false;
		}
		#endregion

		#endregion

		#region Datasource methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			// Precedence is BaseTrn, then DataProvider, then BasedOnSDT by object type; for
			// example, a grid with both BaseTrn and DataProvider set gives Transaction, and one
			// based on a transaction-typed SDT reference gives Business_Component.
			if (Parent is BaseGridNode)
			{
				BaseGridNode parentGridNode = Parent as BaseGridNode;
				if (parentGridNode.BaseTrn != null)
					return Datasource_Enum.Transaction;
				if (parentGridNode.DataProvider != null)
					return Datasource_Enum.DataProvider;
				if (parentGridNode.BasedOnSDT != null && parentGridNode.BasedOnSDT.Type == ObjClass.SDT)
					return Datasource_Enum.SDT;
				if (parentGridNode.BasedOnSDT != null && parentGridNode.BasedOnSDT.Type == ObjClass.Transaction)
					return Datasource_Enum.Business_Component;
				// Also reached when BasedOnSDT is set to an object of any other type.
				return Datasource_Enum.Transaction;
			}

			// Without a grid parent, the same precedence is applied to this node's own properties,
			// again defaulting to Transaction.
			if (BaseTrn != null)
				return Datasource_Enum.Transaction;
			if (DataProvider != null)
				return Datasource_Enum.DataProvider;
			if (BasedOnSDT != null && BasedOnSDT.Type == ObjClass.SDT)
				return Datasource_Enum.SDT;
			if (BasedOnSDT != null && BasedOnSDT.Type == ObjClass.Transaction)
				return Datasource_Enum.Business_Component;
			return Datasource_Enum.Transaction;
		}

		#endregion

		#region UpdateVariableContent

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutNodes.LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> invalidVariableNode = new List<BaseDesignerNode>();
			// The query is lazy and is evaluated again on each Any call below.
			IEnumerable<LayoutNodes.LayoutDefinitionVariableNode> definititionNodes = layoutElements.Children.Where(v => v is LayoutNodes.LayoutDefinitionVariableNode).Select(v => v as LayoutNodes.LayoutDefinitionVariableNode);
			foreach (LayoutVariableNode layoutVariable in GetChildrenByType<LayoutVariableNode>())
			{
				// Variables with no slot name are never removed here; CanDeleteChild lets the user
				// delete exactly these.
				if (String.IsNullOrEmpty(layoutVariable.LayoutSlotName))
					continue;
				// The match ignores case, so a slot "CustomerName" is kept when the definition has
				// "customername".
				if (!definititionNodes.Any(varDefinition => String.Compare(varDefinition.InternalName, layoutVariable.LayoutSlotName, StringComparison.OrdinalIgnoreCase) == 0))
				{
					invalidVariableNode.Add(layoutVariable);
				}
			}
			// Removal happens after the loop so the children are not changed while they are being
			// enumerated.
			Children.RemoveAll(invalidVariableNode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutNodes.LayoutDefinitionUIElementsNode layoutElements,  
			List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt )
		{
			// Collects the object keys of attributes already represented by a layout variable, so
			// primary key attributes are not added twice.
			List<EntityKey> foundVariables = new List<EntityKey>();

			foreach (LayoutNodes.LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutNodes.LayoutDefinitionVariableNode>())
			{
				// A slot counts as missing only when no child of any type has a LayoutSlotName
				// equal to it, ignoring case.
				if (Children.All(v => StringComparer.OrdinalIgnoreCase.Compare(v.GetPropertyValue<string>(Properties.GridElement.LayoutSlotName), varDefinition.InternalName) != 0))
				{
					LayoutVariableNode node = new LayoutVariableNode(this, this.FormDesignerPart);
					node.LayoutSlotName = varDefinition.InternalName;
					node.Source = GetLayoutVariableSourceFromDataSource();

					// The new node takes its remaining properties from the key, description and
					// image attributes, the candidate attributes and the slot definition.
					node.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition );

					if (node.BasedOn != null)
					{
						foundVariables.Add(node.BasedOn.ObjKey);
					}

					// Only Variable-sourced nodes get a candidate internal name: the attribute's
					// name when based on an attribute, otherwise the slot name.
					if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
					{
						if (node.IsBasedOnAttribute())
						{
							node.CandidateInternalName = (new KBObjectReference(node.AttributeBasedOn())).GetName(Model);
						}
						else
						{
							node.CandidateInternalName = node.LayoutSlotName;
						}
					}

					AddNewChild(node);
				}
			}

			// Keys of all existing layout variables are added as well, including the nodes just
			// created, since AddNewChild made them children.
			foundVariables.AddRange(GetChildrenByType<LayoutVariableNode>().Where(v => v.BasedOn != null).Select(v => v.BasedOn.ObjKey));
			// Each primary key attribute not yet covered gets its own node with no slot name,
			// marked as the selected key.
			foreach (AbstractAttribute att in pkAtts.Where(x => !foundVariables.Contains(x.BasedOn.ObjKey)))
			{
				LayoutVariableNode node = new LayoutVariableNode(this, this.FormDesignerPart);
				node.Source = GetLayoutVariableSourceFromDataSource();
				node.BasedOn = att.BasedOn;
				node.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
				node.SelectedKey = true;
				if (node.Source == DynamicLayoutVariableSourceEnum.Variable)
				{
					// Unlike slot-bound nodes, a key node not based on an attribute gets no
					// candidate internal name here.
					if (node.IsBasedOnAttribute())
					{
						node.CandidateInternalName = (new KBObjectReference(node.AttributeBasedOn())).GetName(Model);
					}
				}
				AddNewChild(node);
			}
		}

		#region GetLayoutVariableSourceFromDataSource
		[MethodImpl(MethodImplOptions.NoInlining)]
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			// Transaction keeps DefaultSource; DataProvider and Variable map to Variable; SDT and
			// Business_Component map to SDT; any other value also keeps DefaultSource.
			DynamicLayoutVariableSourceEnum newSource = DefaultSource;
			// Converts the Node's datasource enum into the variable enum
			switch (GetSelectedSourceFromParent())
			{
				case Datasource_Enum.Transaction:
					newSource = DefaultSource;
					break;
				case Datasource_Enum.DataProvider:
				case Datasource_Enum.Variable:
					newSource = DynamicLayoutVariableSourceEnum.Variable;
					break;
				case Datasource_Enum.SDT:
				case Datasource_Enum.Business_Component:
					newSource = DynamicLayoutVariableSourceEnum.SDT;
					break;
			}
			return newSource;
		}
		#endregion

		#endregion

		#region Get Abstract Web Form

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// The abstract web form for this interface is always the detail view.
			return GetDetailAbstractWebForm(webFormPart);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			// The definition is loaded from the DynamicLayout object's own FormDesignerPart,
			// resolved in this part's model.
			LayoutNodes.LayoutDefinitionRootNode layoutDefinition = (LayoutNodes.LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> eventTransformationMap = GetMethodNameTransformationMap(layoutDefinition);
			
			BaseGridNode gridParent = Parent as BaseGridNode;
			string SDTname = null;
			// Parent is used as a BaseGridNode here; the SDT name is passed only for SDT grids and
			// stays null otherwise.
			if (gridParent.GridProperties == BaseGridNode.GridType_Enum.SDTGrid)
				SDTname = gridParent.ContentInfo.Name;
			bool isMultiRecord = gridParent.IsCollection;

			// The root element is passed with an as-cast, so it is null when the root is not a
			// WebFormNode.
			return layoutDefinition.GetGridAbstractWebForm(this, FormDesignerPart.RootElement as WebFormNode, orders, conditions, maxRows, SDTname, isMultiRecord, eventTransformationMap);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetDetailAbstractWebForm(WebFormPart webFormPart)
		{
			LayoutNodes.LayoutDefinitionRootNode layoutDefinition = (LayoutNodes.LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			Dictionary<string, string> eventTransformationMap = GetMethodNameTransformationMap(layoutDefinition);
			// Detail and grid views share the same event name map, built from the same definition.
			return layoutDefinition.GetDetailAbstractWebForm(eventTransformationMap, this, FormDesignerPart.RootElement as WebFormNode);
		}

		#endregion

		#region SwitchGridViewToDetailView / SwitchDetailViewToGridView

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SwitchToGridView")]
		public string GenerateSwitchGridViewCode()
		{
			// No code is generated when there is no ICollectionView ancestor or it does not allow
			// switching views.
			ICollectionView collectionView = GetParentOfType<ICollectionView>(this);
			if (collectionView == null || !collectionView.AllowContentViewSwitching)
				return null;
			//create the code
			StringBuilder code = new StringBuilder(); 
			IGridElementContent This = this; //inside an extension method, this is actually the IGridElementContent, this reference can be used to call the extension methods
			// The generated code is appended to the builder by the extension method, using this
			// node's slot name and the ancestor's view options.
			This.AddSwitchGridViewCode(this.GetLayoutSlotName(), GetParentOfType<ICollectionView>(this).GetAvailableContentViewOptions(), code);
			return code.ToString();
		}

		#endregion


		#region GetMethodNameTransformationMap
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutNodes.LayoutDefinitionRootNode layoutDefinitionRootNode)
		{
			//
			// Map: XMLMethodName --> FinalMethodName
			//
			Dictionary<string, string> eventMap = new Dictionary<string, string>();

			//
			// 1. Generic events
			//
			if (Parent is BaseGridNode)
			{
				// A layout definition method whose InternalId the parent grid also defines is
				// mapped from the definition's event name to the grid's event name.
				IDictionary<string, MethodDefAttribute> parentMethodDef = (Parent as BaseGridNode).GetMethodDefinitionDictionary();
				foreach (MethodDefAttribute methodDef in layoutDefinitionRootNode.GetMethodDefinitionDictionary().Values)
				{
					if (parentMethodDef.ContainsKey(methodDef.InternalId))
					{
						string eventId = layoutDefinitionRootNode.GetEventNameFromId(methodDef.InternalId);
						eventMap.Add(eventId, (Parent as BaseGridNode).GetEventNameFromId(methodDef.InternalId));
					}
				}
			}

			//
			// 2. Generated events
			//
			foreach (MethodDefAttribute methodDef in GetDynamicMethods())
			{
				LayoutNodes.LayoutDefinitionEventNode layoutDefEvent = layoutDefinitionRootNode.GetLayoutDefinitionEventNode(methodDef.InternalId);
				// Each generated event maps the layout event's "Event" name to this node's name
				// for that method; Dictionary.Add throws on duplicate keys, so keys must be unique
				// across both steps.
				eventMap.Add(layoutDefEvent.GetEventNameFromId("Event"), GetEventNameFromId(methodDef.InternalId));
			}
			return eventMap;
		}
		#endregion

		#region GetVariables
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// The iterator is lazy; each auxiliary variable yields one FormVariable whose two
			// arguments are both its name.
			foreach (Variable variable in GetLayoutDefinitionUIElements().FormDesignerPart.GetAuxiliarVariables())
			{
				yield return new FormVariable(variable.Name, variable.Name);
			}
		}
		#endregion

		#region GetDynamicVariables
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<VariableDefAttribute> GetDynamicVariables()
		{
			Collection<VariableDefAttribute> col = new Collection<VariableDefAttribute>();
			LayoutNodes.LayoutDefinitionRootNode layoutDefinitionRootNode = (LayoutNodes.LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;
			foreach (Variable var in layoutDefinitionRootNode.GetAuxiliarVariables())
			{
				// The doubled braces escape the placeholder, so a variable Total yields the
				// pattern "{InternalName}_Total", the same form as the class-level SDTVariable
				// pattern.
				col.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Invisible, string.Format("{{InternalName}}_{0}", var.Name), false));
			}
			return col;
		}
		#endregion

		#region CanDeleteChild
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			// Slot-bound variables follow the layout definition and cannot be deleted; only layout
			// variables with no slot name can.
			return ((child is LayoutVariableNode) && String.IsNullOrEmpty((child as LayoutVariableNode).LayoutSlotName));
		}
		#endregion

		#region SDT Variable

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetSDTVariableName()
		{
			// "SDTVariable" is the id declared by the VariableDef attribute on this class.
			return GetVariableNameFromId("SDTVariable");
		}
		#endregion
	}
	#endregion

}
