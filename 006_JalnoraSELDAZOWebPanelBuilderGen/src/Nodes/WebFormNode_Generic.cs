using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Controls;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Patterns;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.SD;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DesignerPartEvent;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.User, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Generic, ControlVisibilityType_Enum.User, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Generic, ControlVisibilityType_Enum.User, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Generic, ControlVisibilityType_Enum.User, "I_ButtonConfirmNo", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.User, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.User, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.User, "ContextHelpUserControl", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.SubroutineWithParameters, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.SubroutineWithParameters, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Generic, ControlVisibilityType_Enum.User, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.User, "LineSeparatorUserControl", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.SubroutineWithParameters, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef(Constants.Window, VariableVisibilityType_Enum.Generated, Constants.Window, false)]
    [VariableDef(Constants.Message, VariableVisibilityType_Enum.Generated, Constants.Message, false)]

    [VariableDef(Constants.MultiRowCurrentIndex, VariableVisibilityType_Enum.User, Constants.MultiRowCurrentIndex, true)]
    [VariableDef(Constants.InCollection, VariableVisibilityType_Enum.User, Constants.InCollection)]
    [VariableDef(Constants.TrnContext, VariableVisibilityType_Enum.Generated, Constants.TrnContext, false)]
    [VariableDef(Constants.GridState, VariableVisibilityType_Enum.User, Constants.GridState)]
    [VariableDef(Constants.GridStateFilterValue, VariableVisibilityType_Enum.Generated, Constants.GridStateFilterValue, true)]
    [VariableDef(Constants.TrnContextAtt, VariableVisibilityType_Enum.Generated, Constants.TrnContextAtt, false )]
    [VariableDef(Constants.GridStateKey, VariableVisibilityType_Enum.Generated, Constants.GridStateKey, true)]
    [VariableDef(Constants.HttpRequest, VariableVisibilityType_Enum.Generated, Constants.HttpRequest, false)]
    [VariableDef(Constants.ConfirmationRequired, VariableVisibilityType_Enum.Generated, Constants.ConfirmationRequired)]
    [VariableDef(Constants.ActivityListItem, VariableVisibilityType_Enum.User, Constants.ActivityListItem)]
    [VariableDef(Constants.ConfirmMessage, VariableVisibilityType_Enum.Generated, Constants.ConfirmMessage)]
    [VariableDef(Constants.ConfirmationSubId, VariableVisibilityType_Enum.User, Constants.ConfirmationSubId)]
    [VariableDef(Constants.ActivityList, VariableVisibilityType_Enum.User, Constants.ActivityList)]
    [VariableDef(Constants.LineSeparatorControlsList, VariableVisibilityType_Enum.User, "LineSeparatorControlsList")]
    [VariableDef(Constants.LineSeparatorControlsListItem, VariableVisibilityType_Enum.Generated, "LineSeparatorControlsListItem")]
    [VariableDef(Constants.ContextualHelpControlsList, VariableVisibilityType_Enum.User, "ControlsList")]
    [VariableDef(Constants.ContextualHelpControlsListItem, VariableVisibilityType_Enum.Generated, "ControlsListItem")]
    [VariableDef(Constants.ServerDateVariable, VariableVisibilityType_Enum.Generated, Constants.ServerDateVariable)]
    [VariableDef(Constants.GridColumn, VariableVisibilityType_Enum.Generated, "GridColumn")]
    [VariableDef(Constants.SELDAZOFilterValuesSDT, VariableVisibilityType_Enum.Generated, "SELDAZOFilterValuesSDT_{InternalName}")]
    [VariableDef(Constants.ColumnTitle, VariableVisibilityType_Enum.Generated, "ColumnTitle")]
    [VariableDef(Constants.SelectedByDefault, VariableVisibilityType_Enum.Generated, "GridColumnSelectedByDefault")]
    [VariableDef(Constants.SELDAZOFilterValuesSDTItem, VariableVisibilityType_Enum.Generated, "SELDAZOFilterValuesSDTItem_{InternalName}")]
    [MethodDef(Constants.Refresh, MethodType_Enum.SubroutineWithParameters, MethodVisibilityType_Enum.Default, "Refresh", false)]
    [MethodDef(Constants.OpenPage, MethodType_Enum.Routine, MethodVisibilityType_Enum.Public, "'U_OpenPage'")]
    
    [VariableDef(Constants.MultipleFilterItem, VariableVisibilityType_Enum.Generated, "MultipleFilterItem_{InternalName}")]
    [MethodDef("Start", MethodType_Enum.SubroutineWithParameters, MethodVisibilityType_Enum.Default, "Start", false)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Generated, "AttributeName")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Generated, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Generated, "WizardMainSDT", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Generated, "ServerNowVariable", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Generated, "WizardData", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Generated, "WizardItemInCollection", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Generated, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Generated, "CurrentColumn", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Generated, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Generated, "FoundColumn", true)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        #region Generation code
        
        private void CodeUpdateSDTRoutines(StringBuilder sbRefresh, BaseGridNode baseGridNode)
        {
            // Only SDT-based grids get these routines; for any other grid type nothing is appended
            // to the refresh code.
            if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
            {
                // Generated code tests page 1 together with an empty collection, so a grid that is
                // empty only on a later page still takes the Else branch and stays out of the
                // no-results state.
                sbRefresh.AppendLine("If &" + baseGridNode.CurrentPage + " = 1 and &" + baseGridNode.SDTVariable + ".Count = 0");

                // Paging controls are updated here for the empty case and again after the user
                // load further down; the two calls write the same block into two places in the
                // generated routine.
                if (HasValidPagingControls(baseGridNode))
                {
                    UpdatePagingControls(baseGridNode, sbRefresh);
                }
                if (HasFilters(baseGridNode))
                {
                    sbRefresh.AppendLine("Do " + baseGridNode.UpdateFilterSummary);
                }
                // Calculated grid tables never get the no-results table shown by this branch, but
                // the Else branch below still hides it for them whenever the table exists.
                if (!IsCalculatedGridTable(baseGridNode) && HasNoResultsFoundTable(baseGridNode))
                {
                    sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = True");
                }


                sbRefresh.AppendLine("Else");
                // The hide line is emitted whenever the table exists, without the calculated-table
                // test used for showing it, so the generated Else always resets visibility left
                // from an earlier refresh.
                if (HasNoResultsFoundTable(baseGridNode))
                {
                    sbRefresh.AppendLine(baseGridNode.NoResultsFoundTableName + ".Visible = False");
                }
                sbRefresh.AppendLine("EndIf");

                // The user SDT load call is left out when CheckWhenAllEventsWereDeleted reports
                // true, so the generated routine never calls a user load routine in that state.
                if (!CheckWhenAllEventsWereDeleted(baseGridNode))
                {
                    sbRefresh.AppendLine("Do " + baseGridNode.UserSDTLoad);
                }
                // Emitted after the user load so the paging controls reflect the collection as the
                // user routine left it.
                if (HasValidPagingControls(baseGridNode))
                {
                    UpdatePagingControls(baseGridNode, sbRefresh);
                }
            }
        }

        // Always null, so no generated method receives parameters from this generator.
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        // Always false, so user-edited parameters are never kept for generated methods.
        public bool KeepUserParameters(MethodDefAttribute method)
        {
            return false;
        }

        #region Wizard code generating
        
        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            // When the form has no WizardMain node, no wizard start code is appended.
            var wizardMainNode = GetWizardMainNode();
            if (wizardMainNode != null)
            {
                wizardMainNode.AppendCodeMain(sb);
            }
        }

        internal int GetWizardNodesQuantity()
        {
            // The XPath-style "//WizardMain" query counts matches at any depth, so more than one
            // wizard node can be reported.
            return SelectElements("//WizardMain").Count();
        }

        internal WizardMainNode GetWizardMainNode()
        {
            // Only the first match is returned, and a match that is not a WizardMainNode comes
            // back as null.
            return SelectElement("//WizardMain") as WizardMainNode;
        }


        /// <summary>
        /// Returns wizard SDT Type variable name
        /// </summary>
        private string GetWizardSDTVariableName()
        {
            // A form inside a wizard takes the SDT name from its own WizardMainSDT attribute; only
            // otherwise does it fall back to the WizardMain node's WizardSDT attribute.
            if (IsInsideWizard())
            {
                return (string) GetAttributeValue("WizardMainSDT");
            }
            if (GetWizardMainNode() != null)
            {
                return (string) GetWizardMainNode().GetAttributeValue("WizardSDT");
            }
            return null;
        }

        private void AppendWizardStepStartCode(StringBuilder sb)
        {
            if (IsInsideWizard())
            {
                // The generated line fills the wizard SDT variable from the JSON held in the
                // WizardData variable. With WizardMainSDT "WizSDT" and WizardData "Data" it emits
                // "&WizSDT.FromJSon(&Data)".
                sb.AppendLine("&" + GetAttributeValue("WizardMainSDT") +
                              ".FromJSon(&" + GetAttributeValue("WizardData") + ")");
            }
        }

        internal void AppendWizardSDTLoad(StringBuilder sb)
        {
            // collectionFields receives the plain field names and collectionGridFields receives
            // the grid names from the same call. Both are passed in empty and filled by
            // GetWizardSDTFields.
            var collectionFields = new BaseCollection<string>();
            BaseCollection<string> collectionGridFields = new BaseCollection<string>();
            GetWizardSDTFields(collectionFields, collectionGridFields);

            // Plain variables are loaded before the referenced SDTs are gathered; that step
            // depends only on the field list.
            AppendPlainVariablesWizardSDTLoad(sb, collectionFields);

            var plainSDTReferences = new BaseCollection<ReferencedSDT>();
            var collectionSDTReferences = new BaseCollection<ReferencedSDT>();
            // The lists come back split, with the main SDT first among the plain references; see
            // GetAllReferencedSDTs.
            GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);

            AppendPlainAttributesSDTWizardSDTLoad(sb, plainSDTReferences);
            AppendPlainLayoutVariablesWizardSDTLoad(sb, collectionFields, plainSDTReferences);
            // Grids are loaded last and receive only the collection-type SDT references.
            AppendGridsVariablesWizardSDTLoad(sb, collectionGridFields, collectionSDTReferences);
        }

        internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
        {
            var collectionFields = new BaseCollection<string>();
            BaseCollection<string> collectionGridFields = new BaseCollection<string>();
            GetWizardSDTFields(collectionFields, collectionGridFields);
            var collectionSDTReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            // Only grids whose internal name appears among the wizard grid fields get a Refresh()
            // call in the generated code.
            foreach (BaseGridNode grid in SelectGrids())
            {
                if (!collectionGridFields.Contains(grid.InternalName))
                {
                    continue;
                }
                sb.AppendLine(grid.GetPropertyValueStr(GridProperties.GRIDNAME) + ".Refresh()");
            }
            // The references gathered here are not used afterward in this method; the call still
            // requires a main wizard SDT, as GetAllReferencedSDTs dereferences it.
            GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);
        }

        /// <summary>
        /// Returns Main SDT and a set of referenced SDTs (inside Main SDT) to load user attributes
        /// </summary>
        /// <param name="plainSDTReferences">Collection of references to plain SDTs</param>
        /// <param name="collectionSDTReferences">Collection of references to collection type SDTs</param>
        private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
        {
            var sdt = GetMainWizardSDT();
            // The main SDT is always the first plain reference and has an empty name, which marks
            // its members as top-level fields.
            plainSDTReferences.Add(new ReferencedSDT("", sdt));

            // Only direct SDTItem children of the root are examined, so references nested deeper
            // than one level are not collected.
            foreach (var item in sdt.SDTStructure.Root.Items.Where(item => item is SDTItem))
            {
                var sdtItem = (SDTItem) item;
                // Items that are collections themselves are skipped here. Only single items whose
                // type is SDT are resolved, and they are sorted by whether the referenced SDT's
                // root is a collection.
                if (!sdtItem.IsCollection && sdtItem.Type == eDBType.SDT)
                {
                    SDT referencedSdt = CommonHelpers.GetReferencedSDTFromSDTItem(sdtItem, FormDesignerPart.Model);
                    // A reference that cannot be resolved in the model is silently skipped.
                    if (referencedSdt != null)
                    {
                        if (!referencedSdt.SDTStructure.Root.IsCollection)
                        {
                            plainSDTReferences.Add(new ReferencedSDT(sdtItem.Name, referencedSdt));
                        }
                        else
                        {
                            collectionSDTReferences.Add(new ReferencedSDT(sdtItem.Name, referencedSdt));
                        }
                    }
                }
            }
            // The returned collection is the same instance as the plainSDTReferences argument.
            return plainSDTReferences;
        }

        private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb,
                                                       BaseCollection<string> collectionFields,
                                                       BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode grid in SelectGrids())
            {
                // An SDT grid is loaded from the collection SDT references whether or not it is
                // listed in collectionFields. Other grids load only when their internal name is
                // listed there.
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
        #endregion
        #endregion
    }

}
