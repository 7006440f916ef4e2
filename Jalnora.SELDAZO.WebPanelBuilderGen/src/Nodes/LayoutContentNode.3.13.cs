/*
 * Part of the LayoutContentNode designer node that rebuilds its children from a layout definition
 * and produces grid web forms. Attribute and action sections of the definition become new
 * AttributesNode and ActionsNode children, and each attribute section is filled with one node per
 * included attribute. Variable definitions become LayoutVariableNode children, and children whose
 * slot no longer matches a definition are removed. The base KB object and the variable source are
 * both resolved by checking a BaseGridNode parent first and then this node's own data source
 * properties, so these helpers depend on the node already being attached to its parent.
 * GetGridAbstractWebForm hands form generation to the root layout definition node of the
 * DynamicLayout web panel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.UI;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Designer.CommandDispatcher;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.SELDAZO.ObjectDesigner.View;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutContent", false, "LanviRa.Resources.Icons, LayoutContent", typeof(Icons), ManagesChildrenSet = true,
	InternalNameVisible = false, CaptionProperties = "DynamicLayout")]
	[ControlDef("InvisibleControlsSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_InvisibleControlsSection", true)]
	[VariableDef("SDTVariable", VariableVisibilityType_Enum.Internal, "{InternalName}_SDT", true)]
	internal partial class LayoutContentNode : BaseDesignerNode, IGetCommands, IDynamicMethodsGenerator, IMethodsGenerator, IVariablesGenerator, IDynamicVariablesGenerator,
	INodeIsVisibleProperty, IAbstractWebFormGenerator, ILayoutContent, ICanDeleteChildNode, INodeGetDefaultValue, IContentPageProperties
	{

		/// <summary>
		/// Adds one AttributesNode per attributes section in layoutElements, copied from that
		/// section, and fills it with one child per attribute chosen by ExtractAttributesToInclude.
		/// Nothing is added when no base KB object can be resolved.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAttributesSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			KBObject baseKBObject = GetBaseKBObjectFromParent();
			if ((baseKBObject != null))
			{
				// The base object is cast directly to IStructureInference, so it must implement
				// that interface; the candidate list is computed once and shared by every section.
				List<AbstractAttribute> candidateAtts = ((IStructureInference)(baseKBObject)).GetCandidateAttributes();
				foreach (LayoutDefinitionAttributesNode attsNodes in layoutElements.GetChildrenByType<LayoutDefinitionAttributesNode>())
				{
					AttributesNode attributesNodes = new AttributesNode(this, FormDesignerPart);
					attributesNodes.AssignIdenticalCopyFrom(attsNodes);
					this.AddNewChild(attributesNodes);

					IEnumerable<AbstractAttribute> attributesToInclude = ExtractAttributesToInclude(candidateAtts, attsNodes);
					// This source decides whether each attribute becomes an SDTVariableNode, an
					// AttributeNode or a VariableNode.
					DynamicLayoutVariableSourceEnum variableSource = GetLayoutVariableSourceFromDataSource();

					foreach (AbstractAttribute att in attributesToInclude)
					{
						// A source value with no case here skips the attribute, so no child is
						// added for it.
						switch (variableSource)
						{
							case DynamicLayoutVariableSourceEnum.SDT:
								{
									// SDT items are matched by attribute name, while the Attribute
									// and Variable cases reference the attribute's BasedOn object
									// key; every case uses the attribute name as the layout slot.
									SDTVariableNode sdtNode = new SDTVariableNode(attributesNodes, FormDesignerPart);
									sdtNode.Attribute = att.Name;
									sdtNode.LayoutSlotName = att.Name;
									attributesNodes.AddNewChild(sdtNode);
									continue;
								}

							case DynamicLayoutVariableSourceEnum.Attribute:
								{
									AttributeNode attNode = new AttributeNode(attributesNodes, FormDesignerPart);
									attNode.Attribute = new KBObjectReference(att.BasedOn.ObjKey);
									attNode.LayoutSlotName = att.Name;
									attributesNodes.AddNewChild(attNode);
									continue;
								}

							case DynamicLayoutVariableSourceEnum.Variable:
								{
									VariableNode varNode = new VariableNode(attributesNodes, FormDesignerPart);
									varNode.BasedOn = new BasedOnReference(att.BasedOn.ObjKey);
									varNode.LayoutSlotName = att.Name;
									attributesNodes.AddNewChild(varNode);
									continue;
								}
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds one ActionsNode per actions section of layoutElements, each copied from its
		/// section, with no further children.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateActionsSectionsInLayout(LayoutDefinitionUIElementsNode layoutElements)
		{
			foreach (LayoutDefinitionActionsNode actsNodes in layoutElements.GetChildrenByType<LayoutDefinitionActionsNode>())
			{
				ActionsNode actionsNodes = new ActionsNode(this, FormDesignerPart);
				actionsNodes.AssignIdenticalCopyFrom(actsNodes);
				actionsNodes.AssignIdenticalCopyFrom(actsNodes);
				AddNewChild(actionsNodes);
			}
		}

		/// <summary>
		/// Picks attributes by the section's AttributeImportInference: All returns the full
		/// candidate list, Unused drops attributes already referenced by a LayoutVariableNode
		/// child, and any other value returns an empty sequence.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<AbstractAttribute> ExtractAttributesToInclude(List<AbstractAttribute> candidateAtts, LayoutDefinitionAttributesNode attsNodes)
		{
			switch (attsNodes.AttributeImportInference)
			{
				case AttributeImportInferenceEnum.All:
					return candidateAtts;
				case AttributeImportInferenceEnum.Unused:
					var usedAttsKeys = new BaseCollection<EntityKey>();
					// A child counts as using an attribute either through its Attribute reference
					// or through a BasedOn of type Attribute; both kinds of key go into the same
					// collection.
					foreach (var usedAtts in GetChildrenByType<LayoutVariableNode>())
					{
						if (usedAtts.Attribute != null)
						{
							usedAttsKeys.Add(usedAtts.Attribute.EntityKey);
						}
						if (usedAtts.BasedOn != null && usedAtts.BasedOn.BasedOn == BasedOnType.Attribute)
						{
							usedAttsKeys.Add(usedAtts.BasedOn.ObjKey);
						}
					}
					// The filter is lazy and runs when the caller enumerates the result; for
					// example, with candidates A, B and C and a child based on B, the result is A
					// and C.
					return candidateAtts.Where(att => !usedAttsKeys.Contains(att.BasedOn.ObjKey));
				default:
					return Enumerable.Empty<AbstractAttribute>();
			}
		}

		/// <summary>
		/// Resolves the KB object that supplies candidate attributes. Under a BaseGridNode parent
		/// only the grid's BasedOn, BaseTrn and DataProvider are tried, in that order, and this
		/// node's own properties are ignored; otherwise this node's BaseTrn, DataProvider and
		/// BasedOnSDT are tried. The first non-null reference wins, and null means no source.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private KBObject GetBaseKBObjectFromParent()
		{
			BaseGridNode gridNode;
			if (this.Parent is BaseGridNode)
			{
				gridNode = this.Parent as BaseGridNode;
				if (gridNode.BasedOn != null)
				{
					return gridNode.BasedOn.GetKBObject();
				}
				if (gridNode.BaseTrn != null)
				{
					return gridNode.BaseTrn.GetKBObject();
				}
				if (gridNode.DataProvider != null)
				{
					return gridNode.DataProvider.GetKBObject();
				}
				return null;
			}

			if (this.BaseTrn != null)
			{
				return BaseTrn.GetKBObject();
			}
			if (this.DataProvider != null)
			{
				return DataProvider.GetKBObject();
			}
			if (this.BasedOnSDT != null)
			{
				return BasedOnSDT.GetKBObject();
			}
			return null;
		}

		/// <summary>
		/// Classifies the data source with the same precedence as GetBaseKBObjectFromParent, grid
		/// parent first and then this node. When nothing is set the result is None, which
		/// GetLayoutVariableSourceFromDataSource turns into DefaultSource.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Datasource_Enum GetSelectedSourceFromParent()
		{
			BaseGridNode gridNode;
			if (this.Parent is BaseGridNode)
			{
				gridNode = this.Parent as BaseGridNode;
				if (gridNode.BasedOn != null)
				{
					return Datasource_Enum.None;
				}
				if (gridNode.BaseTrn != null)
				{
					return Datasource_Enum.Trn;
				}
				if (gridNode.DataProvider != null)
				{
					return Datasource_Enum.SDT;
				}
				return Datasource_Enum.None;
			}

			if (this.BaseTrn != null)
			{
				return Datasource_Enum.None;
			}
			if (this.DataProvider != null)
			{
				return Datasource_Enum.Trn;
			}
			if (this.BasedOnSDT != null)
			{
				return Datasource_Enum.SDT;
			}

			return Datasource_Enum.None;
		}

		/// <summary>
		/// Removes LayoutVariableNode children whose LayoutSlotName matches no variable definition
		/// in layoutElements. Children with no slot name, such as the key variables added by
		/// UpdateVariableContents, are kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RemoveInvalidVariableNodes(LayoutDefinitionUIElementsNode layoutElements)
		{
			// Deletions are collected first and removed after the loop so the child collection is
			// not changed while it is being enumerated.
			var varsToDelete = new List<BaseDesignerNode>();
			// This query is lazy and is evaluated again for each child checked by Any below.
			IEnumerable<LayoutDefinitionVariableNode> varsDefinitions = layoutElements.Children.Where(v => v is LayoutDefinitionVariableNode).Select(v => v as LayoutDefinitionVariableNode);
			foreach (LayoutVariableNode usedVar in GetChildrenByType<LayoutVariableNode>())
			{
				if (string.IsNullOrEmpty(usedVar.LayoutSlotName))
				{
					continue;
				}
				if (!varsDefinitions.Any(v => v.InternalName == usedVar.LayoutSlotName))
				{
					varsToDelete.Add(usedVar);
				}
			}
			Children.RemoveAll(varsToDelete);
		}

		/// <summary>
		/// Adds a LayoutVariableNode for each variable definition whose InternalName no child uses
		/// as its slot name, inferring its properties from the key attributes, datt, iatt and the
		/// candidates. It then adds a key variable, with SelectedKey set and no slot name, for each
		/// key attribute that none of the new variables is based on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateVariableContents(List<AbstractAttribute> candidateAttributes, LayoutDefinitionUIElementsNode layoutElements, List<AbstractAttribute> pkAtts, AbstractAttribute datt, AbstractAttribute iatt)
		{
			// Records the BasedOn keys of the variables created in this call; the key-attribute
			// loop below checks only this list.
			List<EntityKey> varsAdded = new List<EntityKey>();
			foreach (LayoutDefinitionVariableNode varDefinition in layoutElements.GetChildrenByType<LayoutDefinitionVariableNode>())
			{
				if (Children.All(c => (c as LayoutVariableNode).LayoutSlotName != varDefinition.InternalName))
				{
					LayoutVariableNode newVariable = new LayoutVariableNode(this, FormDesignerPart);
					newVariable.LayoutSlotName = varDefinition.InternalName;
					newVariable.Source = GetLayoutVariableSourceFromDataSource();
					newVariable.InferPropertiesFromDatasource(pkAtts, datt, iatt, candidateAttributes, varDefinition);
					if (newVariable.BasedOn != null)
					{
						varsAdded.Add(newVariable.BasedOn.ObjKey);
					}
					AddNewChild(newVariable);
				}
			}

			// For example, with key attributes X and Y and a new variable based on X, only Y gets
			// a key variable.
			foreach (AbstractAttribute pkAtt in pkAtts.Where(v => !varsAdded.Contains(v.BasedOn.ObjKey)))
			{
				LayoutVariableNode newVariable = new LayoutVariableNode(this, FormDesignerPart);
				newVariable.Source = GetLayoutVariableSourceFromDataSource();
				newVariable.BasedOn = pkAtt.BasedOn;
				newVariable.Attribute = new KBObjectReference(pkAtt.BasedOn.ObjKey);
				newVariable.SelectedKey = true;
				AddNewChild(newVariable);
			}
		}

		/// <summary>
		/// Maps the classified data source to a variable source: SDT to SDT, Trn and Foxpro to
		/// Variable, None to this node's DefaultSource, and anything else to the enum's default
		/// value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private DynamicLayoutVariableSourceEnum GetLayoutVariableSourceFromDataSource()
		{
			DynamicLayoutVariableSourceEnum variableSource;
			switch (GetSelectedSourceFromParent())
			{
				case Datasource_Enum.SDT:
					{
						variableSource = DynamicLayoutVariableSourceEnum.SDT;
						break;
					}
				case Datasource_Enum.Trn:
				case Datasource_Enum.Foxpro:
					{
						variableSource = DynamicLayoutVariableSourceEnum.Variable;
						break;
					}
				case Datasource_Enum.None:
					{
						variableSource = DefaultSource;
						break;
					}
				default:
					{
						variableSource = default(DynamicLayoutVariableSourceEnum);
						break;
					}
			}
			return variableSource;
		}

		/// <summary>
		/// This node's web form is the detail form produced by GetDetailAbstractWebForm.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return this.GetDetailAbstractWebForm(webFormPart);
		}

		/// <summary>
		/// Builds the grid form through the root layout definition node of the DynamicLayout web
		/// panel, which is read from that panel's FormDesignerPart within the transaction. The
		/// parent must be a BaseGridNode; the SDT is passed only for SDT grids.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
		{
			LayoutDefinitionRootNode layoutNode = (LayoutDefinitionRootNode)PartHelper.GetRootPart(((Jalnora.Genexus.Common.Objects.WebPanel)DynamicLayout.GetEntityInTransaction(DynamicLayout.TransactionManager)).GetPart<FormDesignerPart>());
			object dataSource;
			BaseGridNode gridNode = this.Parent as BaseGridNode;
			// The method name map comes from the layout definition and is passed unchanged to the
			// root node's generation call.
			var newMethodsNamesToType = this.GetMethodNameTransformationMap(layoutNode);

			if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				dataSource = gridNode.BasedOnSDT;
			}
			else
			{
				dataSource = null;
			}
			string sdt = (string)dataSource;
			// The grid's KeepSDTUpdated flag is passed through as autogenerateSDT.
			bool autogenerateSDT = gridNode.KeepSDTUpdated;
			return layoutNode.GetGridAbstractWebForm(this, PartHelper.GetRootPart(FormDesignerPart) as WebFormNode, orders, conditions, maxRows, sdt, autogenerateSDT, newMethodsNamesToType);
		}
	}
}
