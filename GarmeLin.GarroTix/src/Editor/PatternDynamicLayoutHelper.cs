/*
 * Keeps a pattern-instance element's children in step with either a plain grid column list or a
 * referenced dynamic-layout web panel. The switching helpers replace or add child elements and
 * then call UpdateLayoutContent. That method reads the web panel's layout definition and resyncs
 * only when the structure version stored on the layoutContent element differs from the panel's
 * current one. A resync reconciles three kinds of slot children (variables, actions and
 * attributes): it adds a child for each definition node that lacks one and drops children whose
 * non-empty slot name no longer matches any node.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using GarmeLin.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Common.Helpers;
using Artech.Common.Framework.Commands;

namespace GarmeLin.GarroTix.Editor
{
	public static class PatternDynamicLayoutHelper
	{	
		#region Layout Content
		/// <summary>
		/// Builds one "attribute" child per root-level attribute of the related transaction, under
		/// a new "attributes" node.
		/// </summary>
		public static void CreateGridColumnsNode(PatternInstanceElement iGridElement)
		{
			PatternInstanceElement lAttributesNode = iGridElement.Children.AddNewElement("attributes");
			TransactionLevel root = ResolversBasicFunctions.FindRelatedTransaction(iGridElement).Structure.Root;
			// Decides the visibility rule for the whole grid: if any description attribute exists,
			// only description attributes are flagged; otherwise only the first attribute is.
			bool HasAttsWithDescriptionAtts = root.Attributes.Any(att => att.IsDescriptionAttribute);
			// True only during the first loop pass, so without description attributes the first
			// column alone is flagged. Example: attributes A, B and C with no description
			// attribute give A=true, B=false and C=false.
			bool showInSmall = true;
			foreach (TransactionAttribute att in root.Attributes)
			{
				PatternInstanceElement lAttNode = lAttributesNode.Children.AddNewElement("attribute");
				bool showInExtraSmall = (HasAttsWithDescriptionAtts ? att.IsDescriptionAttribute : showInSmall);
				// Runtime column selection always gets the same value as showInExtraSmall.
				bool allowColumnPersonalization = (HasAttsWithDescriptionAtts ? att.IsDescriptionAttribute : showInSmall);
				lAttNode.Attributes.SetPropertyValue("attribute", att.Attribute);
				lAttNode.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", allowColumnPersonalization);
				lAttNode.Attributes.SetPropertyValue("showInExtraSmall", showInExtraSmall);
				// Cleared after the first attribute so later attributes get false in the
				// non-description case.
				showInSmall = false;
			}
		}
		public static void UpdateFromDynamicLayoutToGrid(PatternInstanceElement baseElement)
		{
			// The parent is captured before removal because the new grid columns are attached to
			// it, taking the removed element's place.
			PatternInstanceElement objectElement = baseElement.Parent;
			objectElement.Children.Remove(baseElement);
			CreateGridColumnsNode(objectElement);
		}

		public static void UdpateFromDynamicLayoutToDynamicLayout(PatternInstanceElement layoutContent, KBObjectReference dynamicLayoutObjectReference)
		{
			layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutObjectReference);
			// -1 is meant to differ from the layout's stored structure version so that
			// UpdateLayoutContent runs a full slot resync. This holds unless the layout's own
			// version number is -1.
			layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
			UpdateLayoutContent(layoutContent);
		}
		
		public static void UpdateFromGridToDynamicLayout(PatternInstanceElement baseElement, KBObjectReference dynamicLayoutObjectReference)
		{			
			PatternInstanceElement objectElement = baseElement.Parent;
			objectElement.Children.Remove(baseElement);
			// The replacement layoutContent starts with no slot children; UpdateLayoutContent
			// fills them from the referenced layout.
			var layoutContent = objectElement.Children.AddNewElement("layoutContent");
			layoutContent.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutObjectReference);
			layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);
			UpdateLayoutContent(layoutContent);
		}

		public static void AddSecondaryView(PatternInstanceElement iGridElement, KBObjectReference dynamicLayoutObjectReference)
		{
			// Adds a layoutContent node alongside the existing grid content rather than replacing
			// it; the code value tags it as the secondary view.
			PatternInstanceElement lContentNode = iGridElement.Children.AddNewElement("layoutContent");	
			lContentNode.Attributes.SetPropertyValue("code", "SecondaryGridView");
			lContentNode.Attributes.SetPropertyValue("dynamicLayoutReference", dynamicLayoutObjectReference);
			lContentNode.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", -1);

			UpdateLayoutContent(lContentNode);
		}		

		public static void UpdateLayoutContent(PatternInstanceElement layoutContent)
		{
			KBModel model = layoutContent.Instance.Model;
			KBObjectReference dynamicLayoutObjectReference = layoutContent.Attributes.GetPropertyValue<KBObjectReference>("dynamicLayoutReference");
			// Resolves the referenced object as a web panel and takes its form designer root as
			// the layout definition.
			WebPanel dynamicLayout = dynamicLayoutObjectReference.GetKBObject(model) as WebPanel;
			LayoutDefinitionRootNode rootNode = dynamicLayout.Parts.Get<FormDesignerPart>().RootElement as LayoutDefinitionRootNode;

			// Skips all work when the stored version equals the layout's current version, so
			// repeated calls are cheap until the layout structure changes.
			if (layoutContent.Attributes.GetPropertyValue<int>("lastDynamicLayoutStructureVersionNumber") != rootNode.StructureVersionNumber)
			{
				LayoutDefinitionUIElementsNode layoutElements = rootNode.GetChildByType<LayoutDefinitionUIElementsNode>();
				UpdateVariableSlotsInLayout(layoutContent, layoutElements);
				UpdateActionsSlotsInLayout(layoutContent, layoutElements);
				UpdateAttributesSlotsInLayout(layoutContent, layoutElements);
				// Recorded only after all three syncs finish, so if one of them throws, the next
				// call retries the whole resync.
				layoutContent.Attributes.SetPropertyValue("lastDynamicLayoutStructureVersionNumber", rootNode.StructureVersionNumber);
			}
		}

		private static void UpdateAttributesSlotsInLayout(PatternInstanceElement layoutContent, LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionAttributesNode actionsDef in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				// A slot child is added only when no existing LayoutAttributes child carries this
				// definition's internal name, so repeated syncs create no duplicates.
				if (layoutContent.Children.Where(tv => tv.Type == "LayoutAttributes").Select(tv => tv.Attributes.GetPropertyValue<string>("layoutSlotName")).All(name => name != actionsDef.InternalName))
				{
					layoutContent.Children.AddNewElement("layoutAttributes").Attributes.SetPropertyValue("layoutSlotName", actionsDef.InternalName);
				}
			}
			// Removal is collected first and applied afterwards so the children collection is not
			// changed while it is being enumerated.
			List<PatternInstanceElement> instancesToRemove = new List<PatternInstanceElement>();
			IEnumerable<LayoutDefinitionAttributesNode> actionNodes = layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>();
			foreach (PatternInstanceElement layoutContentSlot in layoutContent.Children.Where(ie => ie.Type == "LayoutAttributes"))
			{
				string slotName = layoutContentSlot.Attributes.GetPropertyValue<string>("layoutSlotName");
				// Children with a null or empty slot name are kept; only named slots whose
				// definition node has gone are dropped.
				if (!string.IsNullOrEmpty(slotName) && actionNodes.Where(v => v.InternalName == slotName).Count() == 0)
				{
					instancesToRemove.Add(layoutContentSlot);
				}
			}
			layoutContent.Children.RemoveAll(instancesToRemove);
		}

		private static void UpdateActionsSlotsInLayout(PatternInstanceElement layoutContent, LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actionsDef in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				// Same add-then-prune reconciliation as the attribute slots, applied to action
				// definition nodes and LayoutActions children.
				if (layoutContent.Children.Where(tv => tv.Type == "LayoutActions").Select(tv => tv.Attributes.GetPropertyValue<string>("layoutSlotName")).All(name => name != actionsDef.InternalName))
				{
					layoutContent.Children.AddNewElement("layoutActions").Attributes.SetPropertyValue("layoutSlotName", actionsDef.InternalName);
				}
			}
			List<PatternInstanceElement> instancesToRemove = new List<PatternInstanceElement>();
			IEnumerable<LayoutDefinitionActionsNode> actionNodes = layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>();
			foreach (PatternInstanceElement layoutContentSlot in layoutContent.Children.Where(ie => ie.Type == "LayoutActions"))
			{
				string slotName = layoutContentSlot.Attributes.GetPropertyValue<string>("layoutSlotName");
				if (!string.IsNullOrEmpty(slotName) && actionNodes.Where(v => v.InternalName == slotName).Count() == 0)
				{
					instancesToRemove.Add(layoutContentSlot);
				}
			}
			layoutContent.Children.RemoveAll(instancesToRemove);
		}

		private static void UpdateVariableSlotsInLayout(PatternInstanceElement layoutContent, LayoutDefinitionUIElementsNode layoutElements)
		{
			// The transaction is looked up from the layoutContent's parent, which is the grid or
			// object element that owns it.
			KBObject tObject = ResolversBasicFunctions.FindRelatedTransaction(layoutContent.Parent);
			IStructureInference structureInference = ObjectStructureHelper.GetStructureInference(tObject);
			List<AbstractAttribute> candidateAtts = structureInference.GetCandidateAttributes();
			// With no candidate attributes, nothing is added and stale variable slots are also
			// left in place.
			if (candidateAtts != null && candidateAtts.Count > 0)
			{
				List<AbstractAttribute> tPking;
				AbstractAttribute descriptionAttribute;
				AbstractAttribute imageAttribute;
				// Fills the key attributes, the description attribute and the image attribute used
				// to infer what each new variable slot points to.
				structureInference.GetSignificantAttributes(out tPking, out descriptionAttribute, out imageAttribute);

				//Update the content of the <LayoutVariable> instances
				UpdateVariableContents(layoutContent, candidateAtts, layoutElements, tPking, descriptionAttribute, imageAttribute);

				//Remove the instances that don't point to <ITEMVARIABLE> nodes
				RemoveInvalidVariableNodes(layoutContent, layoutElements);
			}
		}

		private static void RemoveInvalidVariableNodes(PatternInstanceElement layoutContent, LayoutDefinitionUIElementsNode layoutElements)
		{
			List<PatternInstanceElement> invalidInstances = new List<PatternInstanceElement>();
			IEnumerable<LayoutDefinitionVariableNode> varNodes = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
			foreach (PatternInstanceElement item in layoutContent.Children.Where(ie => ie.Type == "LayoutVariable"))
			{
				string slotName = item.Attributes.GetPropertyValue<string>("layoutSlotName");
				// Variables added for uncovered keys have no slot name, so this check keeps them.
				if (!string.IsNullOrEmpty(slotName) && varNodes.Where(v => v.InternalName == slotName).Count() == 0)
				{
					invalidInstances.Add(item);
				}
			}
			layoutContent.Children.RemoveAll(invalidInstances);
		}

		private static void UpdateVariableContents(PatternInstanceElement layoutContent, List<AbstractAttribute> candidateAtts, LayoutDefinitionUIElementsNode layoutElements, List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt)
		{
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				// Only definition nodes without an existing LayoutVariable child get a new one;
				// existing variables keep their current settings.
				if (layoutContent.Children.Where(tv => tv.Type == "LayoutVariable").Select(tv => tv.Attributes.GetPropertyValue<string>("layoutSlotName")).All(name => name != varDefinition.InternalName))
				{
					PatternInstanceElement addedElement = layoutContent.Children.AddNewElement("layoutVariable");
					addedElement.Attributes.SetPropertyValue("layoutSlotName", varDefinition.InternalName);
					// Every new variable takes the layoutContent's defaultSource as its source.
					addedElement.Attributes.SetPropertyValue("source", layoutContent.Attributes.GetPropertyValue<string>("defaultSource"));

					AbstractAttribute inferedAttribute;
					bool selectedKey;
					// Inference picks an attribute for the slot from the keys, description, image
					// and candidate attributes, and reports whether the pick is a key.
					varDefinition.SelectAttributeBasedOnInference(pkAtts, datt, iatt, candidateAtts, out inferedAttribute, out selectedKey);
					if (inferedAttribute != null)
					{
						addedElement.Attributes.SetPropertyValue("name", inferedAttribute.Name);
						// basedOnReference and attributeReference both point to the same
						// underlying attribute object.
						addedElement.Attributes.SetPropertyValue("basedOnReference", new KBObjectReference(inferedAttribute.BasedOn.ObjKey));
						addedElement.Attributes.SetPropertyValue("attributeReference", new KBObjectReference(inferedAttribute.BasedOn.ObjKey));
						// selectedKey is written only when true, so non-key picks leave the
						// property unset.
						if (selectedKey)
						{
							addedElement.Attributes.SetPropertyValue("selectedKey", true);
						}
					}
				}
			}
			// The query is lazy and reads the children again each time it is used, so key
			// variables added in the loop below count as used for the keys that follow.
			IEnumerable<PatternInstanceElement> usedAtts = layoutContent.Children.Where(c => (c.Type == "LayoutVariable") && (c.Attributes.GetPropertyValue<KBObjectReference>("attributeReference") != null));
			// Each key attribute that no LayoutVariable references gets a variable of its own.
			// Example: key CustomerId with no slot inferred to it yields one extra slotless
			// variable with selectedKey true.
			foreach (AbstractAttribute key in pkAtts.Where(p => usedAtts.All(lv => lv.Attributes.GetPropertyValue<KBObjectReference>("attributeReference").EntityKey != p.BasedOn.ObjKey)))
			{
				PatternInstanceElement addedVariable = layoutContent.Children.AddNewElement("layoutVariable");
				addedVariable.Attributes.SetPropertyValue("source", layoutContent.Attributes.GetPropertyValue<string>("defaultSource"));
				addedVariable.Attributes.SetPropertyValue("name", key.Name);
				addedVariable.Attributes.SetPropertyValue("basedOnReference", new KBObjectReference(key.BasedOn.ObjKey));
				addedVariable.Attributes.SetPropertyValue("attributeReference", new KBObjectReference(key.BasedOn.ObjKey));
				addedVariable.Attributes.SetPropertyValue("selectedKey", true);
			}
		}
		#endregion

	}
}
