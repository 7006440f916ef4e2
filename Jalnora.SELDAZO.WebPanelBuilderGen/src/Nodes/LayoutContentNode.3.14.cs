/*
 * Keeps the children of a layout content node in step with a layout definition's UI elements.
 * Definition textblocks, attribute groups and action groups become designer child nodes. Textblock
 * and variable children that match no definition element are gathered into a list first and
 * removed together afterwards, so the child set stays unchanged while it is being walked.
 * Attribute sections are filled from the candidate attributes of a base object. That object comes
 * from an enclosing grid when the parent is one, and otherwise from this node's own transaction,
 * data provider or SDT, in that order of precedence.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Artech.Genexus.Common.Exceptions;

using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Helpers.Cache;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Strategies;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Menus;
using Artech.Architecture.UI.Framework.Packages;

using LanviRa.Utils;
using LanviRa.Resources;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.ProgramBindings;

using Jalnora.SELDAZO.Common.Sources;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Types.GXCommon;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Properties;

using Jalnora.SELDAZO.ObjectDesigner.StructureValidations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Properties = Jalnora.SELDAZO.WebPanelBuilderGen.Properties.Resources;
using Resources = LanviRa.Resources.Icons;
using Jalnora.SELDAZO.ObjectDesigner.AttributesRepository;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), InternalNameVisible = false, CaptionProperties = "DynamicLayout", ManagesChildrenSet = true)]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.Table, ControlVisibilityType_Enum.TableOfBCContainer, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.TableOfBCContainer, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator,
														   IDynamicVariablesGenerator, INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent,
														   ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{
		/// <summary>
		/// Adds a TextBlockNode for each definition textblock that has no child yet, then drops
		/// children whose textblock entity key appears in no definition. The add step matches
		/// references with !=, while the removal step compares EntityKey values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateTextblockSlotsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			var toDelete = new List<BaseDesignerNode>();
			var textblocks = layoutElements.GetChildrenByType<LayoutDefinitionTextblockNode>();
			foreach(var actionDefinition in textblocks)
			{
				KBObjectReference reference = actionDefinition.Action;
				// All(...) turns false as soon as one existing child points at this reference, so
				// the definition is skipped and no duplicate is created. With no TextBlockNode
				// children All is true, and a node is added for every definition.
				if (!GetChildrenByType<TextBlockNode>().All(d => d.Textblock != reference))
				{
					continue;
				}
				TextBlockNode actionNode = new TextBlockNode(this, (ObjectDesigner.FormDesignerPart)this.GetFormDesignerPart());
				actionNode.Textblock = reference;
				actionNode.CopyFrom(actionDefinition);
				this.AddNode(actionNode);
			}
			// This query is lazy, so it is run again over layoutElements for every child checked
			// below.
			var uILfontslist = from v in layoutElements.Where(v => v is LayoutDefinitionTextblockNode) select v as LayoutDefinitionTextblockNode;
			foreach (var txt in this.GetChildrenByType<TextBlockNode>())
			{
				// A child survives only if at least one definition textblock has the same entity
				// key. For example, definitions for K1 and K2 keep children for K1 and K2 and mark
				// a child for K3 for removal.
				if (uILfontslist.Where(p => p.Action.EntityKey == txt.Textblock.EntityKey).Count() == 0)
				{
					toDelete.Add(txt);
				}
			}
			// Removing after the loop keeps the child set unchanged while it is enumerated.
			this.RemoveAll(toDelete);
		}

		/// <summary>
		/// Builds one AttributesNode per definition attributes group and fills it with nodes for
		/// the attributes that the group's inference mode selects. Without a base object nothing is
		/// added at all.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject kbobject = this.GetBaseKBObjectFromParent();
			if(kbobject == null)
			{
				return;
			}

			// The cast throws if the base object does not implement IStructureInference. The
			// candidate list is fetched once and shared by every group.
			var candidateAtts = ((IStructureInference)kbobject).GetCandidateAttributes();
			foreach (var attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
			{
				// The section is added to this node before its contents are worked out, so it
				// exists even when no attributes are selected.
				var attsSection = new AttributesNode(this, (ObjectDesigner.FormDesignerPart)this.GetFormDesignerPart());
				attsSection.CopyFrom(attsNodes);
				this.AddNode(attsSection);
				var attsToInclude = this.ExtractAttributesToInclude(candidateAtts, attsNodes);
				AttributeNode attrNode = null;
				VariableNode varNode = null;
				SDTVariableNode sdtvarNode = null;
				// The source kind is read once per group. A value not handled below leaves the
				// section empty, since both switches fall to default.
				var layoutSource = GetLayoutVariableSourceFromDataSource();
				foreach (var att in attsToInclude)
				{
					// This switch creates the node kind for the source. Attribute nodes reference
					// the attribute's parent object key, variables are based on that key, and SDT
					// variables take the full type name.
					switch (layoutSource)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							attrNode = new AttributeNode(attsSection, (ObjectDesigner.FormDesignerPart)this.GetFormDesignerPart());
							attrNode.Attribute = new KBObjectReference(att.ParentKBObject.EntityKey);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							varNode = new VariableNode(attsSection, (ObjectDesigner.FormDesignerPart)this.GetFormDesignerPart());
							varNode.BasedOn = new Common.Types.BasedOnReference(att.ParentKBObject.EntityKey);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							sdtvarNode = new SDTVariableNode(attsSection, (ObjectDesigner.FormDesignerPart)this.GetFormDesignerPart());
							sdtvarNode.ObjectName = att.FullTypeName;
							break;
						default:
							break;
					}
					// This switch names the node made above and attaches it to the section. Both
					// switches branch on the same layoutSource, so each case here uses the node
					// that was just set in the matching case above.
					switch (layoutSource)
					{
						case DynamicLayoutVariableSourceEnum.Attribute:
							attrNode.Name = att.Name;
							attsSection.AddNode(attrNode);
							break;
						case DynamicLayoutVariableSourceEnum.Variable:
							varNode.Name = att.Name;
							attsSection.AddNode(varNode);
							break;
						case DynamicLayoutVariableSourceEnum.SDT:
							sdtvarNode.Name = att.Name;
							attsSection.AddNode(sdtvarNode);
							break;
						default:
							break;
					}
					
				}
			}
		}

		/// <summary>
		/// Adds one ActionsNode per definition actions group, and PathType is assigned explicitly
		/// after CopyFrom. Existing action sections are not removed here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (var actionsNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				var actionsSection = new ActionsNode(this, (ObjectDesigner.FormDesignerPart)this.GetFormDesignerPart());
				actionsSection.CopyFrom(actionsNodes);
				actionsSection.PathType = actionsNodes.PathType;
				this.AddNode(actionsSection);
			}
		}

		/// <summary>
		/// Chooses which candidates a group imports, based on its inference mode. All returns the
		/// candidate list itself, while None and any other mode return an empty sequence.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<ObjectDesigner.AbstractAttribute> ExtractAttributesToInclude(List<ObjectDesigner.AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			IEnumerable<ObjectDesigner.AbstractAttribute> toRet;
			AttributeImportInferenceEnum attImportInference = attsNodes.AttributeImportInference;
			switch (attImportInference)
			{
				case AttributeImportInferenceEnum.All:
					toRet = candidateAtts;
					break;
				case AttributeImportInferenceEnum.Unused:
					// Collects keys already used by variable children, either directly through
					// Attribute or through a BasedOn of attribute type.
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

					// A deferred filter over the key set built above. For example, candidates A, B
					// and C, with one child on A and one based on C, yield only B.
					toRet = from c in candidateAtts where !usedAttsKeys.Contains(c.EntityKey) select c;
					break;
				case AttributeImportInferenceEnum.None:
				default:
					toRet = Enumerable.Empty<ObjectDesigner.AbstractAttribute>();
					break;
			}
			return toRet;
		}

		/// <summary>
		/// Resolves the base object. When the parent is a grid, only the grid's transaction, data
		/// provider or SDT is tried, in that order. If the grid has none of these, null is returned
		/// without falling back to this node's own settings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode currentSection = this.Parent as BaseGridNode;
				if (currentSection.BaseTrn != null)
				{
					return currentSection.BaseTrn.GetKBObject(this.GetFormDesignerPart().Model);
				}
				else if (currentSection.DataProvider != null)
				{
					return currentSection.DataProvider.GetKBObject(this.GetFormDesignerPart().Model);
				}
				else if (currentSection.BasedOnSDT != null)
				{
					return currentSection.BasedOnSDT.GetKBObject(this.GetFormDesignerPart().Model);
				}
			}
			else if (this.BaseTrn != null)
			{
				// Reached only when the parent is not a grid; the same precedence then applies to
				// this node's own properties.
				return this.BaseTrn.GetKBObject(this.GetFormDesignerPart().Model);
			}
			else if (this.DataProvider != null)
			{
				return this.DataProvider.GetKBObject(this.GetFormDesignerPart().Model);
			}
			else if (this.BasedOnSDT != null)
			{
				return this.BasedOnSDT.GetKBObject(this.GetFormDesignerPart().Model);
			}
			return null;
		}

		/// <summary>
		/// Reports which data source kind is in effect, using the same precedence as
		/// GetBaseKBObjectFromParent so that both agree on the chosen source.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			if (this.Parent is BaseGridNode)
			{
				BaseGridNode currentSection = this.Parent as BaseGridNode;
				if (currentSection.BaseTrn != null)
				{
					return Datasource_Enum.Transaction;
				}
				else if (currentSection.DataProvider != null)
				{
					return Datasource_Enum.DataProvider;
				}
				else if (currentSection.BasedOnSDT != null)
				{
					return Datasource_Enum.BasedOn;
				}
			}
			else if (this.BaseTrn != null)
			{
				return Datasource_Enum.Transaction;
			}
			else if (this.DataProvider != null)
			{
				return Datasource_Enum.DataProvider;
			}
			else if (this.BasedOnSDT != null)
			{
				return Datasource_Enum.BasedOn;
			}
			// When no source is found, this returns Transaction rather than null, including under
			// a grid that has no source.
			return Datasource_Enum.Transaction;
		}

		/// <summary>
		/// Removes variable children whose Variable equals that of no definition variable node and
		/// leaves matched ones alone. With no definition variables, every variable child is
		/// removed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			var toDelete = new List<BaseDesignerNode>();
			var allAttributesWithTokens = from v in layoutElements.Where(v => v is LayoutDefinitionVariableNode) select v as LayoutDefinitionVariableNode;

			foreach (var var in this.GetChildrenByType<LayoutVariableNode>())
			{
				if (allAttributesWithTokens.Where(v => v.Variable == var.Variable).Count() == 0)
				{
					toDelete.Add(var);
				}
			}
			this.RemoveAll(toDelete);
		}
	}
}
