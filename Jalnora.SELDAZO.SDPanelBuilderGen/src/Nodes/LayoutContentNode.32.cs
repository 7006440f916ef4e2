/*
 * Keeps a designer node in step with a referenced SDPanel that serves as a dynamic layout, and
 * turns that layout into generated layout XML, event code and variables for the panel that holds
 * the node. When the layout reference changes, OnDynamicLayoutChanged reads the layout's UI
 * element definitions. It creates or removes child nodes for variable, action and text block
 * slots, adds attribute and action sections, and then reorders the content children to follow the
 * layout. Generation serializes the layout panel to XML and picks the layout element that matches
 * the target platform and orientation. Each content child then rewrites its own part, and
 * controls, events and auxiliary variables are renamed using maps built by
 * GetControlsAndVariablesTransformationMap. Event source copied from the layout is rewritten with
 * the same maps plus a method-name map, and the data source comes from the parent grid when there
 * is one, otherwise from this node's own properties.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Core.UI;
using Artech.Core.UI.Designer;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.SDPanelBuilderGen.Commands;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Wizards;
using Artech.Packages.Patterns.Objects;
using GarmeLin.WorkWithDevices;
using GarmeLin.WorkWithDevices.Objects;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// The node declares ManagesChildrenSet, so its children are built by the layout
	/// synchronisation below rather than chosen by the user. The VariableDef declares the template
	/// variable whose id "SDTVariable" is the one GetVariables yields and BasedOnSDTVariableName
	/// resolves, with the name pattern "{InternalName}_SDT".
	/// </summary>
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Layout", ManagesChildrenSet = true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Template, "{InternalName}_SDT", true)]
	internal class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator
		, IDynamicVariablesGenerator, INodeIsVisibleProperty, ISDLayoutGenerator, ICanDeleteChildNode
	{
		public override string InternalCaption
		{
			get
			{
				// With a layout set, the caption reads "Content (" plus the layout object's name
				// plus ")". Without one, the caption falls back to the internal name.
				if (DynamicLayout != null)
				{
					return "Content (" + DynamicLayout.GetName(FormDesignerPart.Model) + ")";
				}
				else
				{
					return InternalName;
				}
			}
		}

		/// <summary>
		/// The reference is restricted to SDPanel objects and declared as a weak external
		/// reference. Every generation method below resolves it through FormDesignerPart.Model and
		/// casts the result without a null check, so it must be set before any layout, method or
		/// variable is generated.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(SDPanel), DeclareReferences=Jalnora.Udm.Framework.References.ReferenceType.WeakExternal)]
		public KBObjectReference DynamicLayout
		{
			get { return GetPropertyValue<KBObjectReference>("DynamicLayout"); }
			set { SetPropertyValue("DynamicLayout", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("")]
		public DynamicLayoutVariableSourceEnum DefaultSource
		{
			get { return GetPropertyValue<DynamicLayoutVariableSourceEnum>("DefaultSource"); }
			set { SetPropertyValue("DefaultSource", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof (Transaction))]
		public KBObjectReference BaseTrn
		{
			get { return GetPropertyValue<KBObjectReference>("BaseTrn"); }
			set { SetPropertyValue("BaseTrn", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof (Jalnora.Genexus.Common.Objects.DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof (SDT))]
		public KBObjectReference BasedOnSDT
		{
			get { return GetPropertyValue<KBObjectReference>("BasedOnSDT"); }
			set { SetPropertyValue("BasedOnSDT", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The three data-source properties are hidden when the node sits inside a
			// LayoutGridNode, because the grid supplies the source there. DefaultSource is never
			// shown, and any other property is visible.
			switch (propertyName)
			{
				case "BasedOnSDT":
				case "BaseTrn":
				case "DataProvider":
					return !(this.Parent is LayoutGridNode);
				case "DefaultSource":
					return false;
			}
			return true;
		}

		/// <summary>
		/// The order matters. Variable slots are filled before the attribute sections, so that the
		/// "Unused" import inference in ExtractAttributesToInclude can see which attributes those
		/// variables already bind. Reordering runs last so it also covers the nodes added here.
		/// </summary>
		public void OnDynamicLayoutChanged()
		{
			LayoutDefinitionUIElementsNode layoutElements = ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
			
			UpdateVariableSlotsInLayout(layoutElements);
			UpdateActionSlotsInLayout(layoutElements);
			UpdateTextblockSlotsInLayout(layoutElements);

			UpdateAttributesSectionsInLayout(layoutElements);
			UpdateActionsSectionsInLayout(layoutElements);

			ReorderContentNodes(layoutElements);
		}

		/// <summary>
		/// Every child implementing IDynamicLayoutContentNode is taken out and then re-added in the
		/// order of the layout's elements, matched by LayoutSlotName. Other children stay where
		/// they are, so the content nodes end up after them. A content node whose slot name matches
		/// no layout element is not re-added, and when two nodes share a slot name only the first
		/// one comes back.
		/// </summary>
		private void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> auxVarNodesToKeepOrder = new List<BaseDesignerNode>();

			//Remove all content nodes to keep order.
			foreach (var n in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				auxVarNodesToKeepOrder.Add(n);
			}
			this.Children.RemoveAll(auxVarNodesToKeepOrder);

			//Recreate order.
			foreach (var layoutDefinitionNode in layoutElements.Children)
			{
				// FirstOrDefault yields null when no existing content node matches a layout
				// element; such layout elements are skipped.
				Func<BaseDesignerNode, bool> lambda = delegate(BaseDesignerNode n) { return ((IDynamicLayoutContentNode) n).LayoutSlotName == layoutDefinitionNode.InternalName; };
				BaseDesignerNode orderedNode = auxVarNodesToKeepOrder.FirstOrDefault(lambda);
				if (orderedNode != null)
				{
					this.Children.Add(orderedNode);
				}
			}
		}

		/// <summary>
		/// This step runs only when a base object exists and it yields at least one candidate
		/// attribute. Otherwise, existing variable nodes are left untouched, stale slots included,
		/// because the removal step is skipped too.
		/// </summary>
		private void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<AbstractAttribute> candidateAttributes = null;
			AbstractAttribute pkAtt, datt, iatt;

			KBObject baseKBObject = this.GetBaseKBObjectFromParent();		

			if (baseKBObject != null)
			{
				candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();

				if (candidateAttributes != null && candidateAttributes.Count > 0)
				{
					GetSignificantAttributes(candidateAttributes, out pkAtt, out datt, out iatt);
					UpdateVariableContents(candidateAttributes, layoutElements, pkAtt, datt, iatt);
					RemoveInvalidVariableNodes(layoutElements);
				}
			}
		}

		/// <summary>
		/// Two passes. The first adds a LayoutActionNode for each action definition that no
		/// existing action child claims through its LayoutSlotName, and copies its properties from
		/// the definition. The second removes action children whose slot name no longer appears
		/// among the layout's action definitions. Existing matching nodes are kept as they are.
		/// </summary>
		private void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> auxNodesToRemove = new List<BaseDesignerNode>();
			LayoutActionNode node;

			//Update and Create from layout.
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// All is true when no child is an action node with this slot name, which also
				// holds when there are no children at all.
				if (this.Children.All(tv => !(tv is LayoutActionNode) || ((LayoutActionNode)tv).LayoutSlotName != actionDefinition.InternalName))
				{
					node = new LayoutActionNode(this, (FormDesignerPart)FormDesignerPart);
					node.LayoutSlotName = actionDefinition.InternalName;
					node.InferPropertiesFromLayout(actionDefinition);			
					AddNewChild(node);
				}
			}

			//Remove actions whose slot no longer exists in the layout.
			IEnumerable<LayoutDefinitionActionNode> lambdaNodes = layoutElements.Children.Where(v => v is LayoutDefinitionActionNode).Select(v => v as LayoutDefinitionActionNode);

			foreach (LayoutActionNode action in this.GetChildrenByType<LayoutActionNode>())
			{
				if (lambdaNodes.Where(tv => tv.InternalName == action.LayoutSlotName).Count() != 0)
				{
					continue;
				}
				auxNodesToRemove.Add(action);
			}

			this.Children.RemoveAll(auxNodesToRemove);
		}

		/// <summary>
		/// This follows the same two-pass pattern as the action slots, but for text blocks. A new
		/// node takes the slot name both as its LayoutSlotName and as its candidate internal name.
		/// </summary>
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> auxNodesToRemove = new List<BaseDesignerNode>();
			TextBlockNode node;

			//Update and Create from layout.
			foreach (LayoutDefinitionTextblockNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>())
			{
				if (this.Children.All(layoutNode => !(layoutNode is TextBlockNode) || ((TextBlockNode)layoutNode).LayoutSlotName != actionDefinition.InternalName))
				{
					node = new TextBlockNode(this, (FormDesignerPart)FormDesignerPart);					
					node.LayoutSlotName = actionDefinition.InternalName;
					node.CandidateInternalName = actionDefinition.InternalName;
					AddNewChild(node);
				}
			}

			//Remove text blocks whose slot no longer exists in the layout.
			IEnumerable<LayoutDefinitionTextblockNode> lambdaNodes = layoutElements.Children.Where(v => v is LayoutDefinitionTextblockNode).Select(v => v as LayoutDefinitionTextblockNode);
			foreach (TextBlockNode node1 in this.GetChildrenByType<TextBlockNode>())
			{
				int localCount = lambdaNodes.Where(t => t.InternalName == node1.LayoutSlotName).Count();
				if (localCount == 0)
				{
					auxNodesToRemove.Add(node1);
				}
			}

			this.Children.RemoveAll(auxNodesToRemove);
		}

		/// <summary>
		/// For each attributes definition in the layout, a new AttributesNode named after the
		/// definition is added, and its children are filled with the attributes chosen by
		/// ExtractAttributesToInclude. Without a base object, nothing is added.
		/// </summary>
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObject = this.GetBaseKBObjectFromParent();

			List<AbstractAttribute> candidateAttributes = null;

			if (baseKBObject == null)
			{
				return;
			}

			candidateAttributes = ObjectStructureHelper.GetStructureInference(baseKBObject).GetCandidateAttributes();

			foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				AttributesNode attSec = new AttributesNode(this, (FormDesignerPart)FormDesignerPart);
				attSec.CandidateInternalName = attsNodes.InternalName;
				attSec.LayoutSlotName = attsNodes.InternalName;

				this.AddNewChild(attSec);

				foreach (AbstractAttribute att in ExtractAttributesToInclude(candidateAttributes, attsNodes))
				{
					// The child type follows the data source. SDT sources yield SDT fields,
					// Variable sources yield variables based on the attribute, and Attribute
					// sources yield attribute references. For any other source value, no child is
					// added for that attribute.
					switch (this.GetLayoutVariableSourceFromDataSource())
					{
						case DynamicLayoutVariableSourceEnum.SDT:
						{
							SDTVariableNode varNode = new SDTVariableNode(attSec, (FormDesignerPart)FormDesignerPart);
							varNode.CandidateInternalName = att.CandidateInternalName;
							varNode.Field = att.Name;
							varNode.Visible = att.VisibleDefault;
							attSec.AddNewChild(varNode);
							break;
						}
						case DynamicLayoutVariableSourceEnum.Variable:
						{
							VariableNode variableNode = new VariableNode(attSec, (FormDesignerPart)FormDesignerPart);
							variableNode.CandidateInternalName = att.CandidateInternalName;
							variableNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
							variableNode.Visible = att.VisibleDefault;
							attSec.AddNewChild(variableNode);
							break;
						}
						case DynamicLayoutVariableSourceEnum.Attribute:
						{
							AttributeNode attNode = new AttributeNode(attSec, (FormDesignerPart)FormDesignerPart);
							attNode.CandidateInternalName = att.CandidateInternalName;
							attNode.Attribute = new KBObjectReference((att.BasedOn.ObjKey));
							attNode.Visible = att.VisibleDefault;
							attSec.AddNewChild(attNode);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Each actions definition gets a new ActionsNode named after it. The node is created
		/// empty, and nothing here fills it.
		/// </summary>
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actsNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionSec = new ActionsNode(this, (FormDesignerPart)FormDesignerPart);
				actionSec.CandidateInternalName = actsNodes.InternalName;
				actionSec.LayoutSlotName = actsNodes.InternalName;

				this.AddNewChild(actionSec);
			}
		}

		/// <summary>
		/// The layout definition's AttributeImportInference decides the result. "All" returns every
		/// candidate. "Unused" drops candidates whose key is already bound by a layout variable
		/// child, either directly or through an attribute-based BasedOn. Any other value returns an
		/// empty sequence.
		/// </summary>
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<AbstractAttribute> ret;
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					ret = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					BaseCollection<EntityKey> usedAttsKeys = new BaseCollection<EntityKey>();

					foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
					{

						if (var.Attribute != null)
						{
							usedAttsKeys.Add(var.Attribute.EntityKey);
						}

						if (var.BasedOn != null && var.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							usedAttsKeys.Add(var.BasedOn.ObjKey);
						}
					}

					// The Where is lazy. It is evaluated when the caller enumerates it, after
					// usedAttsKeys has been filled above.
					ret = candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));

					break;
				//None
				default:
					ret = Enumerable.Empty<AbstractAttribute>();
					break;
			}
			return ret;
		}

		/// <summary>
		/// When the parent is a BaseGridNode, only the grid's source is consulted, in this order:
		/// transaction, data provider, then grid SDT. This node's own BaseTrn, DataProvider and
		/// BasedOnSDT are ignored in that case, even when the grid has no source. Outside a grid,
		/// this node's properties are tried in the same order. The method returns null when nothing
		/// is set.
		/// </summary>
		public KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode node;
			if (this.Parent is BaseGridNode)
			{
				node = this.Parent as BaseGridNode;
				if (node.BaseTrn != null)
				{
					return node.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
				}
				else if (node.DataProvider != null)
				{
					return node.DataProvider.GetKBObject(this.FormDesignerPart.Model);
				}
				else if (node.GridSDT != null)
				{
					return node.GridSDT.GetKBObject(this.FormDesignerPart.Model);
				}
			}
			else if (this.BaseTrn != null)
			{
				return this.BaseTrn.GetKBObject(this.FormDesignerPart.Model);
			}
			else if (this.DataProvider != null)
			{
				return DataProvider.GetKBObject(this.FormDesignerPart.Model);
			}
			else if (this.BasedOnSDT != null)
			{
				return BasedOnSDT.GetKBObject(this.FormDesignerPart.Model);
			}

			return null;
		}

		/// <summary>
		/// Maps the base object's type to a data source kind: transaction to DataBase, data
		/// provider to Program, SDT to SDT, procedure to EntireForm. Any other object type raises
		/// SDPanelDesignerException. With no base object, the result is DataBase.
		/// </summary>
		private Datasource_Enum GetSelectedSource()
		{
			var dtpg = this.GetBaseKBObjectFromParent();
			if (dtpg != null)
			{
				if (dtpg is Transaction)
				{
					return Datasource_Enum.DataBase;
				}
				else if (dtpg is Jalnora.Genexus.Common.Objects.DataProvider)
				{
					return Datasource_Enum.Program;
				}
				else if (dtpg is SDT)
				{
					return Datasource_Enum.SDT;
				}
				else if (dtpg is Procedure)
				{
					return Datasource_Enum.EntireForm;
				}
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.ObjectIsNotValidSourceForLayoutBasedRegion, dtpg.Name));
			}

			return Datasource_Enum.DataBase;
		}

		/// <summary>
		/// Removes layout variable children whose LayoutSlotName matches no variable definition in
		/// the layout. A variable with an empty slot name never matches one, so user-added
		/// variables are removed as well.
		/// </summary>
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			List<BaseDesignerNode> varNodesToRemove = new List<BaseDesignerNode>();

			//Remove variables whose slot no longer exists in the layout.
			IEnumerable<LayoutDefinitionVariableNode> lambdaNodes = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
			foreach (LayoutVariableNode var in this.GetChildrenByType<LayoutVariableNode>())
			{
				LayoutVariableNode local_var = var;
				var count = lambdaNodes.Where(tv => tv.InternalName == local_var.LayoutSlotName).Count();
				if (count != 0)
				{
					continue;
				}
				varNodesToRemove.Add(var);
			}

			this.Children.RemoveAll(varNodesToRemove);
		}

		/// <summary>
		/// Creates one LayoutVariableNode per variable definition that has no existing variable
		/// child with the same slot name. The node's source is decided before its properties are
		/// inferred, and inference receives the significant attributes together with the whole
		/// candidate list.
		/// </summary>
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, AbstractAttribute pkAtt, AbstractAttribute datt, AbstractAttribute iatt)
		{
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (this.Children.All(tv => ((tv as LayoutVariableNode) != null) ? ((tv as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName) : true))
				{
					LayoutVariableNode varNode = new LayoutVariableNode(this, this.FormDesignerPart);
					varNode.LayoutSlotName = varDefinition.InternalName;
					varNode.Source = this.GetLayoutVariableSourceFromDataSource();

					varNode.InferPropertiesFromDatasource(pkAtt, datt, iatt, candidateAttributes, varDefinition);

					this.AddNewChild(varNode);
				}
			}
		}

		/// <summary>
		/// DataBase sources keep DefaultSource, Program and EntireForm sources become Variable, and
		/// SDT sources become SDT. Each call resolves the base object again through
		/// GetSelectedSource, which throws for unsupported object types.
		/// </summary>
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum source = DefaultSource;
			switch (this.GetSelectedSource())
			{
				case Datasource_Enum.DataBase:
				{
					source = DefaultSource;
					break;
				}
				case Datasource_Enum.Program:
				{
					source = DynamicLayoutVariableSourceEnum.Variable;
					break;
				}
				case Datasource_Enum.SDT:
				{
					source = DynamicLayoutVariableSourceEnum.SDT;
					break;
				}
				case Datasource_Enum.EntireForm:
				{
					source = DynamicLayoutVariableSourceEnum.Variable;
					break;
				}
			}
			return source;
		}

		/// <summary>
		/// The primary key is chosen only when exactly one candidate is a primary key. The
		/// description and image attributes are the last matching candidates in list order.
		/// Example: for [Id(PK), Name(desc), Photo(image), Title(desc)] the result is pkAtt=Id,
		/// datt=Title, iatt=Photo, and with two key attributes pkAtt stays null.
		/// </summary>
		private static void GetSignificantAttributes(List<AbstractAttribute> candidateAttributes, out AbstractAttribute pkAtt, out AbstractAttribute datt, out AbstractAttribute iatt)
		{
			pkAtt = null;
			datt = null;
			iatt = null;

			if (candidateAttributes.Where(att => att.IsPrimaryKey).Count() == 1)
			{
				pkAtt = candidateAttributes.Where(att => att.IsPrimaryKey).First();
			}

			foreach (AbstractAttribute att in candidateAttributes)
			{
				if (att.IsDescriptionAttribute)
				{
					datt = att;
				}
				if (att.IsImageAttribute)
				{
					iatt = att;
				}
			}
		}

		/// <summary>
		/// Works on a freshly serialized copy of the layout panel. It selects the user region for
		/// the target layout, rewrites it for the parent grid, and returns its outer XML.
		/// </summary>
		internal string GetGridLayout(LayoutSize s, XmlNode layoutRoot)
		{
			KBObject f = (KBObject)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);
			LayoutDefinitionRootNode node = (LayoutDefinitionRootNode)f.Parts.Get<FormDesignerPart>().RootElement;

			XmlNode root = this.GetDynamicLayoutFormUserRegionRoot(f, node, layoutRoot);
			this.ApplyGridTransformations(root, node, layoutRoot, s);
			return root.OuterXml;
		}

		/// <summary>
		/// The parent must be a BaseGridNode, because its grid control name, default action and SDT
		/// collection are written into the grid element found with the layout's grid XPath. A
		/// missing grid element raises SDPanelDesignerException.
		/// </summary>
		public void ApplyGridTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			LayoutDefinitionUIElementsNode layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			List<XmlNode> modifiedNodes = new List<XmlNode>();
			Dictionary<string, string> controlsMap = new Dictionary<string, string>(); Dictionary<string, string> variablesMap = new Dictionary<string, string>();

			//Get variables and controls updated name.
			this.GetControlsAndVariablesTransformationMap(controlsMap, variablesMap);

			XmlNode constructUserRegionRoot = node.SelectSingleNode(rootNode.GridXpathSearchExpression);
			if (constructUserRegionRoot == null)
			{
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECDynamicLayoutFormDoesNotContainGrid, DynamicLayout.GetName(FormDesignerPart.Model), rootNode.GetControlNameFromId("Grid")));
			}

			BaseGridNode parentNode = this.Parent as BaseGridNode;
			constructUserRegionRoot.Attributes["controlName"].Value = parentNode.GetControlNameFromId("Grid");
			if (parentNode.ShouldGenerateDefaultAction())
			{
				SDLayoutHelper.SetProperty(constructUserRegionRoot, "defaultAction", parentNode.GetEventNameFromId("DefaultAction"));
			}

			if (parentNode.GridType == GridType_Enum.SDTGrid)
			{
				SDLayoutHelper.SetProperty(constructUserRegionRoot, "collection", parentNode.GetSDTCollection());
			}

			// The custom properties are a single string, so variable names are replaced as plain
			// substrings, in the dictionary's enumeration order.
			if (constructUserRegionRoot.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null)
			{
				string constructUserRegionRootCustomProperties = constructUserRegionRoot.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value;
				foreach (KeyValuePair<string, string> kv in variablesMap)
				{
					constructUserRegionRootCustomProperties = constructUserRegionRootCustomProperties.Replace(kv.Key, kv.Value);
					// Each variable name is also replaced in its XML-escaped form (& as &amp;),
					// because the custom properties value may hold the names escaped or unescaped.
					constructUserRegionRootCustomProperties = constructUserRegionRootCustomProperties.Replace(kv.Key.Replace("&", "&amp;"), kv.Value.Replace("&", "&amp;"));
				}
				constructUserRegionRoot.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = constructUserRegionRootCustomProperties;
			}

			// The grid element is recorded as already rewritten before the auxiliary variables and
			// the children are processed. The list is then handed on to each child's
			// ApplyTransformation.
			modifiedNodes.Add(constructUserRegionRoot);

			ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			// Control and event renaming runs last, after the children have rewritten their parts
			// of the XML.
			AddNamespaceToControlNamesAndEvents(node, rootNode, controlsMap, variablesMap);
		}

		/// <summary>
		/// This is the non-grid counterpart of GetGridLayout. It picks the same user region but
		/// applies only the auxiliary variable, child and renaming steps.
		/// </summary>
		internal string GetDetailLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var kBObject = (KBObject)DynamicLayout.GetKBObject(FormDesignerPart.Model);
			var rootNode = (LayoutDefinitionRootNode)kBObject.Parts.Get<FormDesignerPart>().RootElement;

			XmlNode constructUserRegionRoot = GetDynamicLayoutFormUserRegionRoot(kBObject, rootNode, layoutRoot);
			ApplyDetailTransformations(constructUserRegionRoot, rootNode, layoutRoot, s);

			return constructUserRegionRoot.OuterXml;
		}

		public void ApplyDetailTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, XmlNode layoutRoot, LayoutSize s)
		{
			Dictionary<string, string> controlsMap = new Dictionary<string, string>();
			Dictionary<string, string> variablesMap = new Dictionary<string, string>();
			LayoutDefinitionUIElementsNode layoutNode;
			List<XmlNode> modifiedNodes;

			this.GetControlsAndVariablesTransformationMap(controlsMap, variablesMap);
			layoutNode = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
			modifiedNodes = new List<XmlNode>();

			this.ApplyAuxiliarVariableTransformations(node, rootNode, modifiedNodes, layoutRoot, s);
			this.ApplyChildrenTransformations(node, rootNode, layoutNode, modifiedNodes, layoutRoot, s);
			this.AddNamespaceToControlNamesAndEvents(node, rootNode, controlsMap, variablesMap);
		}

		/// <summary>
		/// Each controlName attribute equal to a map key, anywhere in the document, is set to the
		/// mapped name, one map entry at a time. Then each onClickEvent naming a layout event is
		/// pointed at this node's event for the same method name.
		/// </summary>
		private void AddNamespaceToControlNamesAndEvents(XmlNode node, LayoutDefinitionRootNode rootNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			//Into panel.
			foreach (KeyValuePair<string, string> kv in controlNameMap)
			{
				foreach (XmlNode modifiedNode in node.SelectNodes(string.Format("//*[@controlName=\"{0}\"]", kv.Key)))
				{
					SDLayoutHelper.SetProperty(modifiedNode, "controlName", kv.Value);
				}
			}

			//Into events.
			foreach (LayoutDefinitionEventNode eventNode in rootNode.GetLayoutDefinitionEventNodes())
			{
				foreach (XmlNode modifiedNode in node.SelectNodes(string.Format("//*[@onClickEvent=\"{0}\"]", eventNode.GetLayoutEventName())))
				{
					SDLayoutHelper.SetProperty(modifiedNode, "onClickEvent", this.GetEventNameFromId(eventNode.MethodName));
				}
			}
		}

		/// <summary>
		/// Within the given node, every data element whose attribute is "&amp;" plus an auxiliary
		/// variable's name is rewritten to "&amp;" plus the name GetVariableNameFromId returns for
		/// that variable, and the element is recorded as modified.
		/// </summary>
		private void ApplyAuxiliarVariableTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			//Into variables
			foreach (Variable automatic_variable in LayoutContentNode.GetAuxiliarVariables(rootNode))
			{
				foreach (XmlNode modifiedNode in node.SelectNodes(string.Format(".//data[@attribute=\"&{0}\"]", automatic_variable.Name)))
				{
					modifiedNode.Attributes["attribute"].Value = "&" + this.GetVariableNameFromId(automatic_variable.Name);
					modifiedNodes.Add(modifiedNode);
				}
			}
		}

		private void ApplyChildrenTransformations(XmlNode node, LayoutDefinitionRootNode rootNode, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// Only children implementing IDynamicLayoutContentNode take part, in their current
			// order, which ReorderContentNodes aligns with the layout.
			foreach (IDynamicLayoutContentNode lRNode in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				lRNode.ApplyTransformation(node,layoutNode,modifiedNodes, layoutRoot, s);
			}
		}

		/// <summary>
		/// The layout generator entry point always produces the detail form of the layout, never
		/// the grid form.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			return this.GetDetailLayout(s, layoutRoot);
		}

		/// <summary>
		/// Builds a map from layout event names to generated event names. The first part covers
		/// methods that the layout defines and the parent also defines, by internal id. The second
		/// part covers this node's dynamic methods. Dictionary.Add throws if the same layout event
		/// name comes up twice.
		/// </summary>
		public Dictionary<string, string> GetMethodNameTransformationMap(LayoutDefinitionRootNode layoutRootNode)
		{
			Dictionary<string, string> methodMap = new Dictionary<string, string>();

			IDictionary<string, MethodDefAttribute> parentMethodDefs = this.Parent.GetMethodDefinitionDictionary();
			foreach (MethodDefAttribute node in layoutRootNode.GetMethodDefinitionDictionary().Values)
			{
				if (parentMethodDefs.ContainsKey(node.InternalId))
				{
					methodMap.Add(layoutRootNode.GetEventNameFromId(node.InternalId), this.Parent.GetEventNameFromId(node.InternalId));
				}
			}

			foreach (MethodDefAttribute parentmethodDefs in this.GetDynamicMethods())
			{
				LayoutDefinitionEventNode node = layoutRootNode.GetLayoutDefinitionEventNode(parentmethodDefs.InternalId);
				// GetLayoutDefinitionEventNode is looked up by the dynamic method's internal id.
				// Its "Event" name is the key that the Do statements in layout source refer to.
				methodMap.Add(node.GetEventNameFromId("Event"), this.GetEventNameFromId(parentmethodDefs.InternalId));
			}

			return methodMap;
		}

		/// <summary>
		/// Fills the two caller-supplied maps. The grid rename is added first with Add, the content
		/// children then add their own entries, and auxiliary variables are written with the
		/// indexer so they overwrite. Finally, every non-empty controlName in the layout that is
		/// still unmapped is prefixed with the parent's internal name. Example: parent "Customers"
		/// and control "Button1" give "Customers_Button1".
		/// </summary>
		public void GetControlsAndVariablesTransformationMap(Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			var dynamicLayout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model) as SDPanel;
			var layout = dynamicLayout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			//Rename grid.
			if (this.Parent is BaseGridNode)
			{
				controlNameMap.Add(layout.GetControlNameFromId("Grid"), this.Parent.GetControlNameFromId("Grid"));
			}

			//Get variables and controls updated name.
			LayoutDefinitionUIElementsNode layoutNode = layout.GetChildByType<LayoutDefinitionUIElementsNode>();
			foreach (IDynamicLayoutContentNode lRNode in this.Children.Where(n => n is IDynamicLayoutContentNode))
			{
				lRNode.AddControlsToTransformationMap( layoutNode, controlNameMap, variableNameMap);
			}

			//Write single variables.
			foreach (Variable variable in GetAuxiliarVariables(layout))
			{
				variableNameMap["&" + variable.Name] = "&" + this.GetVariableNameFromId(variable.Name);
			}

			//Fill unused ids.
			XmlDocument dynamicLayoutDoc = GetDynamicLayoutFrom(dynamicLayout);
			foreach (XmlNode node in dynamicLayoutDoc.SelectNodes("//*[@controlName][@controlName!=\"\"]"))
			{
				if (!controlNameMap.ContainsKey(node.Attributes["controlName"].Value))
				{
					controlNameMap[node.Attributes["controlName"].Value] = this.Parent.InternalName + "_" + node.Attributes["controlName"].Value;
				}
			}
		}

		/// <summary>
		/// Changing the layout is offered only outside a grid, while opening the layout is always
		/// offered.
		/// </summary>
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!(this.Parent is BaseGridNode))
			{
				yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandChangeLayout();
			}
			yield return new Jalnora.SELDAZO.SDPanelBuilderGen.Commands.CommandOpenLayout();
		}

		/// <summary>
		/// No child types are offered to the user, because children come only from layout
		/// synchronisation.
		/// </summary>
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			yield break;
		}

		/// <summary>
		/// Returns one method definition per event node of the layout, in the layout's order. Each
		/// carries the layout's method name, type and visibility, and a generation name pattern
		/// computed from the control and variable maps of this node.
		/// </summary>
		public ICollection<MethodDefAttribute> GetDynamicMethods()
		{
			ICollection<MethodDefAttribute> dynamicMethodDef = new BaseCollection<MethodDefAttribute>();
			var panelNode = this.GetLayoutDefinitionUIElements();
			var layoutRootNode = (LayoutDefinitionRootNode)panelNode.FormDesignerPart.RootElement;
			var dynamicLayout = panelNode.FormDesignerPart.KBObject;

			var tranObjectDemoForm = new XmlDocument();
			var tranObjectDemoFormNode = tranObjectDemoForm.CreateElement("detail");
			((SDPanel)dynamicLayout).PatternPart.PanelElement.ToXml(tranObjectDemoFormNode, SerializationFormat.Master10_7);
			tranObjectDemoForm.AppendChild(tranObjectDemoFormNode);

			Dictionary<string, string> controlsMap = new Dictionary<string, string>(); Dictionary<string, string> variablesMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlsMap, variablesMap);

			foreach(LayoutDefinitionEventNode node in layoutRootNode.GetLayoutDefinitionEventNodes())
			{
				MethodDefAttribute methodNode = new MethodDefAttribute(
					node.MethodName,
					node.MethodType, 
					node.MethodVisibilityTypeEnum,
					node.GetFinalGenerationEventNamePattern(controlsMap, variablesMap),
					false
				);

				dynamicMethodDef.Add(methodNode);
			}

			return dynamicMethodDef;
		}

		/// <summary>
		/// Looks up the layout event by the method's internal id and returns its user-defined
		/// source after the name mapping in GetMappedSource.
		/// </summary>
		public override string GetMethod(MethodDefAttribute method)
		{
			var panelNode = this.GetLayoutDefinitionUIElements();
			var layoutTemplateNode = panelNode.Parent as LayoutDefinitionRootNode;
			LayoutDefinitionEventNode layoutEventNode = layoutTemplateNode.GetLayoutDefinitionEventNode(method.InternalId);
			return GetMappedSource(layoutEventNode.GetUserDefinedEventSource(), panelNode);
		}

		/// <summary>
		/// Same as GetMethod but for standard events, which are looked up by event id on the layout
		/// root.
		/// </summary>
		public string GetStandardMethodSource(string eventId)
		{
			LayoutDefinitionUIElementsNode layoutNode = this.GetLayoutDefinitionUIElements();
			var layoutRootNode = (LayoutDefinitionRootNode)layoutNode.FormDesignerPart.RootElement;
			return GetMappedSource(layoutRootNode.GetStandardEventNameSourceFromId(eventId), layoutNode);
		}

		/// <summary>
		/// A null source stays null. Otherwise three regex passes run in order: control names, then
		/// variables, then method names in Do statements. Each passes its matches to a
		/// ControlMatchEvaluator built over the matching map.
		/// </summary>
		private string GetMappedSource(string layoutSource, LayoutDefinitionUIElementsNode layoutElements)
		{
			if(layoutSource == null)
			{
				return null;
			}

			KBObject dynamicLayout = layoutElements.FormDesignerPart.KBObject;
			var layoutRootNode = (LayoutDefinitionRootNode)layoutElements.FormDesignerPart.RootElement;

			XmlDocument layoutTransform = GetDynamicLayoutFrom(dynamicLayout);
			
			Dictionary<string,string> controlMap = new Dictionary<string, string>(); Dictionary<string,string> variableMap = new Dictionary<string, string>();
			this.GetControlsAndVariablesTransformationMap(controlMap, variableMap);

			Dictionary<string, string> methodMap = this.GetMethodNameTransformationMap(layoutRootNode);

			// A name is matched only when a non-word character stands on each side of it.
			layoutSource = Regex.Replace(layoutSource, @"\W(\w+)\W", new ControlMatchEvaluator(controlMap).Evaluator );
			// A variable is "&", a letter, then letters, digits or underscores, optionally
			// followed by one non-word character.
			layoutSource = Regex.Replace(layoutSource, @"(&[a-zA-Z][a-zA-Z_0-9]*)\W?", new ControlMatchEvaluator(variableMap).Evaluator );
			// Matches "Do" followed by whitespace and a quoted name, so that called subroutines
			// can be mapped through methodMap.
			layoutSource = Regex.Replace(layoutSource, @"Do[\s\t]+([\x27\x22].+[\x27\x22])", new ControlMatchEvaluator(methodMap).Evaluator);
			layoutSource = this.RemoveUnneededSlots(layoutSource);

			return layoutSource;
		}

		private string RemoveUnneededSlots(string eventSource)
		{
			return eventSource;
		}

		public string GetMethodParameters(MethodDefAttribute method)
		{
			return null;
		}

		public bool KeepUserParameters(MethodDefAttribute methodDef)
		{
			return false;
		}

		/// <summary>
		/// One template variable definition is produced per auxiliary variable of the layout. The
		/// doubled braces keep a literal placeholder, so "Total" gives the pattern
		/// "{InternalName}_Total".
		/// </summary>
		public ICollection<VariableDefAttribute> GetDynamicVariables()
		{
			ICollection<VariableDefAttribute> dynamicVarDef = new List<VariableDefAttribute>();
			KBObject dynamicLayout = this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model);

			foreach (Variable var in GetAuxiliarVariables((LayoutDefinitionRootNode)dynamicLayout.Parts.Get<FormDesignerPart>().RootElement))
			{
				dynamicVarDef.Add(new VariableDefAttribute(var.Name, VariableVisibilityType_Enum.Template, string.Format("{{InternalName}}_{0}", var.Name), false));
			}
			
			return dynamicVarDef;
		}

		/// <summary>
		/// Yields lazily. Each auxiliary variable is cloned into the target variables part under
		/// its original name as id, and when BasedOnSDT is set an SDT-typed variable is added under
		/// the id "SDTVariable".
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			LayoutDefinitionRootNode layoutRootNode = (LayoutDefinitionRootNode)this.DynamicLayout.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement;

			foreach (Variable var in LayoutContentNode.GetAuxiliarVariables(layoutRootNode))
			{
				Variable clonedVar = (Variable)var.Clone(varPart);
				yield return new FormVariable(clonedVar, var.Name);
			}

			//LayoutBasedRegion format specific variables.
			if (this.BasedOnSDT != null)
			{
				Variable sdtVar = new Variable(varPart);
				SDT sdt = this.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;

				sdtVar.SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(sdt, eDBType.GX_SDT));
				yield return new FormVariable(sdtVar, "SDTVariable");
			}
		}

		internal string BasedOnSDTVariableName() 
		{
			return GetVariableNameFromId("SDTVariable");
		}	

		/// <summary>
		/// Only layout variable children without a layout slot can be deleted, so nodes bound to a
		/// slot stay.
		/// </summary>
		public bool CanDeleteChild(BaseDesignerNode child)
		{
			return child is LayoutVariableNode && string.IsNullOrEmpty(((LayoutVariableNode)child).LayoutSlotName);
		}

		/// <summary>
		/// Resolves the layout reference each time and returns the UI elements node of the layout's
		/// designer root.
		/// </summary>
		internal LayoutDefinitionUIElementsNode GetLayoutDefinitionUIElements()
		{
			return ((LayoutDefinitionRootNode)DynamicLayout.GetKBObject(FormDesignerPart.Model).Parts.Get<FormDesignerPart>().RootElement).GetChildByType<LayoutDefinitionUIElementsNode>();
		}

		/// <summary>
		/// Serializes the SDPanel's panel element into a newly created document under a "detail"
		/// root element. A new document is built on every call.
		/// </summary>
		private static XmlDocument GetDynamicLayoutFrom(object layout)
		{
			GarmeLin.WorkWithDevices.Objects.SDPanel template = layout as GarmeLin.WorkWithDevices.Objects.SDPanel;

			XmlDocument detail = new XmlDocument();
			XmlElement tranObjectDemoFormData = (XmlElement)detail.CreateElement("detail");
			template.PatternPart.PanelElement.ToXml(tranObjectDemoFormData, SerializationFormat.Master10_7);
			detail.AppendChild(tranObjectDemoFormData);

			return detail;
		}

		/// <summary>
		/// Platform and orientation come from the target layout root, and a missing attribute on
		/// either side counts as a match. The first layout element is the fallback, and each later
		/// matching element replaces it, so the last match wins. Example: target Platform A;
		/// layouts B, A and one without a platform, and the one without a platform is chosen. The
		/// user region is then selected from it with the definition's XPath.
		/// </summary>
		private static XmlNode GetDynamicLayoutFormUserRegionRoot(object layout, object definitionRoot, object layoutRoot)
		{
			string platform; string orientation; XmlNode s;
			LayoutDefinitionRootNode node = (LayoutDefinitionRootNode)definitionRoot;
			XmlNode rootLayoutNode = (XmlNode)layoutRoot;

			if (rootLayoutNode.Attributes["Platform"] != null)
			{
				platform = rootLayoutNode.Attributes["Platform"].Value;
			}
			else
			{
				platform = null;
			}

			if (rootLayoutNode.Attributes["Orientation"] != null)
			{
				orientation = rootLayoutNode.Attributes["Orientation"].Value;
			}
			else
			{
				orientation = null;
			}

			XmlDocument dynamicLayoutDoc = GetDynamicLayoutFrom(layout);
			s = dynamicLayoutDoc.SelectSingleNode("//layout");

			foreach (XmlNode n in dynamicLayoutDoc.SelectNodes("//layout"))
			{
				string layoutPlatform = n.Attributes["Platform"] != null ? n.Attributes["Platform"].Value : null;
				string layoutOrientation = n.Attributes["Orientation"] != null ? n.Attributes["Orientation"].Value : null;
				bool check = true;

				if (platform != null && layoutPlatform != null)
				{
					check = check && layoutPlatform == platform;
				}

				if (orientation != null && layoutOrientation != null)
				{
					check = check && layoutOrientation == orientation;
				}
				
				if (check)
				{
					s = n;
				}
			}

			return s.SelectSingleNode(node.UserRegionXpathSearchExpression);
		}

		/// <summary>
		/// Auxiliary variables are the layout panel's variables that are neither standard nor among
		/// those the layout root last generated. The query is deferred and runs when the result is
		/// enumerated.
		/// </summary>
		private static IEnumerable<Variable> GetAuxiliarVariables(object layoutRootNode)
		{
			IEnumerable<string> layoutGeneratedVariables = ((BaseDesignerRootNode)layoutRootNode).LastGeneratedVariables();
			return from @var in (((BaseDesignerNode)layoutRootNode).FormDesignerPart.KBObject as SDPanel).GetPart().Variables
				   where !layoutGeneratedVariables.Contains(@var.Name) && !@var.IsStandard	
				   select @var;
		}

		public override int GetHelpPageId()
		{
			return 20896;
		}
	}
}
