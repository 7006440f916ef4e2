/*
 * Builds the generated event code for a wizard step's confirm action. It copies form values into
 * the wizard's main SDT variable, runs the user's confirm event, then advances the wizard with the
 * SDT serialized as JSON. It also matches plain form variables against the SDT's field names. Save
 * lines are appended to one shared StringBuilder, so call order fixes the order of the generated
 * statements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Udm.Framework.References;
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
		/// Returns null when the form is not inside a wizard, so no event body is produced.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("GlobalWizardConfirm")]
		public string GenerateGlobalWizardConfirm()
		{
			if (!IsInsideWizard()) return null;
			StringBuilder buffer = new StringBuilder();
			// The flag is set before the user event runs, so that event can clear it and stop the
			// move to the next step.
			buffer.AppendLine("&" + GetVariableNameFromId("StepCompleted") + " = True");
			// The saves come before the Do, so the user event already sees a filled SDT.
			AppendWizardConfirmMainSDTVariablesSave(buffer);
			buffer.AppendLine("Do " + GetEventNameFromId("UserWizardConfirm"));
			buffer.AppendLine("If &" + GetVariableNameFromId("StepCompleted"));
			buffer.AppendLine("GlobalEvents.K2B_WizardNext(&" + GetVariableNameFromId("WizardMainSDT") + ".ToJson())");
			buffer.AppendLine("EndIf");
			return buffer.ToString();
		}

		#region Wizard Main SDT variables -> Grids, SDTControls, Fields variables

		/// <summary>
		/// Save order is plain fields, then plain referenced SDTs (attribute-based and layout
		/// variables), then grids.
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

		private void GetWizardSDTFields(BaseCollection<string> plainFields, BaseCollection<string> collectionFields)
		{
			SDT sdt = GetMainWizardSDT();
			// Only top-level items of the structure root are read. Leaves give plain field names,
			// collection levels give grid-field names, and non-collection levels are skipped.
			foreach (ISDTStructureItem item in sdt.Parts.Get<SDTStructurePart>().Root.Items)
			{
				if (item.IsLeafItem)
					plainFields.Add(item.Name);
				else if (item is SDTLevel && (item as SDTLevel).IsCollection)
					collectionFields.Add(item.Name);
			}
		}

		private void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			// SDT-based grids are matched against the referenced collection SDTs. Other grids save
			// their selection only when ShouldGenerateSelectionInitialization accepts them against
			// the collection field names.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			// Resolves the grid's SdtOrBC in the form designer's model. If the result is not an
			// SDT, or SdtOrBC is null, it returns null; otherwise it returns the first referenced
			// SDT whose SDT equals it.
			if (baseGridNode.SdtOrBC != null)
			{
				SDT relatedSDT = baseGridNode.SdtOrBC.GetKBObject(this.FormDesignerPart.Model) as SDT;
				if(relatedSDT != null)
					return referenceCollectionSDT.Find(r => r.SDT.Equals(relatedSDT));
			}
			return null;
		}
#endregion
#region Process layout variable structure
#endregion Process layout variable structure
#endregion
#endregion
#region Wizard SDT variables -> Grids, SDTControls, Fields variables
		#endregion

		#region Main description method

		/// <summary>
		/// Returns effective names of form variables that are SDT fields, skipping any under
		/// filters, grids or free-style grids. Example: with sdtFields {Name}, a read-only Name
		/// variable is kept only when filterReadOnly is false. Two nodes with the same effective
		/// name both add it, so duplicates can appear.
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
