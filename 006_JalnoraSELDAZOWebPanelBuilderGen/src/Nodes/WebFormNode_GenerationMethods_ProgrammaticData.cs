using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Text;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode
	{
		#region Auxiliar methods

		#region GenerateGlobalWizardConfirm

		/// <summary>
		/// Emits the body of the wizard confirm event, which runs when a wizard step is confirmed.
		/// Returns null when the form is not inside a wizard, so no code is written for that event.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("GlobalWizardConfirm")]
		public string GenerateGlobalWizardConfirm()
		{
			if (!IsInsideWizard()) return null;
			StringBuilder buffer = new StringBuilder();
			// The step is marked completed before the user hook runs, so the user routine only has
			// to set it to False to keep the wizard on the current step.
			buffer.AppendLine("&" + GetVariableNameFromId("StepCompleted") + " = True");
			// Screen values are copied into the wizard data before the user routine runs, so that
			// routine sees and can adjust the data that will be passed on.
			AppendWizardConfirmMainSDTVariablesSave(buffer);
			buffer.AppendLine("Do " + GetMethod("UserWizardConfirm"));
			buffer.AppendLine("If &" + GetVariableNameFromId("StepCompleted"));
			// The wizard data is handed to the next step as JSON, and only when the step is still
			// completed after the user routine.
			buffer.AppendLine("GlobalEvents.K2B_WizardNext(&" + GetVariableNameFromId("WizardMainSDT") + ".ToJson())");
			buffer.AppendLine("EndIf");
			return buffer.ToString();
		}

		#region Wizard Main SDT variables -> Grids, SDTControls, Fields variables

		/// <summary>
		/// Each step reads the wizard structure or the screen before writing its save lines. Plain
		/// variables are written first, then attributes and layout blocks based on referenced SDTs,
		/// then grids.
		/// </summary>
		private void AppendWizardConfirmMainSDTVariablesSave(StringBuilder sb)
		{
			BaseCollection<string> sdtFields;
			BaseCollection<string> collectionFields;
			BaseCollection<ReferencedSDT> referenceCollectionSDT;
			BaseCollection<ReferencedSDT> referencedPlainSDT;
			sdtFields = new BaseCollection<string>();
			collectionFields = new BaseCollection<string>();
			GetWizardSDTFields(sdtFields, collectionFields);
			AppendPlainVariablesWizardSDTSave(sb, sdtFields);
			referencedPlainSDT = new BaseCollection<ReferencedSDT>();
			referenceCollectionSDT = new BaseCollection<ReferencedSDT>();
			GetAllReferencedSDTs(referencedPlainSDT, referenceCollectionSDT);
			AppendPlanAttributesSDTWizardSDTSave(sb, referencedPlainSDT);
			AppendPlainLayoutVariablesWizardSDTSave(sb, referencedPlainSDT);
			AppendGridsVariablesWizardSDTSave(sb, collectionFields, referenceCollectionSDT);
		}

		/// <summary>
		/// Splits the root items of the main wizard SDT into leaf fields and collection levels.
		/// Nested levels that are not collections go into neither list. The cast result is not
		/// checked, so the main wizard object must be an SDT.
		/// </summary>
		private void GetWizardSDTFields(BaseCollection<string> plainFields, BaseCollection<string> collectionFields)
		{
			SDT sdt = GetMainWizardSDT() as SDT;
			foreach (ISDTStructureItem item in sdt.Parts.Get<SDTStructurePart>().Root.Items)
			{
				if (item.IsLeafItem)
					plainFields.Add(item.Name);
				else if (item is SDTLevel && (item as SDTLevel).IsCollection)
					collectionFields.Add(item.Name);
			}
		}

		/// <summary>
		/// Grids built on an SDT copy their whole SDT variable. Other grids only save their
		/// selection, and only when the check against the collection fields allows it.
		/// </summary>
		private void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			foreach (BaseGridNode baseGridNode in SelectGrids())
			{
				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					AppendGridsBasedOnSDTWizardSDTSave(sb, baseGridNode, referenceCollectionSDT);
				}
				else
				{
					if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
						baseGridNode.SaveSelectionToSDT(sb, GetVariableNameFromId("WizardMainSDT"),
																GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)),
																baseGridNode.InternalName, GetSDTLevelItems(baseGridNode.InternalName), GetVariableNameFromId("WizardItemInCollection"), GetVariableNameFromId("WizardItemIndex"));
				}
			}
		}

		/// <summary>
		/// Looks up the referenced collection whose SDT is the one the grid is based on. Returns
		/// null when the grid has no SDT, when the SDT cannot be found in the model, or when it
		/// matches no reference.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			if (baseGridNode.GridSDT != null)
			{
				SDT relatedSDT = baseGridNode.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				if(relatedSDT != null)
					return referenceCollectionSDT.Find(r => r.SDT.Equals(relatedSDT));
			}
			return null;
		}

		/// <summary>
		/// Every layout block based on a referenced SDT is saved as a whole by assigning its SDT
		/// variable into the item path inside the wizard data.
		/// </summary>
		private void AppendPlainLayoutVariablesWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainReferencesSDT)
		{
			foreach (LayoutContentNode layoutNode in this.GetPlainLayoutContent())
			{
				ReferencedSDT sdtReference = LayoutContentSDTMatchesWizardSDT(layoutNode, plainReferencesSDT);
				if (sdtReference != null)
					sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + sdtReference.ItemPath() + " = &" + layoutNode.GetVariableNameFromId("SDTVariable"));
			}
		}
		#endregion

		#region Process layout variable structure

		/// <summary>
		/// Walks the layout tree from the frame and returns the content nodes as a flat sequence.
		/// </summary>
		IEnumerable<LayoutContentNode> GetPlainLayoutContent()
		{
			return FlattenLayout(this.LayoutFrame);
		}

		/// <summary>
		/// Only layout blocks whose source is an SDT and that name a base SDT can match. The first
		/// reference with the same SDT is returned, or null when there is none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ReferencedSDT LayoutContentSDTMatchesWizardSDT(LayoutContentNode layoutContent, BaseCollection<ReferencedSDT> referencedSDTs)
		{
			if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.SDT && layoutContent.BasedOnSDT != null)
			{
				SDT sdtToFind = layoutContent.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				return referencedSDTs.Find(r => r.SDT.Equals(sdtToFind));
			}
			return null;
		}
		#endregion Process layout variable structure

		#endregion

		#endregion

		#region Wizard SDT variables -> Grids, SDTControls, Fields variables

		/// <summary>
		/// Emits the load-side counterpart of the grid selection save, using the same selection
		/// check and the same level items.
		/// </summary>
		private void AppendGridsAttVarsWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
		{
			if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
			{
				baseGridNode.LoadSelectionFromSDT(sb, GetWizardSDTVariableName(),
															GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)),
															baseGridNode.InternalName,
															GetSDTLevelItems(baseGridNode.InternalName));
			}
		}

		private void AppendGridsBasedOnSDTWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT sdtReference = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
			if (sdtReference != null)
				sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + sdtReference.ItemPath());
		}

		/// <summary>
		/// Layout blocks fed by variables load each variable whose name matches a plain wizard
		/// field. For example, a variable Name loads from the wizard data field Name. Blocks fed by
		/// an SDT load their whole SDT variable from the item path.
		/// </summary>
		private void AppendPlainLayoutVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> sdtFields, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			foreach (LayoutContentNode layoutContent in GetPlainLayoutContent())
			{
				if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.Variable)
				{
					foreach (LayoutVariableNode layoutVariable in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						if (sdtFields.Contains(layoutVariable.GetEffectiveVariableName()))
							sb.AppendLine("&" + layoutVariable.GetEffectiveVariableName() + " = &" + GetWizardSDTVariableName() + "." + layoutVariable.GetEffectiveVariableName());
					}
					// A block fed by variables is not also matched as an SDT block.
					continue;
				}

				ReferencedSDT sdtReference = LayoutContentSDTMatchesWizardSDT(layoutContent, plainSDTReferences);
				if (sdtReference != null)
					sb.AppendLine("&" + layoutContent.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + sdtReference.ItemPath());
			}
		}

		/// <summary>
		/// Passing false keeps read-only variables, so they are still filled when the step loads.
		/// </summary>
		private void AppendPlainVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> plainFields)
		{
			foreach (string varName in WizardMainSDTMatchVariables(false, plainFields))
			{
				sb.AppendLine("&" + varName + " = &" + GetWizardSDTVariableName() + "." + varName);
			}
		}

		/// <summary>
		/// One assignment is written for each attributes node linked to a referenced plain SDT. The
		/// order of the lines follows the dictionary's key order.
		/// </summary>
		private void AppendPlainAttributesSDTWizardSDTLoad(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> dic = GetAttributesSDTWizardRelated(plainSDTReferences);
			foreach (AttributesNode attrubutesNode in dic.Keys)
			{
				sb.AppendLine("&" + attrubutesNode.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + dic[attrubutesNode].ItemPath());
			}
		}
		#endregion

		#region Main description method

		/// <summary>
		/// Collects the names of form variables that match a plain field of the wizard SDT by
		/// effective name. Variables inside filters, grids and free-style grids are skipped.
		/// Read-only variables are dropped only when filterReadOnly is true. A variable that
		/// appears more than once is added once for each time it appears.
		/// </summary>
		BaseCollection<string> WizardMainSDTMatchVariables(bool filterReadOnly, BaseCollection<string> sdtFields)
		{
			BaseCollection<string> plainCollection = new BaseCollection<string>();
			foreach (VariableNode varNode in SelectElements(".//Variable").Cast<VariableNode>())
			{
				if (varNode.IsInsideParentType<FiltersNode>()) continue;
				if (varNode.IsInsideParentType<GridNode>()) continue;
				if (varNode.IsInsideParentType<FreeStyleGridNode>()) continue;
				if (!sdtFields.Contains(varNode.GetEffectiveVariableName())) continue;
				if (filterReadOnly && varNode.Readonly) continue;
				plainCollection.Add(varNode.GetEffectiveVariableName());
			}
			return plainCollection;
		}
		#endregion
	}
}
