/*
 * Generates the lines of the generated program that copy values between a wizard's main SDT
 * variable and the form's grids, plain variables and layout contents, writing each one into a
 * shared StringBuilder. Each Append method handles one kind of control and writes one assignment
 * per match. Load methods read from the wizard SDT and the Save method writes back to it. Matching
 * works either by field name against the root levels and items of the wizard SDT structure, or by
 * comparing the names of referenced SDTs. Layout contents are gathered by a recursive walk down
 * the designer node tree.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		/// <summary>
		/// Collects the names of the direct SDTItem children of every root level called itemName;
		/// nested levels are skipped, and the result is empty when no root level has that name.
		/// </summary>
		private BaseCollection<string> GetSDTLevelItems(string itemName)
		{
			BaseCollection<string> loadSDTFields = new BaseCollection<string>();

			//Appends each field of the first level controlled by the grid
			foreach (SDTLevel sdtLevel in GetMainWizardSDT().SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				if (sdtLevel.Name == itemName)
				{
					foreach (SDTItem sdtItem in sdtLevel.Items.Where(item => item is SDTItem))
					{
						loadSDTFields.Add(sdtItem.Name);
					}
				}
			}
			return loadSDTFields;
		}

		/// <summary>
		/// Returns the CollectionItemName of the first root level whose name equals itemName, or an
		/// empty string when no root level matches.
		/// </summary>
		private string GetSDTLevelDefinition(SDT mainSDT, string itemName)
		{
			foreach (SDTLevel sdtLevel in mainSDT.SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				if (sdtLevel.Name == itemName)
				{
					return sdtLevel.CollectionItemName;
				}
			}
			return string.Empty;
		}

		private bool ShouldGenerateSelectionInitialization(BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
		{
			// Selection is restored only for grids that are not SDT grids, whose own internal name
			// is a field of the wizard collection, and that generate new-row selection. Every
			// selected key item must also be a field of the grid's level, because a partial key cannot
			// identify a row. If any check fails, no selection code is written.
			return ((baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
					&& (collectionFields.Contains(baseGridNode.InternalName))
					&& (baseGridNode.ShouldGenerateNewRowSelection())
					&& (baseGridNode.GetSelectedKeyItems().All(item => GetSDTLevelItems(baseGridNode.InternalName).Contains(item.InternalName)))); //In order to load the selection all the key items need to be in the collection
		}

		private void AppendGridsAttVarsWizardSDTLoad(StringBuilder sb,
													 BaseGridNode baseGridNode,
													 BaseCollection<string> collectionFields)
		{
			//Append the grid selection
			if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
			{
				// The wizard SDT item is found through the grid's internal name, and the level's
				// field list is passed on so that only fields stored in the SDT are restored.
				baseGridNode.LoadSelectionFromSDT(sb,
												  GetWizardSDTVariableName(),
												  GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)),
												  baseGridNode.InternalName,
												  GetSDTLevelItems(baseGridNode.InternalName));
			}
		}

		private void AppendGridsBasedOnSDTWizardSDTLoad(StringBuilder sb,
														BaseGridNode baseGridNode,
														BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			// A null result means the grid's SDT is not among the wizard references, and then no
			// line is written.
			ReferencedSDT referencedSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);

			if (referencedSDT != null)
			{
				// For example, if ItemPath returns ".Orders", the line reads "&<grid SDT variable>
				// = &<wizard variable>.Orders".
				sb.AppendLine($"&{baseGridNode.GetVariableNameFromId("SDTVariable")} = &{GetWizardSDTVariableName()}{referencedSDT.ItemPath()}");
			}
		}
		private IEnumerable<LayoutContentNode> GetPlainLayoutContent()
		{
			// A depth of -2 is negative, so the whole tree below the form is searched.
			return GetAllLayoutContentNodes(layoutContent => layoutContent.GeneratesPlainVars, -2);
		}

		private ReferencedSDT LayoutContentSDTMatchesWizardSDT(LayoutContentNode layoutContent, BaseCollection<ReferencedSDT> referencedSDTs)
		{
			// Only contents whose default source is an SDT and that name a based-on SDT can match;
			// every other content yields null.
			if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.SDT && layoutContent.BasedOnSDT != null)
			{
				SDT sdtToFind = layoutContent.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				// Matching is by SDT name only, and Find returns the first reference with that
				// name.
				return referencedSDTs.Find(referencedSDT => referencedSDT.SDT.Name == sdtToFind.Name);
			}
			return null;
		}

		private void AppendPlainLayoutVariablesWizardSDTLoad(StringBuilder sb,
															 BaseCollection<string> sdtFields,
															 BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			foreach (LayoutContentNode layoutContent in GetPlainLayoutContent()) // Attributes and vars based on a layout
			{
				// Variable-sourced contents are matched field by field, while other contents are
				// matched as one whole SDT.
				if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.Variable)
				{
					foreach (LayoutVariableNode layoutVariable in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						// A variable is loaded only when its effective name is also a field name
						// of the wizard SDT, so the same name is used on both sides of the
						// assignment.
						if (sdtFields.Contains(layoutVariable.GetEffectiveVariableName()))
						{
							sb.AppendLine($"&{layoutVariable.GetEffectiveVariableName()} = &{GetWizardSDTVariableName()}.{layoutVariable.GetEffectiveVariableName()}");
						}
					}
				}
				else
				{
					ReferencedSDT referencedSDT = LayoutContentSDTMatchesWizardSDT(layoutContent, plainSDTReferences);

					if (referencedSDT != null)
					{
						sb.AppendLine($"&{layoutContent.GetVariableNameFromId("SDTVariable")} = &{GetWizardSDTVariableName()}{referencedSDT.ItemPath()}");
					}
				}
			}
		}

		private void AppendPlainLayoutVariablesWizardSDTSave(StringBuilder sb,
															 BaseCollection<ReferencedSDT> plainReferencesSDT)
		{
			foreach (LayoutContentNode layoutContent in GetPlainLayoutContent()) // Attributes and vars based on a layout
			{
				ReferencedSDT referencedSDT = LayoutContentSDTMatchesWizardSDT(layoutContent, plainReferencesSDT);

				if (referencedSDT != null)
				{
					// This is the reverse of the load: the wizard SDT item is assigned from the
					// content's SDT variable. Variable-sourced contents never match here, so none
					// of their variables are saved by this method.
					sb.AppendLine($"&{GetVariableNameFromId("WizardMainSDT")}{referencedSDT.ItemPath()} = &{layoutContent.GetVariableNameFromId("SDTVariable")}");
				}
			}
		}

		private void AppendPlainVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> plainFields)
		{
			// One assignment is written for each name that WizardMainSDTMatchVariables returns for
			// these fields.
			foreach (string sdtField in WizardMainSDTMatchVariables(false, plainFields))
			{
				sb.AppendLine($"&{sdtField} = &{GetWizardSDTVariableName()}.{sdtField}");
			}
		}

		private void AppendPlainAttributesSDTWizardSDTLoad(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesSDTWizardRelated = GetAttributesSDTWizardRelated(plainSDTReferences);
			// Lines come out in the order the dictionary enumerates its keys.
			foreach (AttributesNode key in attributesSDTWizardRelated.Keys)
			{
				sb.AppendLine($"&{key.GetVariableNameFromId("SDTVariable")} = &{GetWizardSDTVariableName()}{attributesSDTWizardRelated[key].ItemPath()}");
			}
		}
	
		// Returns the layout contents under this form that pass the filter, in tree order.
		// maxDepth limits how many node levels below the form are searched; a negative value
		// searches the whole tree.
		private IEnumerable<LayoutContentNode> GetAllLayoutContentNodes(Func<LayoutContentNode, bool> filter, int maxDepth)
		{
			List<LayoutContentNode> result = new List<LayoutContentNode>();
			// The search starts at depth 1, so the form's direct children are checked first.
			CollectLayoutContentNodes(this, filter, maxDepth, 1, result);
			return result;
		}

		private static void CollectLayoutContentNodes(BaseDesignerNode node, Func<LayoutContentNode, bool> filter, int maxDepth, int depth, List<LayoutContentNode> result)
		{
			// With maxDepth 2, the form's children (depth 1) and grandchildren (depth 2) are
			// checked; the recursive call at depth 3 returns here at once.
			if (maxDepth >= 0 && depth > maxDepth)
			{
				return;
			}
			foreach (BaseDesignerNode child in node.Children)
			{
				LayoutContentNode layoutContent = child as LayoutContentNode;
				if (layoutContent != null && filter(layoutContent))
				{
					result.Add(layoutContent);
				}
				// The walk also recurses into children that matched, so layout contents nested
				// inside a matching content are collected as well, after their parent.
				CollectLayoutContentNodes(child, filter, maxDepth, depth + 1, result);
			}
		}
}
}
