/*
 * Writes generated event code as text into a caller's StringBuilder for a web form designer root
 * node. It covers grid settings initialization, pop-over conditions, attributes-section
 * initialization, and event code for a given method id. The helpers keep no state of their own and
 * only append, so the order in which the caller invokes them is the order of the emitted lines.
 * Event code comes from the layout object's parsed events source when it holds a matching method;
 * otherwise each grid's active designer contributes its own code for that method id.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;

using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Helpers;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.TypeDescriptor;
using Jalnora.Genexus.Common.UI.Descriptors;

using Jalnora.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Layout.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Toolbox;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Toolbox;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.DynamicLayout;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common.Framework.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares the variables, controls and methods the node defines, each with
	// a key and a visibility; most entries also give the name to emit and a boolean flag. Names
	// such as SELDAZOFilterValuesSDT_{InternalName} keep the brace placeholder literally in the
	// declared string. Method names in single quotes or with a dotted prefix are given exactly as
	// the event names appear in the declaration.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel",
		typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title"),
		VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PRIVATE ,"TrnContextAtt", false),
		VariableDef("TrnContext", VariableVisibilityType_Enum.PRIVATE ,"TrnContext", false),
		VariableDef("HttpRequest", VariableVisibilityType_Enum.PRIVATE ,"HttpRequest", false),
        VariableDef("OutFile"),
        VariableDef("Session"),
        VariableDef("ActivityLogProperties"),
        VariableDef("ActivityLogProperty"),
        VariableDef("Guid"),
        VariableDef("ConfirmationSubId" ,VariableVisibilityType_Enum.PUBLIC ,"ConfirmationSubId", true),

        VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PRIVATE,"SELDAZOFilterValuesSDT_{InternalName}", true),
        VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PRIVATE,"SELDAZOFilterValuesSDTItem_{InternalName}", true),
        VariableDef("GridColumns", VariableVisibilityType_Enum.PRIVATE ,"GridColumns", true),
        VariableDef("ColumnTitle", VariableVisibilityType_Enum.PRIVATE ,"ColumnTitle", true),
        VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PRIVATE ,"GridColumnSelectedByDefault", true),
        VariableDef("GridColumn", VariableVisibilityType_Enum.PRIVATE ,"GridColumn", true),
        VariableDef("SavedGridView", VariableVisibilityType_Enum.PRIVATE ,"SavedGridView", true),
        VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PRIVATE ,"MultipleFilterItem_{InternalName}", true),
        VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PRIVATE ,"ConfirmMessage", true),
        VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PRIVATE ,"ConfirmationRequired", true),
        VariableDef("GridStateKey", VariableVisibilityType_Enum.PRIVATE ,"GridStateKey", true),
        VariableDef("GridState", VariableVisibilityType_Enum.PUBLIC ,"GridState", true),
        VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PRIVATE , "WizardItemInCollection", true),
        VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PRIVATE , "WizardItemIndex", true),
        VariableDef("ActivityList", VariableVisibilityType_Enum.PUBLIC , "ActivityList", true),
        VariableDef("ActivityListItem", VariableVisibilityType_Enum.PUBLIC , "ActivityListItem", true),
        VariableDef("StepCompleted", VariableVisibilityType_Enum.PRIVATE , "WizardStepCompleted", true),
        VariableDef("AttributeName", VariableVisibilityType_Enum.PRIVATE , "AttributeName", true),
        VariableDef("CurrentColumn", VariableVisibilityType_Enum.PRIVATE , "CurrentColumn", true),
        VariableDef("FoundColumn", VariableVisibilityType_Enum.PRIVATE , "FoundColumn", true),
        VariableDef("Message", VariableVisibilityType_Enum.PRIVATE,"Message", false),
		VariableDef("Window", VariableVisibilityType_Enum.PRIVATE,"Window", false),
		VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PRIVATE,"ModalWindowOrigin", true),
		VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PRIVATE,"ModalEventReturnValues", true),
		VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PRIVATE,"ModalEventProgramName", true),
        VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PRIVATE,"PopOverControls" , true),
        VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PRIVATE ,"PopOverControlsItem", true),
        VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PRIVATE,"PopOverSelectedUrl", true),
        VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PUBLIC,"LineSeparatorControlsList", true),
        VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PUBLIC ,"ControlsList", true),
        VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PRIVATE ,"ControlsListItem", true),
        VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PRIVATE ,"LineSeparatorControlsListItem", true),
        VariableDef("InCollection", VariableVisibilityType_Enum.PUBLIC ,"InCollection", true),
        VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PUBLIC ,"MultiRowCurrentIndex", true),
        VariableDef("GridConfiguration", VariableVisibilityType_Enum.PRIVATE ,"GridConfiguration", true),
        VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PRIVATE ,"GridStateFilterValue", true),
        VariableDef("WizardData", VariableVisibilityType_Enum.PRIVATE ,"WizardData", true),
        VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PRIVATE ,"WizardMainSDT", true),
        VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PRIVATE ,"ServerDateVariable", true),
        VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PRIVATE ,"ServerNowVariable", true),
        ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.USER , ControlVisibilityType_Enum.PUBLIC, "Table_LineSeparator_ContextHelp_Container", true),
        ControlDef("PopOverUserControlName", ControlType_Enum.USER, ControlVisibilityType_Enum.PUBLIC, "PopOver_UC", true),
        ControlDef("PopOverSection", ControlType_Enum.USER , ControlVisibilityType_Enum.PUBLIC , "PopOver_Section", true),
        ControlDef("ModalWebComponent", ControlType_Enum.USER, ControlVisibilityType_Enum.PUBLIC,
            "K2BT_ModalWindowComponent", true),
        ControlDef("PopOverWebComponent", ControlType_Enum.USER, ControlVisibilityType_Enum.PUBLIC,
            "PopOver_WC", true),
        ControlDef("LineSeparatorUserControl", ControlType_Enum.USER , ControlVisibilityType_Enum.PUBLIC , "LineSeparatorUserControl", true),
        ControlDef("ContextHelpUserControl", ControlType_Enum.USER , ControlVisibilityType_Enum.PUBLIC , "ContextHelpUserControl", true),
        ControlDef("ModalWindow", ControlType_Enum.USER, ControlVisibilityType_Enum.PUBLIC,
            "K2BT_ModalWindow", true),
        ControlDef("ConditionalConfirmDialog", ControlType_Enum.USER, ControlVisibilityType_Enum.PUBLIC,
            "K2BT_ConfirmDialog", true),
		MethodDef("Start", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PROTECTED , "Start" , false),
        MethodDef("StartPage", MethodType_Enum.USER , MethodVisibilityType_Enum.PUBLIC ,"'U_StartPage'", false),
		MethodDef("Refresh", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PROTECTED , "Refresh" , false),
		MethodDef("OpenPage", MethodType_Enum.USER , MethodVisibilityType_Enum.PUBLIC ,"'U_OpenPage'" , false),
        MethodDef("RefreshPage", MethodType_Enum.USER , MethodVisibilityType_Enum.PUBLIC ,"'U_RefreshPage'", false),
		MethodDef("ConfirmYes", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PRIVATE , "'ConfirmYes'", true),
		MethodDef("ConfirmNo", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PRIVATE , "'ConfirmNo'", true),
        MethodDef("UserWizardConfirm", MethodType_Enum.USER , MethodVisibilityType_Enum.PUBLIC ,"'U_WizardConfirm'", true),
		MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PRIVATE , "GlobalEvents.SELDAZO_WizardConfirm", true),
		MethodDef("ConfirmDialogOK", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PRIVATE , "K2BT_ConfirmDialog.OnOKClicked", true),
		MethodDef("ConfirmDialogCancel", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PRIVATE , "K2BT_ConfirmDialog.OnCancelClicked", true),
		MethodDef("ModalWindowCloseEvent", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PROTECTED , "K2BT_ModalWindow.OnClose", true),
		MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PROTECTED , "GlobalEvents.K2BT_ModalCancelled", true),
		MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PROTECTED , "GlobalEvents.K2BT_ModalConfirmed", true),
		MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PROTECTED , "PopOver_UC.ActivateComponent", true),
		MethodDef("PopOverClearComponent", MethodType_Enum.EVENT ,MethodVisibilityType_Enum.PROTECTED , "PopOver_UC.ClearComponent", true)
       ]
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Emits per-grid initialization lines for every grid that has grid settings. For each such
		// grid it applies up to three independent checks in a fixed order, so a grid can produce
		// anywhere from zero to three lines.
		private void AppendGridSettingsInitializationCode(StringBuilder sb)
		{
			// The designer settings are read once before the loop and shared by all grids, so
			// every grid gets the same colors and the same back color decision.
			WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();

			// Grids are visited in the order SelectGrids returns them, and that order is also the
			// order of their lines in the output.
			foreach (BaseGridNode gridNode in SelectGrids())
			{
				// Grids without grid settings produce no line at all, not even the back color
				// style line below.
				if (!gridNode.HasGridSettings)
					continue;

				// The caption line is written only for the two Dolphin generators. It builds a
				// literal from two settings values: with a changed color C and a changed back
				// color B it emits <label>.Caption = "C" + !" B", keeping the space before B
				// inside the second quoted literal.
				if (WebFormGenerator == WebFormGenerators_Enum.SCDolphin ||
					WebFormGenerator == WebFormGenerators_Enum.DefaultDolphin)
				{
					AppendLine(
							sb,
							gridNode.GetStringVariable("GridSettingsLabel") +
							".Caption = \"" + settings.DefaultAlternateGridSettingsChangedColor +
							"\" + !\" " + settings.DefaultAlternateGridSettingsChangedBackColor + "\""
					);
				}

				// This check does not depend on the generator, so it runs for every grid with
				// settings whenever the flag is false. The value 3 is written as a literal number.
				if (settings.AlternateGridSettingsChangedBackColor == false)
				{
					AppendLineFormat(sb, "{0}.BackColorStyle = {1}", gridNode.GetStringVariable("Grid"), 3);
				}

				// Hiding the outer content table is a separate check. A grid that starts hidden
				// gets this line whether or not the caption or back color lines were written.
				if (gridNode.GridSettingsStartHidden)
				{
					AppendLine(
							sb,
							gridNode.GetStringVariable("GridSettingsContentOuterTable") + ".Visible = False"
					);
				}
			}
		}

		// Kept as a separate step so the caller can place the pop-over conditions at a chosen
		// point in the output. All of the work happens in AppendPopOverCodeConditions.
		private void AppendPopOverControlsCode(StringBuilder sb)
		{
			this.AppendPopOverCodeConditions(sb);
		}

        private void AppendAttributesSectionsInitializationCode(StringBuilder sb)
		{
            // Each Attributes element found by the "//Attributes" query appends its own
            // initialization code in query order. When none is found, nothing is written.
            foreach (AttributesNode attributesNode in this.SelectElements("//Attributes"))
                attributesNode.AppendInitializationCode(sb);
        }

        // Finds the code for methodId in two stages. It first looks in the layout object's events
        // source; if there is no layout object, or the parsed events have no fragment with that
        // MethodId, it gathers the code from the grid designers instead.
        private void AppendEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            if (this.GetLayoutObject() != null)
            {
                // Uses the raw source of the layout object's EventsPart, which is parsed on every
                // call and not cached here.
                string eventsPartPreGXode = this.GetLayoutObject().KBObject.Parts.Get<EventsPart>().Source;
                // Only the first parsed fragment whose MethodId equals methodId is used. Any later
                // fragment with the same id is ignored.
                MethodCode methodCode = (MethodCode)CodeFragment
                    .GetParsedEventLines(eventsPartPreGXode)
                    .FirstOrDefault(f => f.MethodId == methodId);

                if (methodCode != null)
                {
                    // A match from the layout is emitted as is. The early return keeps the grid
                    // designers from adding code for the same method on top of it.
                    this.AppendUnconditionalEventCodeFromLayout(sb, methodCode);
                    return;
                }
            }
            // This is reached both when GetLayoutObject returns null and when no parsed fragment
            // matches methodId.
            this.AppendGridRelatedEventCodeFromLayout(sb, methodId);
        }

        private void AppendGridRelatedEventCodeFromLayout(StringBuilder sb, string methodId)
        {
            // Each grid's currently active designer is asked for its code for methodId, one grid
            // after another. Grids whose designer has nothing for that id add nothing, and no
            // duplicates across grids are removed here.
            foreach (BaseGridNode gridNode in this.SelectGrids())
                gridNode.SelectActiveDesigner().CoreDesigner.AppendGeneratedCodeForMethodId(sb, methodId);
        }
    }
}
