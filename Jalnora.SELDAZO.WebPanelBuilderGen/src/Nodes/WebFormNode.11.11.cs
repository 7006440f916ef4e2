/*
 * Produces procedure code text with &-prefixed variables that restores wizard state in a web form.
 * It can emit the step-start statement that rebuilds the wizard SDT from its JSON data. It can
 * also emit code that loads grids and variables from that SDT, or that refreshes grids bound to
 * its collection fields. Both AppendWizardSDTLoad and AppendRelatedGridRefreshInWizard first sort
 * the main wizard SDT's structure into plain and collection fields and SDT references. They then
 * walk the form's grids against those lists. Every statement goes through Append into the caller's
 * StringBuilder, so call order is statement order.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Common.Helpers.Types;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities.Attributes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using LanviRa.Transactions;
using LanviRa.Resources.Enums;
using LanviRa.Resources.UI.Grid;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Handlers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode
    {

        /// <summary>
        /// Inside a wizard, the name comes from this node's WizardMainSDT property. Otherwise it
        /// comes from the variable generated on the wizard main node. It is null when there is
        /// neither a wizard nor a main node.
        /// </summary>
        private string GetWizardSDTVariableName()
        {
            if (IsInsideWizard())
            {
                return (string)GetVariableProperty(this, "WizardMainSDT");
            }
            else
            {
                if (GetWizardMainNode() != null)
                {
                    return (string)GetGeneratedVariable(GetWizardMainNode(), "WizardSDT");
                }
            }
            return null;
        }
        private void AppendWizardStepStartCode(StringBuilder sb)
        {
            if (IsInsideWizard())
            {
                // For example, with WizardMainSDT "WizData" and WizardData "Json", this emits
                // "&WizData.FromJSon(&Json)". Outside a wizard nothing is emitted.
                Append(sb, "&" + ((string)GetVariableProperty(this, "WizardMainSDT")) + ".FromJSon(&" + ((string)GetVariableProperty(this, "WizardData"))+ ")");
            }

        }

        internal void AppendWizardSDTLoad(StringBuilder sb)
        {
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<ReferencedSDT> plainSdtReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> collectionSdtReferences = new BaseCollection<ReferencedSDT>();

            // The reference and field lists must be filled before any load step reads them. Grids
            // are emitted first, then plain variables, layout variables, and finally attributes of
            // the plain SDT references.
            GetAllReferencedSDTs(plainSdtReferences, collectionSdtReferences);
            GetWizardSDTFields(plainFields, collectionFields);
            AppendGridsVariablesWizardSDTLoad(sb, collectionFields, collectionSdtReferences);
            AppendPlainVariablesWizardSDTLoad(sb, plainFields);
            AppendPlainLayoutVariablesWizardSDTLoad(sb, plainFields, plainSdtReferences);
            AppendPlainAttributesSDTWizardSDTLoad(sb, plainSdtReferences);
        }

        internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
        {
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();

            GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);
            GetWizardSDTFields(plainFields, collectionFields);

            foreach (BaseGridNode grid in SelectGrids())
            {
                // SDT-based grids get no Refresh here.
                if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    continue;
                }

                // A grid is refreshed only when its internal name matches a collection field of
                // the wizard SDT.
                if (collectionFields.Contains(grid.InternalName))
                {
                    Append(sb, grid.GetAttributeName("Grid") + ".Refresh()");
                }
            }
        }

        /// <summary>
        /// The plain list is seeded with the wizard SDT itself under an empty item name. Each
        /// top-level SDT-typed item is then sorted by whether its referenced SDT's root is a
        /// collection. Items whose reference cannot be resolved (null) are dropped. The returned
        /// collection is the same plainSDTReferences instance that was passed in.
        /// </summary>
        private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
        {
            SDT wizardSDT = GetMainWizardSDT();
            plainSDTReferences.Add(new ReferencedSDT("", wizardSDT));
            // We get the reference of all attributes of type SDT
            foreach (IStructureItem item in wizardSDT.SDTStructure.Root.Items.Where(item => (item is SDTItem)))
            {
                SDTItem sdtItem = (SDTItem)item;
                // Only non-collection items typed as an SDT are examined. Collection items and
                // plain scalar items are skipped here.
                if ((!sdtItem.IsCollection) && (sdtItem.Type == eDBType.SDTTYPE))
                {
                    SDT referencedSDT = CommonHelpers.GetReferencedSDTFromSDTItem(sdtItem, this.FormDesignerPart.Model);

                    if (referencedSDT != null)
                    {
                        if (!referencedSDT.SDTStructure.Root.IsCollection)
                        {
                            plainSDTReferences.Add(new ReferencedSDT(sdtItem.Name, referencedSDT));
                        }
                        else
                        {
                            collectionSDTReferences.Add(new ReferencedSDT(sdtItem.Name, referencedSDT));
                        }
                    }
                }
            }

            return plainSDTReferences;
        }
        /// <summary>
        /// SDT grids are loaded from the collection SDT references. Other grids are loaded only
        /// when their internal name is one of the wizard SDT's collection fields. Grids matching
        /// neither rule emit nothing.
        /// </summary>
        private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode grid in SelectGrids())
            {
                if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    AppendGridsBasedOnSDTWizardSDTLoad(sb, grid, referenceCollectionSDT);
                }
                else if (collectionFields.Contains(grid.InternalName))
                {
                    AppendGridsAttVarsWizardSDTLoad(sb, grid, collectionFields);
                }
            }
        }

        /// <summary>
        /// Collects the names of the direct SDTItem children of each top-level SDTLevel named
        /// itemName. Nested levels are not descended into. When no level matches, the result is
        /// empty. Same-named levels each add their items in order.
        /// </summary>
        private BaseCollection<string> GetSDTLevelItems(string itemName)
        {
            BaseCollection<string> collec = new BaseCollection<string>();
            foreach (IStructureItem item in GetMainWizardSDT().SDTStructure.Root.Items.Where(item => (item is SDTLevel)))
            {
                SDTLevel headerLevel = (SDTLevel)item;
                if (headerLevel.Name == itemName)
                {
                    foreach (IStructureItem item2 in headerLevel.Items.Where(item2 => (item2 is SDTItem)))
                    {
                        SDTItem sdtItem = (SDTItem)item2;
                        collec.Add(sdtItem.Name);
                    }
                }
            }
            return collec;
        }
    }
}
