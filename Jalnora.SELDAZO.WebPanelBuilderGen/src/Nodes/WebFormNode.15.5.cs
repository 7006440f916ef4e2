/*
 * Generates the source text for several events of a web form designer node, and appends wizard
 * save assignments. Each public Generate method carries a
 * BaseDesignerNodeMethodImplementerAttribute whose id matches a MethodDefAttribute declared on the
 * class. Each one either returns the text, built line by line in a StringBuilder, or returns null
 * when the form's state does not call for it. The user wizard confirm stub depends on
 * IsInsideWizard. The modal close, cancelled and confirmed events depend on
 * ContainsSELDAZOControlWithAddItem. The cancelled and confirmed events search the node's subtree
 * for ControlInfo elements bound to variables and let each bound variable or SDT variable node
 * write its own branches inside one Do Case block.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Jalnora.Common.Framework;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Forms;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Selectors;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Parameters;
using Jalnora.SELDAZO.ObjectDesigner.UI.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UI.Forms.RuleBuilder;
using Jalnora.SELDAZO.ObjectDesigner.UI.Presenters;
using Jalnora.SELDAZO.ObjectDesigner.UI.Selectors;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.Rules;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.Rules.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.Rules.ComponentModel.Data;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.Rules.ComponentModel.Design;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.Designer;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.Layout;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.ItemLayout;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.Rules.BehavioralValidations;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.ViewModel;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.ObjectModel;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.ObjectModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Interop;
using Jalnora.Architecture.Common.Constants;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Collections.Specialized;
using Jalnora.Common.Drawing.ImageProcess;
using DiffPlex;
using DiffPlex.TextDiffer;
using DiffPlex.DiffViewer;
using LanviRa.DiffViewer.UI;
using LanviRa.DiffViewer.UI.Forms;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Constants;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Entities.Specialized;
using Jalnora.Genexus.Common.ImplicitObjects;
using Jalnora.Architecture.Common.Security;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Interop;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Helpers.IO;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Architecture.Language.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Helpers.ActivityLog;
using Jalnora.SELDAZO.Common.Helpers.Entities;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Entities.BusinessRules;
using Jalnora.SELDAZO.Common.Entities.UI.WebControls;
using Jalnora.SELDAZO.Common.Catalog;
using Jalnora.SELDAZO.Common.Catalog.Data;
using Jalnora.SELDAZO.Common.Catalog.Data.Edition;
using Jalnora.SELDAZO.Common.Catalog.Data.Publication;
using Jalnora.SELDAZO.Common.Catalog.Data.ProviderModel;
using Jalnora.SELDAZO.Common.Catalog.Data.Versioning;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.Common.Generator.ComponentEncoding;
using Jalnora.SELDAZO.Common.Generator.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Textual;
using Jalnora.SELDAZO.Common.Helpers.SaveDialog;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Formulas;
using Jalnora.SELDAZO.Common.Formulas.Functions;
using Jalnora.SELDAZO.Common.Editor;
using Jalnora.SELDAZO.Common.Editor.Automation;
using Jalnora.SELDAZO.Common.Editor.Granularity;
using LanviRa.Utils.General;
using Jalnora.SELDAZO.Common.Helpers.Projects;
using Jalnora.Common.Core.Compression;
using Icons = LanviRa.Resources.Icons;
using Jalnora.SELDAZO.Common.Helpers.ModuleConfiguration;
using Jalnora.SELDAZO.Common.Editor.ProjectGraphReorganization;
using Jalnora.SELDAZO.Common.Helpers.GXVersion;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Controls.SELDAZOScrollablePanel;
using Jalnora.SELDAZO.Common.Converters;
using Jalnora.SELDAZO.Common.Helpers.Cascade;
using Jalnora.SELDAZO.ObjectDesigner.Contracts;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UI.Design.WizardHelper;
using LanviRa.Utils.UI.Images;
using Icons2 = LanviRa.Utils.UI.Images;
using Jalnora.Core.UI.ExclusiveCheckRelations;
using Jalnora.SELDAZO.Common.Helpers.MVPToMVC;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Main Definition

	// The string ids declared here are the keys the generator code looks up. For example,
	// WizardMainSDT and StepCompleted are passed to GetVariableNameFromId below, and
	// UserWizardConfirm, PopOverActivateComponent, PopOverClearComponent, ModalWindowCloseEvent,
	// ModalCancelledGlobalEvent and TransactionConfirmedGlobalEvent match the method implementer
	// attributes in this file. The ModalWindow and ModalWebComponent control ids are also read as
	// members by the close event generator. Renaming an id here without renaming its users breaks
	// that link. Some variable names carry an {InternalName} placeholder, so each node gets its
	// own variable.
	[NodeDefinitionAttribute("WebForm",false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons)
		, CaptionProperties="Title"
		, InternalNameVisible=false
		)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.DiagramControl, ControlVisibilityType_Enum.ToDraw, "ContextHelpUserControl", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.DiagramControl, ControlVisibilityType_Enum.ToDraw, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("ModalWindow", ControlType_Enum.DiagramControl, ControlVisibilityType_Enum.ToDraw, "K2BT_ModalWindow", true)]
	[ControlDefAttribute("ModalWebComponent", ControlType_Enum.DiagramControl, ControlVisibilityType_Enum.ToDraw, "K2BT_ModalWindowComponent", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.DiagramControl, ControlVisibilityType_Enum.ToDraw, "PopOver_UC", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.DiagramControl, ControlVisibilityType_Enum.ToDraw, "PopOver_Section", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.DiagramControl, ControlVisibilityType_Enum.ToDraw, "PopOver_WC", true)]
	[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.DiagramControl, ControlVisibilityType_Enum.ToDraw, "K2BT_ConfirmDialog", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.DiagramControl, ControlVisibilityType_Enum.ToDraw, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Visible, "GridState", true)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Hidden, "SavedGridView", true)]
	[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Hidden, "GridConfiguration", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("Session")]
	[VariableDefAttribute("OutFile")]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Visible, "ControlsList", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Visible, "ConfirmationSubId", true)]
	[VariableDefAttribute("Guid")]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Hidden, "ModalEventReturnValues", true)]
	[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Hidden, "ModalEventProgramName", true)]
	[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Hidden, "ModalWindowOrigin", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Visible, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Visible, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Visible, "ActivityListItem", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Visible, "InCollection", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Visible, "MultiRowCurrentIndex", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Program, MethodVisibilityType_Enum.ToDraw|MethodVisibilityType_Enum.Service, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Program, MethodVisibilityType_Enum.ToDraw|MethodVisibilityType_Enum.Service, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Program, MethodVisibilityType_Enum.ToDraw|MethodVisibilityType_Enum.Service, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Program, MethodVisibilityType_Enum.ToDraw|MethodVisibilityType_Enum.Service, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Program, MethodVisibilityType_Enum.ToDraw|MethodVisibilityType_Enum.Service, "K2BT_ModalWindow.OnClose", true)]
	[MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Program, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Program, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Program, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Program, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Program, MethodVisibilityType_Enum.None, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.ToDraw, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.ToDraw, "'U_RefreshPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.ToDraw, "'U_StartPage'", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.ToDraw, "'U_OpenPage'", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Program, MethodVisibilityType_Enum.ToDraw|MethodVisibilityType_Enum.Service, "Refresh", false)]
	[MethodDefAttribute("Start", MethodType_Enum.Program, MethodVisibilityType_Enum.ToDraw|MethodVisibilityType_Enum.Service, "Start", false)]
   	public partial class WebFormNode : BaseDesignerRootNode, 
		IWebFormGenerator,
		IAbstractWebFormGenerator,
		ISelectWebFormGenerator,
		IVariablesGenerator,
		IMethodsGenerator,
		IVariablesDefinitionGenerator,
		IRulesGenerator,
		IGetCommands,
		IDynamicVariablesGenerator,
		INodeGetDefaultValue,
		INodeIsVisibleProperty,
		IPopOverGenerator,
		ILanviRaPreview,
		IHTMLFormProcessor,
		IForm
	{

        // Writes one assignment line per attributes node linked to a wizard SDT. Each line copies
        // that node's SDTVariable into the matching item path of the WizardMainSDT variable. For
        // example, suppose WizardMainSDT resolves to WizardMainSDT, the item path is ".Customer",
        // and the node's SDTVariable resolves to CustomerSDT. The line written is then
        // "&WizardMainSDT.Customer= &CustomerSDT". When no attributes node is related, nothing is
        // appended. Lines come out in the dictionary's key enumeration order.
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            // The mapping is derived from the caller's plain SDT references. Each key is an
            // attributes node, and its value is the referenced SDT whose item path becomes the
            // target of the assignment.
            Dictionary<AttributesNode, ReferencedSDT> attribSDTWizardRelated = GetAttributesSDTWizardRelated(plainSDTReferences);

            foreach (AttributesNode attrib in attribSDTWizardRelated.Keys)
            {
                // The item path is concatenated directly after the variable name with no separator
                // added here, so any member access punctuation has to come from ItemPath itself.
                // The right side uses the attributes node's own variable lookup, not this form's.
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + attribSDTWizardRelated[attrib].ItemPath() + "= &" + attrib.GetVariableNameFromId("SDTVariable"));
            }
        }

        #region "Public Methods"

        // Produces a placeholder body for the U_WizardConfirm user event. The body consists only
        // of comment lines telling the developer how to use the step, so it generates no behaviour
        // by itself.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementerAttribute("UserWizardConfirm")]
        public string GenerateUserWizardConfirm()
        {
            // Outside a wizard the stub would refer to wizard variables that have no purpose, so
            // the text is produced only when the node is inside a wizard.
            if (this.IsInsideWizard())
            {
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
				// The variable names are resolved through GetVariableNameFromId at generation
				// time, so the comment shows the actual generated names rather than the ids
				// StepCompleted and WizardMainSDT.
				sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
				sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");
				return sb.ToString(); 
			}

            // This returns null, not an empty string, when the form is not inside a wizard.
            return null;
        }

        // A fresh PopOverUcGeneratorHelper is created per call and given this node, so the helper
        // builds the ActivateComponent event text from the form's own state.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementerAttribute("PopOverActivateComponent")]
        public string GeneratePopOverActivateComponent()
        {
            return new PopOverUcGeneratorHelper().GenerateActivateComponent(this);
        }

        // This follows the same pattern as the activate generator, through the helper's
        // ClearComponent text.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementerAttribute("PopOverClearComponent")]
        public string GeneratePopOverClearComponent()
        {
            return new PopOverUcGeneratorHelper().GenerateClearComponent(this);
        }

        // Emits the K2BT_ModalWindow close handler, but only for forms holding a control with an
        // add-item option. Otherwise it returns null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementerAttribute("ModalWindowCloseEvent")]
        public string GenerateModalOnCloseEvent()
        {
                if (ContainsSELDAZOControlWithAddItem())
                {
                    StringBuilder methodCode = new StringBuilder();
					// The body is delegated to AppendModalOnClose, which receives the form's
					// ModalWindow and ModalWebComponent members along with the builder it writes
					// into.
					AppendModalOnClose(methodCode, ModalWindow, ModalWebComponent);
					return methodCode.ToString();
                }

			return null;
        }

        // Builds the handler for the modal-cancelled global event as a single Do Case block. Every
        // variable or SDT variable bound to a ControlInfo anywhere under this form contributes its
        // own cases. The check mirrors the other modal generators, so forms without an add-item
        // control return null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementerAttribute("ModalCancelledGlobalEvent")]
        public string GenerateTransactionCancelledGlobalEvent()
        {
            if (ContainsSELDAZOControlWithAddItem())
            {
                StringBuilder sb = new StringBuilder();

                // The case block is opened once here, so the bound nodes append only their
                // individual case branches, not a whole statement.
                sb.AppendLine("Do Case");
				
				// The "//ControlInfo" selection covers every ControlInfo in this node's subtree,
				// not just direct children. The is test in Where limits the later as cast to
				// controls whose bound node is a VariableNode. There is no de-duplication, so a
				// variable bound by two controls appends its actions twice.
				foreach (VariableNode child in this.SelectElements<ControlInfoNode>("//ControlInfo").Where(c => c.IsBoundToVariable() && c.GetBindedDesignerNode() is VariableNode).Select(c => c.GetBindedDesignerNode() as VariableNode))
                {
						child.AppendModalCancelActions(sb);
                }

				// This is a second pass over the same selection for SDT variables. Because it runs
				// after the first loop, all plain variable branches precede all SDT variable
				// branches in the output. SDT variables contribute through AppendActions rather
				// than a modal-cancel specific method.
				foreach (SDTVariableNode child in this.SelectElements<ControlInfoNode>("//ControlInfo").Where(c => c.IsBoundToVariable() && c.GetBindedDesignerNode() is SDTVariableNode).Select(c => c.GetBindedDesignerNode() as SDTVariableNode))
                {
						child.AppendActions(sb);
                }
                
                // The block is closed even when no bound node wrote a branch. In that case the
                // result is just the Do Case and EndCase lines.
                sb.AppendLine("EndCase");
                return sb.ToString();
            }

            return null;
        }

        // Builds the modal-confirmed global event handler the same way as the cancelled one. The
        // difference is that it collects each bound node's confirm actions instead of its cancel
        // actions. It returns null when the form has no control with an add-item option.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementerAttribute("TransactionConfirmedGlobalEvent")]
        public string GenerateTransactionConfirmedGlobalEvent()
        {
            if (ContainsSELDAZOControlWithAddItem())
            {
                StringBuilder sb = new StringBuilder();

                sb.AppendLine("Do Case");

				// Plain variables found through any ControlInfo in the subtree write their confirm
				// branches through AppendModalConfirmActions. A variable bound by several controls
				// is visited once per control.
				foreach (VariableNode child in this.SelectElements<ControlInfoNode>("//ControlInfo").Where(c => c.IsBoundToVariable() && c.GetBindedDesignerNode() is VariableNode).Select(c => c.GetBindedDesignerNode() as VariableNode))
                {
						child.AppendModalConfirmActions(sb);
                }

				// SDT variables contribute through AppendAfterTrnActions, after every plain
				// variable branch has been written.
				foreach (SDTVariableNode child in this.SelectElements<ControlInfoNode>("//ControlInfo").Where(c => c.IsBoundToVariable() && c.GetBindedDesignerNode() is SDTVariableNode).Select(c => c.GetBindedDesignerNode() as SDTVariableNode))
                {
						child.AppendAfterTrnActions(sb);
                }
                
                // The single Do Case opened above is closed here, whether or not any branch was
                // appended.
                sb.AppendLine("EndCase");
                return sb.ToString();
            }

            return null;
        }
        #endregion



	}

	#endregion
}
