/*
 * Builds the text of the web form's Start event and declares, through class attributes, the
 * controls, variables and event or subroutine methods this node contributes. GenerateStartEvent
 * fills a single StringBuilder in a fixed order: Start code taken from the layout, then one of two
 * initialization sequences, then the dynamic layout code. IsMainWebForm, applied to the part's
 * root node, picks between the full sequence and a reduced one that puts most of its work under an
 * HTTP GET check. The two private helpers at the end append grid settings and pop-over code to
 * that same builder.
 */
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names in these attributes match the keys passed to GetControlName,
	// GetVariableName and GetMethodName below, such as "ConditionalConfirmDialog", "ModalWindow",
	// "HttpRequest" and "OpenPage". Some generated names carry an {InternalName} placeholder
	// instead of a fixed name.
	[ControlDef("ModalWindow", ControlType_Enum.SELDAZOHtmlControl, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.SELDAZOHtmlControl, ControlVisibilityType_Enum.Hidden, "K2BT_ModalWindowComponent", true)]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.SELDAZOHtmlControl, ControlVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog", true)]

	[ControlDef("PopOverUserControlName", ControlType_Enum.SELDAZOHtmlControl, ControlVisibilityType_Enum.Hidden, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.SELDAZOHtmlControl, ControlVisibilityType_Enum.Hidden, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.SELDAZOHtmlControl, ControlVisibilityType_Enum.Hidden, "PopOver_WC", true)]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.SELDAZOHtmlControl, ControlVisibilityType_Enum.Hidden, "ContextHelpUserControl", true)]

	[ControlDef("LineSeparatorUserControl", ControlType_Enum.SELDAZOHtmlControl, ControlVisibilityType_Enum.Hidden, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SELDAZOHtmlControl, ControlVisibilityType_Enum.Hidden, "Table_LineSeparator_ContextHelp_Container", true)]

	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("Guid")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("Session")]
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDef("OutFile")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hidden, "GridConfiguration", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]

	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]

	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]

	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]

	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.SubroutineGetter, MethodVisibilityType_Enum.PrivateStatic, "'U_WizardConfirm'", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.SubroutineGetter, MethodVisibilityType_Enum.PrivateStatic, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.SubroutineGetter, MethodVisibilityType_Enum.PrivateStatic, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.SubroutineGetter, MethodVisibilityType_Enum.PrivateStatic, "'U_RefreshPage'", false)]

	[VariableDef("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Start event generation
		// The attribute binds this generator to the "Start" method declared above, so the returned
		// string becomes that event's body.
		[BaseDesignerNodeMethodImplementer("Start")]
		public string GenerateStartEvent()
		{
			// The `as` cast yields null when the root node is not a WebFormNode, and that value is
			// what IsMainWebForm receives.
			bool generateFullStartEvent = IsMainWebForm( Part.RootNode as WebFormNode );
			StringBuilder retBuilder = new StringBuilder();
			// Layout-supplied Start code is appended first in both branches, so it always comes
			// before the generated initialization.
			AppendEventCodeFromLayout( retBuilder, "Start" );

			if ( generateFullStartEvent )
			{
				// Paired with AppendEndObjectSecurityCode further down this branch, and everything
				// appended between the two calls is enclosed by them. New steps that belong under
				// the security code must be added between these calls, not after them.
				AppendStartObjectSecurityCode( retBuilder );
				// Context load code is emitted only when RequiresContextLoad accepts the KB object
				// together with the part's ParentObject and ParentWebPanel property values.
				if ( RequiresContextLoad( Part.KBObject,
				                          WebPanelProperties.ParentObject.GetValue( Part.Properties ),
				                          WebPanelProperties.ParentWebPanel.GetValue( Part.Properties ) ) )
				{
					AppendContextLoadCode( retBuilder, Part.KBObject );
				}

				// Rows-per-page setup comes first, then the wizard main step and the current
				// wizard step, in that order.
				AppendInitializeGridRowsPerPageCode( retBuilder );
				AppendWizardMainStartCode( retBuilder );
				AppendWizardStepStartCode( retBuilder );
				// The wizard SDT is loaded only inside a wizard, after the wizard start code has
				// been emitted.
				if ( IsInsideWizard() )
				{
					AppendWizardSDTLoad( retBuilder );
				}

				// The call to the user's OpenPage subroutine comes after the wizard setup and
				// before grid initialization, so the generated grid code follows whatever that
				// subroutine does.
				retBuilder.AppendLine( "Do " + GetMethodName( "OpenPage" ) );
				AppendStartEventGridInitializationCode( retBuilder );
				AppendStandaloneActionStartEventInitializationCode( retBuilder );
				retBuilder.AppendLine();

				// The confirm dialog starts hidden. It is emitted only when a conditional confirm
				// exists, because otherwise the control name would refer to nothing on the form.
				if ( HasConditionalConfirm() )
				{
					retBuilder.AppendLine( GetControlName( "ConditionalConfirmDialog" ) + ".Visible=False" );
				}

				AppendLineSeparatorUserControlStartCode( retBuilder );
				AppendAttributesSectionsInitializationCode( retBuilder );
				// Pop-over setup is emitted only when the form has pop-over controls.
				if ( HasPopOverControls() )
				{
					AppendPopOverControlsCode( retBuilder );
				}

				AppendActivityLogStartCode( ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActivityLogEntity, retBuilder );
				AppendEndObjectSecurityCode( retBuilder );
				// Grid settings and the modal window setup come after the security end code, so
				// they are not enclosed by it.
				AppendGridSettingsInitializationCode( retBuilder );
				// The modal window and its web component are initialized only when some control
				// offers an add-item action.
				if ( ContainsSELDAZOControlWithAddItem() )
				{
					AppendModalWindowInitializationCode( retBuilder, GetControlName( "ModalWindow" ), GetControlName( "ModalWebComponent" ) );
				}
			}
			else
			{
				// In the reduced form these five initializers come before the GET check, so their
				// code runs on every Start, whatever the request method.
				InitializeConditionalConfirm( retBuilder );
				CodeGridsInitialization( retBuilder );
				CodeAttributesInitialization( retBuilder );
				AppendMultipleSelectionInitializationCode( retBuilder );
				CodeVariablesInitialization( retBuilder );
				AppendStandaloneActionStartEventInitializationCode( retBuilder );
				// Opens a generated If on the request method; the matching EndIf is appended
				// below. Security, OpenPage, the grids' start code and the activity log all fall
				// inside it.
				retBuilder.AppendLine( "If &" + GetVariableName( "HttpRequest" ) + ".Method = SELDAZOHttpMethod.Get" );
				AppendStartObjectSecurityCode( retBuilder );
				retBuilder.AppendLine( "Do " + GetMethodName( "OpenPage" ) );
				// Each grid appends its own start code, so grid-specific setup stays with the grid
				// nodes.
				foreach ( BaseGridNode grid in SelectGrids() )
				{
					grid.AppendStartCode( retBuilder );
				}

				AppendActivityLogStartCode( ActivityLogClass, ActivityLogValue, ActivityLogDefaultItems, ActivityLogItems, ActivityLogEntity, retBuilder );
				AppendEndObjectSecurityCode( retBuilder );
				retBuilder.AppendLine( "EndIf" );
				// StartPage is called after the EndIf, so it runs for GET and non-GET requests
				// alike.
				retBuilder.AppendLine( "Do " + GetMethodName( "StartPage" ) );
			}

			// Dynamic layout code is appended last in both branches.
			AppendDynamicLayoutStandardCode( retBuilder, "Start" );
			return retBuilder.ToString();
		}

		// Settings are read once, before the grid loop. The cast throws InvalidCastException when
		// Part is not a FormDesignerPart. Nothing is emitted for any grid unless the web form
		// generator is Layout.
		private void AppendGridSettingsInitializationCode( StringBuilder sb )
		{
			WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
			foreach ( BaseGridNode grid in SelectGrids() )
			{
				if ( WebFormGenerator == WebFormGenerators_Enum.Layout )
				{
					sb.AppendLine();
					// For a grid whose control name is "Grid1", this emits the line
					// `Grid1.BackColorStyle = 3`, preceded by a blank line.
					sb.AppendLine( string.Format( "{0}.BackColorStyle = {1}", grid.GetControlName( "Grid" ), 3 ) );

					// Only grids that hide their settings content get their outer settings table
					// hidden and, optionally, a settings title.
					if ( grid.HideGridSettingsContent )
					{
						sb.AppendLine( grid.GetControlName( "GridSettingsContentOuterTable" ) + ".Visible = False" );

						// The title needs both a non-empty CustomMetadataTitle and
						// ShowGridSettingsTitle on the grid, otherwise the label keeps its
						// caption.
						if ( !string.IsNullOrEmpty( settings.CustomMetadataTitle ) && grid.ShowGridSettingsTitle )
						{
							// The values are inserted as written, with no escaping. With
							// GridSettingsCaption "Columns" and CustomMetadataTitle "Orders", the
							// emitted line is `Label.Caption = "Columns" + !" Orders"`, and the
							// space before the title comes from the literal.
							sb.AppendLine( grid.GetControlName( "GridSettingsLabel" ) + ".Caption = \"" + settings.GridSettingsCaption + "\" + !\" " + settings.CustomMetadataTitle + "\"" );
						}
					}
				}
			}
		}

		// Called only from the full Start path, after HasPopOverControls has confirmed that
		// pop-over controls exist. It passes this node and a fixed false to the shared routine.
		private void AppendPopOverControlsCode( StringBuilder sb )
		{
			AppendPopOverControlsCodeInternal( sb, this, false );
		}
		#endregion
	}
}
