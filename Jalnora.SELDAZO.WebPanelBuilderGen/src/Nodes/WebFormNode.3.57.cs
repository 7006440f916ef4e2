/*
 * Generates source text for a web form node by appending lines to a StringBuilder. The refresh
 * part updates grid paging controls, toggles the "no results" table, refreshes the filter summary,
 * and updates quick filters either client side or server side, depending on the grid's server
 * type. The wizard part finds the WizardMain element and uses it to name the wizard SDT, or uses
 * the local WizardMainSDT variable when the form is a wizard step. Step forms get a line that
 * rebuilds that SDT from the WizardData JSON. Wizard loading and grid refreshing both first gather
 * the wizard SDT's fields and referenced SDTs, each split into plain and collection groups. Code
 * is then emitted for each group in a fixed order.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Layout;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Bootstrap.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard.Menu;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard.Menu.Context;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard.WizardHandlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard.WizardHandlers.FormRow;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard.WizardSDT.AttributeSDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard.WizardSDT.GridSDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard.WizardSDT.VariableAttributeSDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard.WizardSDT.VariableSDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormLayout;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.SDTStructureParser;
using Application = System.Windows.Forms.Application;
using Enumerable = System.Linq.Enumerable;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares, by name and visibility, the controls, events, subroutines and
	// variables this node contributes to the generated object.
	[NodeDefinition( "WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof( Icons ), InternalNameVisible = false, CaptionProperties = "Title" )]
	[ControlDef( "Section_CondConf_Dialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true )]
	[ControlDef( "Section_CondConf_DialogInner", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true )]
	[ControlDef( "ButtonConfirmYes", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true )]
	[ControlDef( "ButtonConfirmNo", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true )]
	[ControlDef( "Confirm_Hidden_ActionsTable", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true )]
	[ControlDef( "Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true )]
	[ControlDef( "ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true )]
	[MethodDef( "ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true )]
	[MethodDef( "ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true )]
	[MethodDef( "StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserParts, "'U_StartPage'", false )]
	[MethodDef( "RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserParts, "'U_RefreshPage'", false )]
	[ControlDef( "TableConditionalConfirm", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true )]
	[ControlDef( "LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true )]
	[MethodDef( "GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true )]
	[MethodDef( "UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserParts, "'U_WizardConfirm'", true )]
	[VariableDef( "Window", VariableVisibilityType_Enum.Public, "Window", false )]
	[VariableDef( "Message", VariableVisibilityType_Enum.Public, "Message", false )]
	[VariableDef( "MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true )]
	[VariableDef( "InCollection", VariableVisibilityType_Enum.Private, "InCollection", true )]
	[VariableDef( "TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false )]
	[VariableDef( "GridState", VariableVisibilityType_Enum.Private, "GridState", true )]
	[VariableDef( "GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true )]
	[VariableDef( "TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false )]
	[VariableDef( "GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true )]
	[VariableDef( "HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false )]
	[VariableDef( "ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true )]
	[VariableDef( "ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true )]
	[VariableDef( "ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true )]
	[VariableDef( "ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true )]
	[VariableDef( "ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true )]
	[VariableDef( "LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true )]
	[VariableDef( "LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true )]
	[VariableDef( "ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true )]
	[VariableDef( "ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true )]
	[VariableDef( "ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true )]
	[VariableDef( "GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true )]
	[VariableDef( "K2BFilterValuesSDT", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDT_{InternalName}", true )]
	[VariableDef( "ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true )]
	[VariableDef( "SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true )]
	[VariableDef( "K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "K2BFilterValuesSDTItem_{InternalName}", true )]
	[MethodDef( "Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Refresh", false )]
	[MethodDef( "OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UserParts, "'U_OpenPage'", false )]
	[VariableDef( "MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true )]
	[MethodDef( "Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Standard, "Start", false )]
	[VariableDef( "AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true )]
	[VariableDef( "StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true )]
	[VariableDef( "WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true )]
	[VariableDef( "ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true )]
	[VariableDef( "WizardData", VariableVisibilityType_Enum.Public, "WizardData", true )]
	[VariableDef( "WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true )]
	[VariableDef( "GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true )]
	[VariableDef( "CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true )]
	[VariableDef( "WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true )]
	[VariableDef( "FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true )]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		/// <summary>
		/// Updates the SDT with the new grid rows.
		/// </summary>
		/// <param name="sbRefresh">The Stringbuilder with the Refresh Code</param>
		/// <param name="baseGridNode">The grid Node</param>
		[MethodImpl ( MethodImplOptions.NoInlining )]
		private void CodeUpdateSDTRoutines( StringBuilder sbRefresh, BaseGridNode baseGridNode )
		{
			// Only a positive GridPageSize takes the paging branch; zero or a negative size falls
			// through to the load branch below.
			if( baseGridNode.GridPageSize > 0 )
			{
				// Hybrid and DataProviderHybrid grids skip the paging-controls call, but they
				// still get the no-results block that follows.
				if( baseGridNode.HTMLLayout.GridServerType != GridServerType.Hybrid &&
				    baseGridNode.HTMLLayout.GridServerType != GridServerType.DataProviderHybrid )
				{
					// Emits a call to the grid's paging-controls subroutine, for example "Do
					// <UpdatePagingControls>".
					AppendLine( sbRefresh, "Do " + baseGridNode.UpdatePagingControls );
				}

				// If the grid does not contain data and it is in the first page, then the "No Results Found" legend must be displayed.
				AppendLine( sbRefresh, "If &" + baseGridNode.CurrentPage + " = 1 and &" + baseGridNode.SDTVariable + ".Count = 0" );
				// The emitted If/Else/EndIf block sets visibility on every refresh, so the table
				// is hidden again once a later refresh brings rows or moves past page 1.
				AppendLine( sbRefresh, baseGridNode.NoResultsFoundTableName + ".Visible = True" );
				AppendLine( sbRefresh, "Else" );
				AppendLine( sbRefresh, baseGridNode.NoResultsFoundTableName + ".Visible = False" );
				AppendLine( sbRefresh, "EndIf" );
			}
			else if( baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid && baseGridNode.DataProviderEnumProperty.Value != DataProviderEnum.Collection )
			{
				// Without paging, only grids that are neither SDT grids nor fed by a Collection
				// data provider get a call to the user load subroutine; the other grids emit
				// nothing in this branch.
				AppendLine( sbRefresh, "Do " + baseGridNode.UserSDTLoad );
			}
			// The filter summary update is emitted for every grid, whichever branch ran above.
			UpdateFilterSummary( baseGridNode, sbRefresh );
			if( baseGridNode.HTMLLayout.GridServerType == GridServerType.Hybrid ||
			    baseGridNode.HTMLLayout.GridServerType == GridServerType.DataProviderHybrid )
			{
				// Hybrid server types update quick filters on the client; otherwise the same test
				// as the load branch picks the server-side SDT update, and SDT or collection-fed
				// grids emit no quick-filter code.
				QuickFiltersClientSideUpdate( baseGridNode, sbRefresh );
			}
			else if( baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid && baseGridNode.DataProviderEnumProperty.Value != DataProviderEnum.Collection )
			{
				UpdateQuickFiltersSDT( baseGridNode, sbRefresh );
			}
		}

		[MethodImpl ( MethodImplOptions.NoInlining )]
		public string GetMethodParameters( MethodDefAttribute method )
		{
			// Returns null for every method definition, whatever its kind.
			return null;
		}

		[MethodImpl ( MethodImplOptions.NoInlining )]
		public bool KeepUserParameters( MethodDefAttribute method )
		{
			// Returns false for every method definition, so no definition is marked to keep user
			// parameters.
			return false;
		}

		/// <summary>
		/// Starts reading the Wizard XML
		/// </summary>
		[MethodImpl ( MethodImplOptions.NoInlining )]
		private void AppendWizardMainStartCode( StringBuilder sb )
		{
			// Reads the Wizard XML
			if( IsWizard )
			{
				// The lookup yields null when the tree has no WizardMain element, so a form
				// flagged as a wizard can still emit nothing here.
				WizardMainNode wizardNode = GetWizardMainNode();

				if( wizardNode != null )
				{
					// Variables are appended only when IsWizard is true and a wizard main node
					// exists.
					wizardNode.AppendWizardNodeVariables( sb );
				}
			}
		}

		[MethodImpl ( MethodImplOptions.NoInlining )]
		internal int GetWizardNodesQuantity()
		{
			// Counts every element matched by the "//WizardMain" path, so a result above 1 means
			// several wizard main nodes were found.
			return SelectElements( "//WizardMain" ).Count;
		}

		[MethodImpl ( MethodImplOptions.NoInlining )]
		internal WizardMainNode GetWizardMainNode()
		{
			// The "as" cast gives null both when nothing matches and when the first match is not a
			// WizardMainNode.
			return SelectSingleElement( "//WizardMain" ) as WizardMainNode;
		}

		[MethodImpl ( MethodImplOptions.NoInlining )]
		private string GetWizardSDTVariableName()
		{
			// The WebForm belongs to a wizard Step
			if( IsInsideWizard() )
			{
				// Step forms use their own declared WizardMainSDT variable name; this check runs
				// before the main-node check, so a step never uses the main node's SDT name.
				return GetVariableName( "WizardMainSDT" );
			}

			// The WebForm is the wizard Main
			if( GetWizardMainNode() != null )
			{
				// A wizard main form uses the SDT name configured on its WizardMain node.
				return GetWizardMainNode().WizardSDT;
			}
			// Neither a wizard step nor a wizard main, so there is no wizard SDT variable.
			return null;
		}

		[MethodImpl ( MethodImplOptions.NoInlining )]
		private void AppendWizardStepStartCode( StringBuilder sb )
		{
			// If is the Step of the Wizard, the SDT needs to be updated
			if( IsInsideWizard() )
			{
				// If both names resolve unchanged, this emits
				// "&WizardMainSDT.FromJSon(&WizardData)", which rebuilds the SDT from the JSON
				// held in the wizard data variable.
				AppendLine ( sb , "&" + GetVariableName ( "WizardMainSDT" ) + ".FromJSon(&"+GetVariableName("WizardData")+")");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendWizardSDTLoad( StringBuilder sb)
		{
			//We need to get all SDTs involved to avoid duplicated variables
			BaseCollection<string> collectionFields = new BaseCollection<string>();
			// The four collections start empty and are filled by the two gathering calls below;
			// the load steps then share them so no variable is emitted twice.
			BaseCollection<string> plainFields = new BaseCollection<string>();
			BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
		
			//Get	All fields within the SDT
			GetWizardSDTFields( plainFields, collectionFields );	
			// References are split by whether the referenced SDT's root is a collection; the plain
			// list always starts with the main wizard SDT under an empty name.
			GetAllReferencedSDTs( plainSDTReferences, collectionSDTReferences);

			//first we append all types so we need the SDTs involved
			AppendPlainLayoutVariablesWizardSDTLoad(sb, plainFields, plainSDTReferences);
		
			// We need to add the SDT components that are not controls within the form, such as attributes, etc
			AppendPlainVariablesWizardSDTLoad(sb, plainFields);
			// This step works only on plain SDT references, not on field names; grids come last
			// and use the collection groups.
			AppendPlainAttributesSDTWizardSDTLoad(sb, plainSDTReferences);
		
			//brings CollectionSDT variables
			AppendGridsVariablesWizardSDTLoad(sb, collectionFields, collectionSDTReferences);
		}

		//Get the related grids with the levels within the wizard
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendRelatedGridRefreshInWizard( StringBuilder sb)
		{
			//We need to get all SDTs involved to avoid duplicated variables
			BaseCollection<string> collectionFields = new BaseCollection<string>();
			// Gathers the same groups as AppendWizardSDTLoad; only collectionFields is read
			// afterwards.
			BaseCollection<string> plainFields = new BaseCollection<string>();
			BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
		
			//Get	All fields within the SDT
			GetWizardSDTFields( plainFields, collectionFields );	
			GetAllReferencedSDTs( plainSDTReferences, collectionSDTReferences);

		
			// For each grid whose internal name is a collection field of the wizard SDT, emits a
			// line of the form "<Grid>.Refresh()"; other grids get no refresh line.
			foreach (BaseGridNode node in SelectGrids())
			{
				//Save if variable is within the SDT
				//In this case it is added the grid refresh if it belongs to the sdtStructure
				if(collectionFields.Contains(node.InternalName) )
				{
					sb.AppendLine(node.Grid + ".Refresh()");
				}			
			}
		}

		/// <summary>
		/// Get the referred SDTs within the main wizard sdt.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
		{
			// The main wizard SDT supplies the top-level items inspected below.
			SDT mainWizardSDT = GetMainWizardSDT();
					
			//SDT structure might be a collection of itself, depending on the type.
			plainSDTReferences.Add( new ReferencedSDT( "", mainWizardSDT ) );
		
			// Only top-level items of type SDTItem are checked, and items that are collections
			// themselves are skipped; nested levels are not visited.
			foreach( SDTItem item in mainWizardSDT.SDTStructure.Root.Items.Where( item => item is SDTItem ) )
			{
				if( !item.IsCollection && item.Type == eDBType.SDT )
				{
					// Resolves the SDT that the item refers to through the designer's model; a
					// null result drops the item silently.
					SDT sdtItem = CommonHelpers.GetReferencedSDTFromSDTItem(item, FormDesignerPart.Model);
				
					if (sdtItem != null)
					{
						// The referenced SDT's own root flag picks the list. For example, an item
						// named "Lines" whose SDT has a collection root is added to
						// collectionSDTReferences as ("Lines", sdt).
						if(!sdtItem.SDTStructure.Root.IsCollection)
						{
							plainSDTReferences.Add( new ReferencedSDT( item.Name, sdtItem ) );
						}
						else
						{
							collectionSDTReferences.Add( new ReferencedSDT( item.Name, sdtItem ) );
						}
					}
				}
			}
			// Returns the same plainSDTReferences instance that was passed in, now holding the
			// main SDT first and then any plain references.
			return plainSDTReferences;
		}
		
		/// <summary>
		/// Brings all Grids that are collection of SDTs within the structure
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			// Every grid on the form is visited; the grid type decides which matching rule
			// applies.
			foreach( BaseGridNode baseGridNode in  SelectGrids() )
			{
			    // SDT grids are matched against the referenced collection SDTs rather than against
			    // field names.
			    if( baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			    {
			        AppendGridsBasedOnSDTWizardSDTLoad(sb, baseGridNode, referenceCollectionSDT);
			    }
			    else
			    {
			        //Save if variable is within the SDT
			        if ( collectionFields.Contains(baseGridNode.InternalName) )
			        {
			            // Other grids are loaded only when their internal name appears among the
			            // wizard SDT's collection fields; the full field list is passed along for
			            // the per-column lookup.
			            AppendGridsAttVarsWizardSDTLoad(sb, baseGridNode, collectionFields);
			        }
			    }
			    
			}
		}	
	}
}
