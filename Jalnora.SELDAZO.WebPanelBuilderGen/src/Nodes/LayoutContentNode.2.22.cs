/*
 * Keeps this content node's children in step with the dynamic layout web panel it references, and
 * reads settings from that panel. OnDynamicLayoutChanged acts only when the layout's structure
 * version differs from the one last recorded. It then refreshes variable, action and textblock
 * slots and the attribute and action sections, reorders the dynamic children to follow the
 * layout's UI elements, and records the version. Validation compares the form's structure version
 * with the layout root's. The column lookup parses the layout's web form XML, then a second XML
 * document stored in an attribute of its grid element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using LanviRa.Resources;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.KBControls;
using Jalnora.SELDAZO.ObjectDesigner.IDE;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UISections;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), ManagesChildrenSet = true, InternalNameVisible = false, CaptionProperties = "DynamicLayout")]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.DoesNotExist, "{InternalName}_SDT", true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.DoesNotExist, "{InternalName}_InvisibleControlsSection", true)]

	internal partial class LayoutContentNode : BaseDesignerNode	, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Returns 1 when no dynamic layout is set, when the grid has no custom properties
		/// attribute, or when no property matches propName. Otherwise it parses that property's
		/// Value text as an integer, so a Value of "3" yields 3.
		/// </summary>
		int GetColumnsForScreenSize(string propName)
		{
			if ((DynamicLayout == null))
				return 1;
			string content = DynamicLayout.GetKBObject(((KBObjectPart)FormDesignerPart).Model).Parts.Get<WebFormPart>().Content;
			
			XmlAttribute elementCProp = null;
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(content);
				// Uses the first grid element anywhere in the form XML; the custom properties
				// attribute holds XML as text, which is loaded into a second document below.
				elementCProp = doc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
			}
			
			if ((elementCProp != null))
			{
				string propertiesDef = elementCProp.Value;
				{
					XmlDocument doc2 = new XmlDocument();
					doc2.LoadXml(propertiesDef);
					// Finds the Name element whose text equals propName, then reads the Value
					// element beside it through the shared parent.
					XmlNode column = doc2.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					if ((column != null))
					{
						return Int32.Parse(column.ParentNode.SelectSingleNode("./Value").InnerText);
					}
				}
				
			}
			
			//default number of columns.
			return 1;
		}
		
		/// <summary>
		/// Fails with an error naming both versions when they differ, for example a layout root at
		/// 5 and a form at 4.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			WebFormNode formNode = FormDesignerPart.RootElement as WebFormNode;
			LayoutDefinitionRootNode rootNode = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((KBObjectPart)FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement;
			if ((formNode.WebFormStructure != rootNode.StructureVersion))
			{
				output.Add(new OutputError(string.Format(KBCoreStringTable.FormDesignerInvalidContentPageStructureVersion, rootNode.StructureVersion, formNode.WebFormStructure)));
				return false;
			}
			
			return true;
		}
		
		public void OnDynamicLayoutChanged()
		{
			if ((DynamicLayout == null))
				return;
			LayoutDefinitionRootNode root = (LayoutDefinitionRootNode)((WebPanel)DynamicLayout.GetKBObject(((KBObjectPart)FormDesignerPart).Model)).Parts.Get<FormDesignerPart>().RootElement;
			{
				// Skips all slot updates when the recorded version already matches, so the refresh
				// runs once for each change to the layout structure.
				if (LastDynamicLayoutStructureVersionNumber == root.StructureVersion)
					return;
			}
			LayoutDefinitionUIElementsNode uiNode = root.GetChildByType<LayoutDefinitionUIElementsNode>();
			UpdateVariableSlotsInLayout(uiNode);
			UpdateActionSlotsInLayout(uiNode);
			UpdateTextblockSlotsInLayout(uiNode);
			UpdateAttributesSectionsInLayout(uiNode);
			UpdateActionsSectionsInLayout(uiNode);
			{
				// Reordering comes after every update so that newly appended nodes are placed too.
				// The version is stored last, so an exception thrown earlier leaves it unchanged
				// and the refresh runs again on the next call.
				ReorderContentNodes(uiNode);
				LastDynamicLayoutStructureVersionNumber = root.StructureVersion;
			}
		}
		/// <summary>
		/// Removes the children that implement IDynamicLayoutContentNode, then re-adds them in the
		/// order of the layout's UI element children.
		/// </summary>
		void ReorderContentNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			var customNodesTemp = new List<BaseDesignerNode>();
			foreach (var sectionDefNode in Children.Where(n => n is IDynamicLayoutContentNode))
			{
				customNodesTemp.Add(sectionDefNode);
			}
			
			Children.RemoveAll(customNodesTemp);
			foreach (var layoutDefinitionNode in layoutElements.Children)
			{
				// Matches on the Name property, using an empty string where it is unset, and adds
				// the first node whose name matches.
				Children.Add(customNodesTemp.FirstOrDefault(n=>n.Properties.GetValue<string>("Name", "")== layoutDefinitionNode.Properties.GetValue<string>("Name", "")));
			}
			
			Children.AddRange(customNodesTemp.Where(c=>(c as IDynamicLayoutContentNode) == null));
		}
		
		/// <summary>
		/// Returns early when the parent has no base KB object, when its descriptor does not infer
		/// structures, or when the candidate attribute list is null or empty.
		/// </summary>
		void UpdateVariableSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject o = null;
			IStructureInference str = null;
			List<AbstractAttribute> candidates = null;
			List<AbstractAttribute> extattr = null;
			AbstractAttribute colortopattr;
			AbstractAttribute colorbottomattr;
			{
				o = GetBaseKBObjectFromParent();
				if ((o == null))
					return;
				
				{
					str = o.TypeDescriptor.ObjectDescriptor as IStructureInference;
					if ((str == null))
						return;
				}
				
				{
					candidates = str.GetCandidateAttributes();
					if ((candidates == null))
						return;
				}
				
				if ((candidates.Count <= 0))
					return;
				// Collects the extra attributes and the top and bottom color attributes that
				// UpdateVariableContents needs with the candidates.
				str.GetSignificantAttributes(out extattr, out colortopattr, out colorbottomattr);
				UpdateVariableContents(candidates, layoutElements, extattr, colortopattr, colorbottomattr);
				//Remove Objects not in structure.
				RemoveInvalidVariableNodes(layoutElements);
			}
		}
		
		/// <summary>
		/// Both root-control lookups delegate to the layout root of the dynamic layout panel; this
		/// one passes the current node.
		/// </summary>
		internal object GetFreeStyleGridItemRootControlName()
		{
			return ((LayoutDefinitionRootNode)(((WebPanel)(DynamicLayout.GetKBObject(((KBObjectPart)FormDesignerPart).Model))).Parts).Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootControlName(this);
		}
		
		internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
		{
			return ((LayoutDefinitionRootNode)(((WebPanel)(DynamicLayout.GetKBObject(((KBObjectPart)FormDesignerPart).Model))).Parts).Get<FormDesignerPart>().RootElement).GetFreeStyleGridItemRootClasses();
		}
		
		void UpdateActionSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			// The query is lazy, so the removal check below reads the layout's current action
			// children again for each dynamic node.
			IEnumerable<LayoutDefinitionActionNode> actionDefinitions = (from v in
                                                                                                                 layoutElements.Children.Where(v=>v is LayoutDefinitionActionNode)
                                                              select v as LayoutDefinitionActionNode);
			
			foreach (LayoutDefinitionActionNode actionDefinition in layoutElements.GetChildrenByType<LayoutDefinitionActionNode>())
			{
				// Adds a DynamicLayoutActionNode for each action definition whose name has no
				// child yet, copying the name and ActionDefAtInternalName.
				if ((Children.All(c=>!(c is DynamicLayoutActionNode) || ((DynamicLayoutActionNode)c).Name != actionDefinition.Name)))
				{
					DynamicLayoutActionNode childNode = new DynamicLayoutActionNode(this, FormDesignerPart);
					childNode.Name = actionDefinition.Name;
					childNode.ActionDefAtInternalName = actionDefinition.ActionDefAtInternalName;
					AppendChild(childNode);
				}
			}
			
			// Collects stale action nodes first and removes them only after the loop, so the
			// children are not changed while they are being enumerated.
			List<BaseDesignerNode> dynamicNodesWithRemovedSlots = new List<BaseDesignerNode>();
			foreach (DynamicLayoutActionNode dynamicNode in GetChildrenByType<DynamicLayoutActionNode>())
			{
				if ((actionDefinitions.Where(v=>v.Name == dynamicNode.Name).Count() == 0))
				{
					dynamicNodesWithRemovedSlots.Add(dynamicNode);
				}
				
			}
			
			this.Children.RemoveAll(dynamicNodesWithRemovedSlots);
		}
	}
}
