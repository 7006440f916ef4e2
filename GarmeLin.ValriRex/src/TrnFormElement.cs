/*
 * Holds the form part of a pattern instance as one ordered list of child elements (attribute
 * sections, grids, free-style levels, web components, actions, textblocks and user regions), and
 * turns that content into form markup, event code and rules. LoadFrom builds the children from a
 * TrnForm pattern element, choosing each child's type by its element name, and SaveTo writes them
 * back in the same order. Every child passes through Add, and the ItemAdded handler of m_Items
 * makes this form its Parent. Most generation methods query the owning instance through
 * SelectElements or re-read its pattern part, and Instance is reached through Parent, so Parent
 * must be set before any of them runs. ToAbstractLayout gives UserRegionControlNames a new list
 * before the children render, and its cleanup step then reads that list through
 * GetNonDeletableTables.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using System.Xml;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using LanviRa.Utils;
using System.Linq;
using System.Text;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Artech.Genexus.Common.CustomTypes;
using ControlType = Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using GarmeLin.GarroTix;
using Artech.Common;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using LanviRa.Utils.Helpers;
using Artech.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using OutputError = Artech.Common.Diagnostics.OutputError;
using GlobalEventsHelper = Artech.Architecture.Common.Objects.GlobalEventsHelper;

namespace GarmeLin.ValriRex
{
	/// <summary>
	/// Root of the form subtree: it implements the instance-element interface for parent lookup and
	/// cloning, enumerates its children, and acts as a pop-over generator with fixed control names.
	/// </summary>
	public class TrnFormElement : IValriRexInstanceElement, IEnumerable<IValriRexInstanceElement>, IPopOverGenerator
	{
		public const string ContextHelpControlsListPartKey = "ControlsList";
		/// <summary>
		/// Initialize sets this to "&lt;Unknown&gt;", and LoadFrom then replaces it with the source
		/// element's name; ElementName exposes it.
		/// </summary>
		protected string m_ElementName;
		/// <summary>
		/// Single store for every kind of child; the typed collection properties filter it on each
		/// read, and its ItemAdded event assigns Parent.
		/// </summary>
		private BaseCollection<IValriRexInstanceElement> m_Items;
		/// <summary>
		/// Owning instance; Instance and both explicit Instance members are reached through it.
		/// </summary>
		private ValriRexInstance m_Parent;
		/// <summary>
		/// Copied from the pattern element by both LoadFrom and SaveTo.
		/// </summary>
		private string m_InternalPath;

		public string DataArea { get; set; }

		#region HTML Generation
		/// <summary>
		/// Emits the classic web form: each child that can produce a layout goes into its own
		/// section, in Items order, and then the contextual help control and the confirm dialog are
		/// added when needed.
		/// </summary>
		internal void ToHtml(StringBuilder sbWebForm, ValriRexInstance trnFormInstance)
		{
			foreach (ILayoutGenerator item in this.Items.OfType<ILayoutGenerator>())
			{
				sbWebForm.Append(WebFormHelper.BeginSection());
				sbWebForm.Append(item.ToHtml(ItemInForm.GetItemInForm));
				sbWebForm.Append(WebFormHelper.EndSection());
			}

			// Passing false is the only case in which ShouldGenerateContextualHelpUserControl can
			// return true, so this branch depends on whether any attribute, form-section variable
			// or grid variable has contextual help text.
			if (ShouldGenerateContextualHelpUserControl(false))
			{
				sbWebForm.Append(WebFormHelper.BeginSection());
				sbWebForm.Append(WebFormHelper.ContextualHelpUserControl());
				sbWebForm.Append(WebFormHelper.EndSection());
			}

			// Confirm markup is added only when at least one action has Confirm set.
			if (ShouldGenerateConfirmDialog())
				CommonActions.FormConfirmHtml(Instance.Model, ref sbWebForm);
		}

		#endregion

		#region ModalWindow
		/// <summary>
		/// True when any form-section variable or attribute uses a control with the create-item
		/// option; variables are checked first, and attributes are queried only if no variable
		/// matched.
		/// </summary>
		public bool ShouldGenerateModalWindow()
		{
			bool existsK2BTCtrlsWithCreateItemOption = GetAllVariablesInFormSection().Any(v => DataItemExtensionMethods.IsLanviRaControlWithCreateItemOption(v));
			if (existsK2BTCtrlsWithCreateItemOption)
				return existsK2BTCtrlsWithCreateItemOption;

			return GetAllAttributes().Any(att => DataItemExtensionMethods.IsLanviRaControlWithCreateItemOption(att));
		}
		#endregion

		#region ResponsiveLayout Generation
		/// <summary>
		/// Builds the responsive layout as XML text: a main table with an optional first row for
		/// pop-over controls and the modal window, then one row for each child that can produce a
		/// layout, then an optional confirm row. The text is parsed, cleaned and appended to
		/// sbWebForm as XML.
		/// </summary>
		internal void ToAbstractLayout(StringBuilder sbWebForm, ValriRexInstance trnFormInstance)
		{
			// Resets the static index of AttributesInFormSectionElement and starts a new
			// UserRegionControlNames list before any child renders; GetNonDeletableTables later
			// copies this list, so it has to be assigned here first.
			AttributesInFormSectionElement.ResetIndex();
			UserRegionControlNames = new List<string>();

			StringBuilder sbContentAbstractForm = new StringBuilder();

			sbContentAbstractForm.Append(WebLayoutHelper.BeginResponsiveTable(null, "ValriRexMainTable", ""));

			// Supplies one generated cell name for each child row; the pop-over row uses an empty
			// cell name and does not take a name from this helper.
			var cellNames = new ControlNamingHelper("ValriRexMainTableCell");

			// The invisible container row is created once if either pop-overs or the modal window
			// are needed, and each condition is checked again inside to add only its own content.
			if (PopOverHelper.ShouldGeneratePlainPopOversControls(this) || ShouldGenerateModalWindow())
			{
				sbContentAbstractForm.Append(WebLayoutHelper.BeginTableRow());
				sbContentAbstractForm.Append(WebLayoutHelper.BeginTableCell("", ""));

				sbContentAbstractForm.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));

				if (PopOverHelper.ShouldGeneratePlainPopOversControls(this))
				{
					sbContentAbstractForm.Append(PopOverHelper.GetAbstractPopOverControls(this, Instance.Model));
				}

				if (ShouldGenerateModalWindow())
				{
					sbContentAbstractForm.Append(WebLayoutHelper.BeginSectionItem());
					ModalWindowHelper.AppendModalWindowWebForm(sbContentAbstractForm, Instance.Model, "K2BT_ModalWindow", "K2BT_ModalWindowComponent");
					sbContentAbstractForm.Append(WebLayoutHelper.EndSectionItem());
				}



				sbContentAbstractForm.AppendLine(WebLayoutHelper.EndSection());
				sbContentAbstractForm.Append(WebLayoutHelper.EndTableCell());
				sbContentAbstractForm.Append(WebLayoutHelper.EndTableRow());
			}

			// Children that do not produce a layout get no row; each other child gets its own row
			// and a named cell, in Items order.
			foreach (ILayoutGenerator item in this.Items.OfType<ILayoutGenerator>())
			{
				sbContentAbstractForm.Append(WebLayoutHelper.BeginTableRow());
				sbContentAbstractForm.Append(WebLayoutHelper.BeginTableCell(cellNames.GetControlName(), ""));
				sbContentAbstractForm.Append(item.ToAbstractLayout(ItemInForm.GetItemInForm));
				sbContentAbstractForm.Append(WebLayoutHelper.EndTableCell());
				sbContentAbstractForm.Append(WebLayoutHelper.EndTableRow());
			}
			sbContentAbstractForm.Append(WebLayoutHelper.EndTable());

			// The accumulated markup has to be well-formed XML, because LoadXml throws otherwise;
			// parsing it lets the confirm row be inserted as a node and lets the cleanup helpers
			// edit the tree.
			XmlDocument contentDocument = new XmlDocument();
			contentDocument.LoadXml(sbContentAbstractForm.ToString());
			// The confirm row is built as a separate document; its first node, the row, is
			// imported into this document and appended as the last child of the root element,
			// after the child rows.
			if (ShouldGenerateConfirmDialog())
			{
				StringBuilder sbConfirmAbstractForm = new StringBuilder();
				sbConfirmAbstractForm.Append(WebLayoutHelper.BeginTableRow());
				sbConfirmAbstractForm.Append(WebLayoutHelper.BeginTableCell("K2BConfirmCell", ""));
				CommonActions.FormConfirmAbstract(Instance.Model, sbConfirmAbstractForm);
				sbConfirmAbstractForm.Append(WebLayoutHelper.EndTableCell());
				sbConfirmAbstractForm.Append(WebLayoutHelper.EndTableRow());

				XmlDocument confirmDocument = new XmlDocument();
				confirmDocument.LoadXml(sbConfirmAbstractForm.ToString());

				// ImportNode is needed because an XmlDocument cannot adopt a node that belongs to
				// another document; the true argument copies the whole subtree of the row.
				contentDocument.DocumentElement.AppendChild(contentDocument.ImportNode(confirmDocument.ChildNodes[0], true));
			}

			// Cleanup runs on the whole tree, after the confirm row has been added.
			CleanupAbstractForm(contentDocument);

			sbWebForm.Append(contentDocument.OuterXml);
		}

		/// <summary>
		/// Removes empty rows, then empty cells, then redundant tables; the user-region and
		/// line-separator containers named by GetNonDeletableTables are passed to the row and table
		/// steps to keep them.
		/// </summary>
		private void CleanupAbstractForm(XmlDocument doc)
		{
			AbstractLayoutCleanupHelper.CleanupEmptyRows(doc, GetNonDeletableTables());
			AbstractLayoutCleanupHelper.CleanupEmptyCells(doc);
			AbstractLayoutCleanupHelper.CleanupRedundantTables(doc, GetNonDeletableTables());
		}

		/// <summary>
		/// Reset to an empty list at the start of ToAbstractLayout; its public setter means other
		/// code can also fill or replace it.
		/// </summary>
		public List<string> UserRegionControlNames { get; set; }

		/// <summary>
		/// Combines the user-region control names with the content container name of each line
		/// separator, giving the tables the cleanup keeps. UserRegionControlNames must not be null
		/// here, because the List constructor rejects a null source.
		/// </summary>
		private string[] GetNonDeletableTables()
		{
			var nonDeletableTables = new List<string>(UserRegionControlNames);
			nonDeletableTables.AddRange(GetLineSeparators().Select(ls => ls.GetContentContainerControlName()));

			return nonDeletableTables.ToArray();
		}

		/// <summary>
		/// Builds the responsive contextual help control and passes the &amp;ControlsList variable
		/// reference as the ListControls parameter.
		/// </summary>
		internal string GetContextualHelpUserControlAbstractForm()
		{
			Dictionary<string, object> namedParameters = new Dictionary<string, object>();
			namedParameters["ListControls"] = "&ControlsList";

			return WebLayoutHelper.UserControl(Instance.Model, "K2BContextualHelpUserControl", "K2BContextHelpResponsive", namedParameters);
		}

		#endregion

		#region LineSeparator

		/// <summary>
		/// Line separator events exist only in responsive generation, and only when the form has at
		/// least one separator.
		/// </summary>
		public bool HasLineSeparatorEvents(bool isGeneratingResponsive)
		{
			return isGeneratingResponsive && GetLineSeparators().Any();
		}

		/// <summary>
		/// Lets each separator append its Start event code; nothing is written for non-responsive
		/// generation.
		/// </summary>
		public void AppendLineSeparatorInitializationCode(bool isGeneratingResponsive, StringBuilder sb)
		{
			if (isGeneratingResponsive)
			{
				foreach (CommonLineSeparator ls in GetLineSeparators())
				{
					ls.AppendStartEventInitializationCode(sb);
				}
			}
		}

		/// <summary>
		/// Wraps every separator toggle event in a single [web]{ ... } block; the block is left out
		/// entirely when there are no separators, so no empty block is written.
		/// </summary>
		public void AppendLineSeparatorEvents(bool isGeneratingResponsive, StringBuilder sb)
		{
			if (isGeneratingResponsive)
			{
				if (GetLineSeparators().Any())
				{
					sb.AppendLine("[web]{");

					foreach (CommonLineSeparator ls in GetLineSeparators())
					{
						ls.AppendLineSeparatorToggleEvent(sb);
					}
					sb.AppendLine("}");
				}
			}
		}

		#endregion

		#region LanviRa Dynamic Combo
		/// <summary>
		/// True if any attribute or form-section variable uses a dynamic combo, multiline edit or
		/// image editor control; a null control info matches none of these.
		/// </summary>
		internal bool HasExtendedDynamicControls()
		{
			return GetAllAttributes().Any(att =>
				att.GetControlInfo()?.ControlType == ControlType.DynamicCombo
				|| att.GetControlInfo()?.ControlType == ControlType.MultilineEdit
				|| att.GetControlInfo()?.ControlType == ControlType.ImageEditor)
				|| GetAllVariablesInFormSection().Any(v =>
				v.GetControlInfo()?.ControlType == ControlType.DynamicCombo
				|| v.GetControlInfo()?.ControlType == ControlType.MultilineEdit
				|| v.GetControlInfo()?.ControlType == ControlType.ImageEditor);
		}

		/// <summary>
		/// In responsive generation, each attribute and then each form-section variable appends its
		/// control-related methods directly to sb, while its modal confirmed and cancelled branches
		/// go into two separate buffers. The buffers are written only as the Do Case bodies of the
		/// global modal events, and those events are emitted only when the modal window is needed;
		/// otherwise the collected branches are dropped.
		/// </summary>
		public void AppendLanviRaDynamicComboEvents(bool isGeneratingResponsive, StringBuilder sb)
		{
			if (isGeneratingResponsive)
			{
				KBModel model = Instance.Model;

				StringBuilder sbEventModalConfirmed = new StringBuilder();
				StringBuilder sbEventModalCancelled = new StringBuilder();
				foreach (AttributeElement att in GetAllAttributes())
				{
					att.AppendControlInfoRelatedMethods(sb);
					att.AppendModalConfirmedCode(sbEventModalConfirmed);
					att.AppendModalCancelledCode(sbEventModalCancelled);
				}
				foreach (VariableInFormSectionElement var in this.GetAllVariablesInFormSection())
				{
					var.AppendControlInfoRelatedMethods(sb);
					var.AppendModalConfirmedCode(sbEventModalConfirmed);
					var.AppendModalCancelledCode(sbEventModalCancelled);
				}

				if (ShouldGenerateModalWindow())
				{
					// The confirmed event receives the program name and the return values; the
					// cancelled event below receives only the program name.
					sb.AppendLine(string.Format("Event {0}.{1}(&{2}, &{3})", GlobalEventsHelper.GetGlobalEventsQualifiedName(model), "K2BT_ModalConfirmed", "ModalEventProgramName", "ModalEventReturnValues"));
					sb.AppendLine("Do Case");
					sb.Append(sbEventModalConfirmed);
					sb.AppendLine("EndCase");
					sb.AppendLine("EndEvent");

					sb.AppendLine(string.Format("Event {0}.{1}(&{2})", GlobalEventsHelper.GetGlobalEventsQualifiedName(model), "K2BT_ModalCancelled", "ModalEventProgramName"));
					sb.AppendLine("Do Case");
					sb.Append(sbEventModalCancelled);
					sb.AppendLine("EndCase");
					sb.AppendLine("EndEvent");

					// Closing the modal window runs the same close code that the Start event
					// emits.
					sb.AppendLine("Event K2BT_ModalWindow.OnClose");
					ModalWindowHelper.AppendCloseModalCode(sb, "K2BT_ModalWindow", "K2BT_ModalWindowComponent");
					sb.AppendLine("EndEvent");
				}
			}
		}

		#endregion

		#region UserControl
		/// <summary>
		/// When any action needs confirmation, hides the conditional confirm table; the
		/// &amp;ConfirmationSubId variable is also hidden, but only outside responsive generation.
		/// </summary>
		public void GetConfirmUserControlLoadCode(StringBuilder sb)
		{
			if (ShouldGenerateConfirmDialog())
			{
				sb.AppendLine("TableConditionalConfirm.Visible = False");
				if (!Instance.IsGeneratingResponsive)
				{
					sb.AppendLine("&ConfirmationSubId.Visible = False");
				}
			}
		}

		#endregion

		#region GridRowsSettings
		/// <summary>
		/// Collects grid row settings into one string, first from every levelGrid and then from
		/// every levelFreeStyle in the given instance's pattern part, so grids always come before
		/// free styles whatever their document order.
		/// </summary>
		internal string GenrarateGridRowsSettingsContentSlot(PatternInstance patternInstance)
		{
			StringBuilder xml = new StringBuilder();
			foreach (PatternInstanceElement element in patternInstance.PatternPart.SelectElements("//levelGrid"))
			{
				// Maps the raw pattern element to its typed element through the instance.
				LevelGridElement levelGrid = Instance.GetElement<LevelGridElement>(element);
				levelGrid.GenrarateGridRowsSettingsContent(xml);
			}

			foreach (PatternInstanceElement element in patternInstance.PatternPart.SelectElements("//levelFreeStyle"))
			{
				LevelFreeStyleElement levelFreeStyle = Instance.GetElement<LevelFreeStyleElement>(element);
				levelFreeStyle.GenrarateGridRowsSettingsContent(xml);
			}

			return xml.ToString();
		}
		#endregion GridRowsSettings

		#region BaseEntities
		/// <summary>
		/// Method that gets the required controls within the transaction (visible and required)
		/// </summary>
		/// <returns>The list of required and visible controls</returns>
		internal IEnumerable<PatternInstanceElement> GetRequiredControls()
		{
			// Re-reads the parent object's pattern instance instead of using this typed tree.
			// Attributes come first and then only variables of type VariableInFormSection; the
			// type filter applies to the variables alone, and both groups are kept only when their
			// required and visible properties are true.
			PatternInstance patternInstance = PatternInstance.Get(this.Instance.ParentObject, ValriRexPattern.Id);

			return patternInstance.PatternPart.SelectElements("//attribute")
				.Concat(patternInstance.PatternPart.SelectElements("//variable")
				.Where(e => e.Type == "VariableInFormSection"))
				.Where(att => att.Attributes.GetPropertyValue<bool>("required") && att.Attributes.GetPropertyValue<bool>("visible"));
		}

		/// <summary>
		/// Emits Start event code that runs only on GET requests: in Display or Delete mode, each
		/// required control runs its read-only initialization, and in responsive generation an Else
		/// branch runs the editable initialization for the other modes. Nothing is written when no
		/// control is required.
		/// </summary>
		internal void AppendRequiredAttributesStartEventInitializationCode(bool isGeneratingResponsive, StringBuilder sb)
		{
			// This is a lazy query, so Any and each loop below evaluate it again against the
			// pattern part.
			var requiredAttributes = GetRequiredControls();
			if (requiredAttributes.Any())
			{
				sb.AppendLine($"If {StandardVariables.HttpRequest.Name}.Method = HttpMethod.Get");
				sb.AppendLine("If &Mode = K2BTrnMode.Display or &Mode = K2BTrnMode.Delete");

				foreach (PatternInstanceElement element in requiredAttributes)
				{
					// Element types other than these two add nothing.
					switch (element.Type)
					{
						case "Attribute":
							Instance.GetElement<AttributeElement>(element).AppendRequiredUIInitializationForReadonlyModes(isGeneratingResponsive, sb);
							break;
						case "VariableInFormSection":
							Instance.GetElement<VariableInFormSectionElement>(element).AppendRequiredUIInitializationForReadonlyModes(isGeneratingResponsive, sb);
							break;
					}
				}

				if (isGeneratingResponsive)
				{
					sb.AppendLine("Else");
					foreach (PatternInstanceElement element in requiredAttributes)
					{
						switch (element.Type)
						{
							case "Attribute":
								Instance.GetElement<AttributeElement>(element).AppendRequiredUIInitializationForEditableModes(sb);
								break;
							case "VariableInFormSection":
								Instance.GetElement<VariableInFormSectionElement>(element).AppendRequiredUIInitializationForEditableModes(sb);
								break;
						}
					}
				}

				// The first EndIf closes the mode test and the second closes the HTTP method test.
				sb.AppendLine("EndIf");
				sb.AppendLine("EndIf");
			}
		}

		/// <summary>
		/// Appends the required rules of each visible required attribute and then of each visible
		/// required form-section variable, letting the typed elements decide through IsRequired and
		/// Required; the result is empty text when nothing qualifies.
		/// </summary>
		internal string GenerateRulesForRequiredAttributes(bool isGeneratingResponsive)
		{
			PatternInstance patternInstance = PatternInstance.Get(this.Instance.ParentObject, ValriRexPattern.Id);
			StringBuilder rules = new StringBuilder();
			foreach (PatternInstanceElement element in patternInstance.PatternPart.SelectElements("//attribute"))
			{
				AttributeElement att = Instance.GetElement<AttributeElement>(element);

				if (att.IsRequired() && att.Visible)
				{
					att.AppendRequiredRules(rules);
				}
			}

			foreach (PatternInstanceElement element in patternInstance.PatternPart.SelectElements("//variable"))
			{
				if (element.Type == "VariableInFormSection")
				{
					VariableInFormSectionElement var = Instance.GetElement<VariableInFormSectionElement>(element);
					if (var.Required && var.Visible)
						var.AppendRequiredRules(rules);
				}
			}

			return rules.ToString();
		}

		/// <summary>
		/// With the template's GenerateAcceptRules setting on, returns a [web]{ } block holding an
		/// accept rule for each visible, editable form-section variable and then each plain
		/// variable. With the setting off, it writes a warning naming each such variable to the
		/// output and returns null. Null is also returned when no variable qualifies.
		/// </summary>
		internal string GenerateAcceptRules()
		{
			PatternInstance patternInstance = PatternInstance.Get(this.Instance.ParentObject, ValriRexPattern.Id);

			ValriRexSettings presentationPatternSettings = ValriRexSettings.Get(Instance.Model);
			// Both queries are lazy, so the mapping and filtering run again each time they are
			// enumerated.
			IEnumerable<VariableInFormSectionElement> variablesInFormSection = patternInstance.PatternPart.SelectElements("//variable")
				.Where(element => element.Type == "VariableInFormSection")
				.Select(element => Instance.GetElement<VariableInFormSectionElement>(element))
				.Where(var => var.Visible && !var.ReadOnly);
			IEnumerable<VariableElement> variables = patternInstance.PatternPart.SelectElements("//variable")
				.Where(element => element.Type == "Variable")
				.Select(element => Instance.GetElement<VariableElement>(element))
				.Where(var => var.Visible && !var.ReadOnly);

			if (presentationPatternSettings.Template.GenerateAcceptRules)
			{
				if (!variablesInFormSection.IsEmpty() || !variables.IsEmpty())
				{
					StringBuilder rules = new StringBuilder();
					rules.AppendLine("[web]");
					rules.AppendLine("{");
					foreach (VariableInFormSectionElement var in variablesInFormSection)
					{
						var.AppendAcceptRule(rules);
					}

					foreach (VariableElement var in variables)
					{
						var.AppendAcceptRule(rules);
					}

					rules.AppendLine("}");

					return rules.ToString();
				}
			}
			else
			{
				if (!variablesInFormSection.IsEmpty() || !variables.IsEmpty())
				{
					// Convert turns the form-section variables into the shared base type so they
					// can be united with the plain variables; Union also drops any repeated
					// element.
					foreach (BaseVariableElement var in variablesInFormSection.Convert<VariableInFormSectionElement, BaseVariableElement>().Union(variables))
					{
						CommonServices.Output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.VariableReadonlyAddAcceptRule, var.VariableName), MessageLevel.Warning));
					}
				}
			}

			return null;
		}
		#endregion

		#region StartEvent
		/// <summary>
		/// Builds the Start event body in a fixed order: the pill-loading flag, attribute section
		/// start code, line separators, confirm control hiding, responsive contextual help and
		/// modal close, required control setup, and finally plain pop-overs.
		/// </summary>
		internal string EventStartCode(bool isGeneratingResponsive)
		{
			StringBuilder code = new StringBuilder();

			// Set K2BT_LoadPills variable
			if (GetDataItemsWithPills().Any(i => DataItemWithPillsHelper.HasPills(i)))
			{
				// &K2BT_LoadPills becomes True only in Display or Delete mode; the block is
				// written only when some item outside the grids has pills.
				code.AppendLine("If &Mode = K2BTrnMode.Display or &Mode = K2BTrnMode.Delete");
				code.AppendLine("&K2BT_LoadPills = True");
				code.AppendLine("Else");
				code.AppendLine("&K2BT_LoadPills = False");
				code.AppendLine("EndIf");
			}

			//Attributes in FormSection Start Event Code
			foreach (AttributesInFormSectionElement attSec in Attributes)
				attSec.ItemsStartCode(code);

			// Line separator start event code
			this.AppendLineSeparatorInitializationCode(isGeneratingResponsive, code);

			//UserControl
			this.GetConfirmUserControlLoadCode(code);

			// Contextual help images are initialized only in responsive generation, for
			// attributes, form-section variables and grid variables, in that order.
			if (isGeneratingResponsive)
			{
				foreach (AttributeElement att in GetAllAttributes())
				{
					att.AppendInitializeContextualHelpImageEventCode(code);
				}

				foreach (VariableInFormSectionElement var in GetAllVariablesInFormSection())
				{
					var.AppendInitializeContextualHelpImageEventCode(code);
				}

				foreach (VariableElement var in GetAllGridVariables())
				{
					var.AppendInitializeContextualHelpImageEventCode(code);
				}

				if (ShouldGenerateModalWindow())
				{
					// Close modal window component on load
					ModalWindowHelper.AppendCloseModalCode(code, "K2BT_ModalWindow", "K2BT_ModalWindowComponent");
				}
			}

			// Runs after the responsive block, so required-control setup follows contextual help
			// and modal close in the generated code.
			AppendRequiredAttributesStartEventInitializationCode(isGeneratingResponsive, code);

			// The pop-over component is hidden on every load, while the plain pop-over code runs
			// only in Display mode.
			if (PopOverHelper.ShouldGeneratePlainPopOversControls(this))
			{
				PopOverHelper.AppendHidePopOverComponent(code, this);

				code.AppendLine("If &Mode = K2BTrnMode.Display");
				PopOverHelper.AppendPopOverTransactionPlainCode(code, this);
				code.AppendLine("EndIf");
			}

			return code.ToString();
		}

		/// <summary>
		/// Attributes and form-section variables that are not inside any grid, implement
		/// IDataItemWithPills and have pills; Union drops repeats.
		/// </summary>
		public IEnumerable<IDataItemWithPills> GetDataItemsWithPills()
		{
			return this.GetAllAttributes().Where(att => !att.IsInAnyGrid()).OfType<IDataItemWithPills>()
				.Union(this.GetAllVariablesInFormSection().Where(v => !v.IsInAnyGrid()).OfType<IDataItemWithPills>())
				.Where(i => DataItemWithPillsHelper.HasPills(i));
		}
		#endregion

		#region Attributes
		/// <summary>
		/// This method return all the variables within the LevelGrid
		/// </summary>
		/// <returns>List of VariableElements</returns>
		public IEnumerable<VariableElement> GetAllGridVariables()
		{
			// Every variable under any levelGrid, at any depth in the instance.
			return this.Instance.SelectElements<VariableElement>("//levelGrid//variable");
		}

		/// <summary>
		/// Variables outside every levelGrid, requested as VariableInFormSectionElement.
		/// </summary>
		public IEnumerable<VariableInFormSectionElement> GetAllVariablesInFormSection()
		{
			return this.Instance.SelectElements<VariableInFormSectionElement>("//variable[not(ancestor::levelGrid)]");
		}

		public IEnumerable<AttributesInFormSectionElement> GetAllAttributesInFormSectionInsideAFreeStyle()
		{
			// Attribute sections that are direct children of a levelFreeStyle.
			return this.Instance.SelectElements<AttributesInFormSectionElement>("//levelFreeStyle/attributes");
		}

		/// <summary>
		/// Every attribute in the instance, grid attributes included; callers that need only form
		/// attributes filter them with IsInAnyGrid.
		/// </summary>
		private IEnumerable<AttributeElement> GetAllAttributes()
		{
			return this.Instance.SelectElements<AttributeElement>("//attribute");
		}
		#endregion

		#region UserRegion
		/// <summary>
		/// Finds the highest number among user regions named UserRegion followed by a number, and
		/// returns the next name; regions with empty names are skipped. For example, UserRegion2
		/// and UserRegion7 give UserRegion8, and no numbered regions give UserRegion1. A non-empty
		/// name that does not parse as a number once "UserRegion" is removed throws
		/// PatternApplicationException.
		/// </summary>
		internal string GetNextUserRegionName()
		{
			PatternInstance patternInstance = PatternInstance.Get(this.Instance.ParentObject, ValriRexPattern.Id);
			int greatestUserRegionNumber = 0;
			foreach (PatternInstanceElement element in patternInstance.PatternPart.SelectElements("//userRegion"))
			{
				var userRegion = Instance.GetElement<UserRegionElement>(element);
				if (userRegion.Name != string.Empty)
				{
					int userRegionNumber;
					if (int.TryParse(userRegion.Name.Replace("UserRegion", "").Trim(), out userRegionNumber))
					{
						if (userRegionNumber > greatestUserRegionNumber)
							greatestUserRegionNumber = userRegionNumber;
					}
					else
						throw new PatternApplicationException(string.Format(LanviRa.Resources.Messages.CouldNotParseUserRegionValue, userRegion.Name));
				}
			}
			return $"UserRegion{(greatestUserRegionNumber + 1)}";
		}
		#endregion

		#region ContextualHelp
		/// <summary>
		/// Only non-responsive generation uses this control: the result is true when an attribute,
		/// a form-section variable or a grid variable has contextual help text, checked in that
		/// order and stopping at the first match; responsive generation always gets false.
		/// </summary>
		public bool ShouldGenerateContextualHelpUserControl(bool isGeneratingResponsive)
		{
			if (!isGeneratingResponsive)
			{
				bool existAttributeWithContextualHelp = GetAllAttributes().Any(att => !string.IsNullOrEmpty(att.ContextualHelpValue));
				if (existAttributeWithContextualHelp)
					return existAttributeWithContextualHelp;

				bool existVariableInFormSectionWithContextualHelp = GetAllVariablesInFormSection().Any(var => !string.IsNullOrEmpty(var.ContextualHelpValue));
				if (existVariableInFormSectionWithContextualHelp)
					return existVariableInFormSectionWithContextualHelp;

				return GetAllGridVariables().Any(var => !string.IsNullOrEmpty(var.ContextualHelpValue));
			}
			return false;
		}

		#endregion

		#region TrnFormConfirm
		/// <summary>
		/// True when any action in the instance asks for confirmation; this drives the confirm
		/// markup, the confirm layout row and the Start event hiding code.
		/// </summary>
		public bool ShouldGenerateConfirmDialog()
		{
			return GetAllActions().Any(action => action.Confirm);
		}
		#endregion

		#region TrnFormAction
		/// <summary>
		/// True when the instance has at least one action element.
		/// </summary>
		public bool HasActions()
		{
			return this.GetAllActions().Count() > 0;
		}
		public IEnumerable<TrnFormActionElement> GetAllActions()
		{
			// The //action path selects actions anywhere in the instance, not only the direct
			// children of this form.
			return this.Instance.SelectElements<TrnFormActionElement>("//action");
		}
		#endregion

		/// <summary>
		/// Gathers the separators of each attribute section and then of each free-style level among
		/// this form's direct children, building a new list on every call.
		/// </summary>
		private List<GarmeLin.SELDAZO.Common.CommonElements.CommonLineSeparator> GetLineSeparators()
		{
			List<CommonLineSeparator> ls = new List<CommonLineSeparator>();
			this.Attributes.ForEach(att => ls.AddRange(att.GetLineSeparators()));
			this.LevelFreeStyles.ForEach(fs => ls.AddRange(fs.GetLineSeparators()));
			return ls;
		}

		/// <summary>
		/// Returns null rather than an empty sequence, so a caller has to check for null before
		/// enumerating.
		/// </summary>
		public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
		{
			return null;
		}

		/// <summary>
		/// Lazily yields the pop-over of each attribute and then of each form-section variable that
		/// has one and is not inside a grid; attributes come from Instance.AllAttributes, not
		/// GetAllAttributes.
		/// </summary>
		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			//Attributes
			foreach (AttributeElement att in this.Instance.AllAttributes())
			{
				if (att.PopOver != null && !att.IsInAnyGrid())
					yield return att.PopOver;
			}

			//FormSection Variables
			foreach (VariableInFormSectionElement var in this.GetAllVariablesInFormSection())
			{
				if (var.PopOver != null && !var.IsInAnyGrid())
					yield return var.PopOver;
			}
		}

		#region PopOver_IPopOverGenerator

		/// <summary>
		/// Fixed control and type names used when this form generates its pop-over controls.
		/// </summary>
		public string PopOverUCName
		{
			get { return "PopOver_UC"; }
		}

		public string PopOverWebComponentName
		{
			get { return "PopOver_WC"; }
		}
		public string PopOverSectionName
		{
			get { return "PopOver_Section"; }
		}
		public string PopOverControlsSDT
		{
			get { return "PopOverControls"; }
		}
		public string PopOverControlsSDTITem
		{
			get { return "PopOverControlsItem"; }
		}
		public string PopOverSelectedUrl
		{
			get { return "PopOverSelectedURL"; }
		}
		#endregion

		#region IValriRexInstanceElement Members

		/// <summary>
		/// Always false, even though Parent holds the owning instance.
		/// </summary>
		public bool HasParent
		{
			get { return false; }
		}

		/// <summary>
		/// Runs Initialize so that Items exists and assigns parents before anything is added.
		/// </summary>
		public TrnFormElement()
		{
			Initialize();
		}

		/// <summary>
		/// Replaces the child store with a new empty collection and hooks Items_ItemAdded; any
		/// earlier children are dropped, and LoadFrom relies on this to start from an empty list.
		/// </summary>
		public void Initialize()
		{
			m_ElementName = "<Unknown>";
			m_Items = new BaseCollection<IValriRexInstanceElement>();

			m_Items.ItemAdded += Items_ItemAdded;
		}

		/// <summary>
		/// Dereferences Parent directly, so it throws when Parent is unset; the explicit
		/// IK2BInstanceElement version below returns null in that case instead.
		/// </summary>
		public ValriRexInstance Instance
		{
			get
			{
				return ((IValriRexInstanceElement)this.Parent).Instance;
			}
		}

		IK2BInstance IK2BInstanceElement.Instance
		{
			get
			{
				return ((IK2BInstanceElement)this.Parent)?.Instance;
			}
		}

		/// <summary>
		/// Casts the owning instance through object to TData; a TData the instance is not throws
		/// InvalidCastException.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)this.Instance;
		}

		/// <summary>
		/// Only code in the same assembly can set the owner.
		/// </summary>
		public ValriRexInstance Parent
		{
			get { return m_Parent; }
			internal set { m_Parent = value; }
		}

		IValriRexInstanceElement IValriRexInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		IK2BInstanceElement IK2BInstanceElement.Parent
		{
			get { return this.Parent; }
		}

		/// <summary>
		/// Returns the typed result of the public Clone.
		/// </summary>
		IK2BInstanceElement IK2BInstanceElement.Clone()
		{
			return this.Clone();
		}

		internal string ElementName
		{
			get { return m_ElementName; }
		}

		/// <summary>
		/// Each read builds a new read-only collection from the attribute sections in m_Items,
		/// keeping their relative order; repeated reads, as in GetElement, rebuild it every time.
		/// </summary>
		public IBaseCollection<AttributesInFormSectionElement> Attributes
		{
			get
			{
				IBaseCollection<AttributesInFormSectionElement> items = new BaseCollection<AttributesInFormSectionElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is AttributesInFormSectionElement)
					{
						items.Add((AttributesInFormSectionElement)item);
					}
				}
				return items.AsReadOnly();
			}
		}
		/// <summary>
		/// Filters m_Items on each read the same way, keeping only grid levels.
		/// </summary>
		public IBaseCollection<LevelGridElement> LevelGrids
		{
			get
			{
				IBaseCollection<LevelGridElement> items = new BaseCollection<LevelGridElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is LevelGridElement)
					{
						items.Add((LevelGridElement)item);
					}
				}
				return items.AsReadOnly();
			}
		}
		/// <summary>
		/// Filters m_Items on each read, keeping only free-style levels.
		/// </summary>
		public IBaseCollection<LevelFreeStyleElement> LevelFreeStyles
		{
			get
			{
				IBaseCollection<LevelFreeStyleElement> items = new BaseCollection<LevelFreeStyleElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is LevelFreeStyleElement)
					{
						items.Add((LevelFreeStyleElement)item);
					}
				}
				return items.AsReadOnly();
			}
		}
		/// <summary>
		/// Filters m_Items on each read, keeping only web components.
		/// </summary>
		public IBaseCollection<TrnWebComponentElement> WebComponents
		{
			get
			{
				IBaseCollection<TrnWebComponentElement> items = new BaseCollection<TrnWebComponentElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TrnWebComponentElement)
					{
						items.Add((TrnWebComponentElement)item);
					}
				}
				return items.AsReadOnly();
			}
		}
		/// <summary>
		/// Filters m_Items on each read, keeping only the actions that are direct children.
		/// </summary>
		public IBaseCollection<TrnFormActionElement> Actions
		{
			get
			{
				IBaseCollection<TrnFormActionElement> items = new BaseCollection<TrnFormActionElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TrnFormActionElement)
					{
						items.Add((TrnFormActionElement)item);
					}
				}
				return items.AsReadOnly();
			}
		}
		/// <summary>
		/// Filters m_Items on each read, keeping only textblocks.
		/// </summary>
		public IBaseCollection<TextblockElement> Textblocks
		{
			get
			{
				IBaseCollection<TextblockElement> items = new BaseCollection<TextblockElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is TextblockElement)
					{
						items.Add((TextblockElement)item);
					}
				}
				return items.AsReadOnly();
			}
		}

		/// <summary>
		/// Filters m_Items on each read, keeping only user regions.
		/// </summary>
		public IBaseCollection<UserRegionElement> UserRegions
		{
			get
			{
				IBaseCollection<UserRegionElement> items = new BaseCollection<UserRegionElement>();
				foreach (IValriRexInstanceElement item in m_Items)
				{
					if (item is UserRegionElement)
					{
						items.Add((UserRegionElement)item);
					}
				}
				return items.AsReadOnly();
			}
		}

		/// <summary>
		/// Returns the live store, not a copy; adding through it also raises Items_ItemAdded.
		/// </summary>
		public IBaseCollection<IValriRexInstanceElement> Items
		{
			get { return m_Items; }
		}

		/// <summary>
		/// Enumerates m_Items directly; both enumerators share it.
		/// </summary>
		public System.Collections.Generic.IEnumerator<IValriRexInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		/// <summary>
		/// Adds an element to collection Items.
		/// </summary>
		/// <param name="item">IValriRexInstanceElement to add</param>
		public void Add(IValriRexInstanceElement item)
		{
			// Adding raises ItemAdded, which sets the child's Parent or throws for a type the form
			// does not support.
			m_Items.Add(item);
		}
		/// <summary>
		/// Creates a new AttributesInFormSectionElement, and adds it to the collection Items
		/// </summary>
		public AttributesInFormSectionElement AddAttributesInFormSection()
		{
			AttributesInFormSectionElement item = new AttributesInFormSectionElement();
			// Parent is assigned by the ItemAdded handler, not here; the other Add methods below
			// work the same way.
			m_Items.Add(item);
			return item;
		}

		private void Attributes_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<AttributesInFormSectionElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// Creates a new LevelGridElement, and adds it to the collection Items
		/// </summary>
		public LevelGridElement AddLevelGrid()
		{
			LevelGridElement item = new LevelGridElement();
			m_Items.Add(item);
			return item;
		}

		private void LevelGrids_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<LevelGridElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// Creates a new LevelFreeStyleElement, and adds it to the collection Items
		/// </summary>
		public LevelFreeStyleElement AddLevelFreeStyle()
		{
			LevelFreeStyleElement item = new LevelFreeStyleElement();
			m_Items.Add(item);
			return item;
		}

		private void LevelFreeStyles_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<LevelFreeStyleElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// Creates a new TrnWebComponentElement, and adds it to the collection Items
		/// </summary>
		public TrnWebComponentElement AddTrnWebComponent()
		{
			TrnWebComponentElement item = new TrnWebComponentElement();
			m_Items.Add(item);
			return item;
		}

		private void WebComponents_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<TrnWebComponentElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// Creates a new TrnFormActionElement, and adds it to the collection Items
		/// </summary>
		public TrnFormActionElement AddTrnFormAction()
		{
			TrnFormActionElement item = new TrnFormActionElement();
			m_Items.Add(item);
			return item;
		}

		/// <summary>
		/// Creates a new TrnFormActionElement, and adds it to the collection Items
		/// </summary>
		public TrnFormActionElement AddTrnFormAction(string name)
		{
			TrnFormActionElement item = new TrnFormActionElement(name);
			m_Items.Add(item);
			return item;
		}

		/// <summary>
		/// Finds an element with specified name within the collection. Returns null if none is found.
		/// </summary>
		public TrnFormActionElement FindTrnFormAction(string name)
		{
			// Compares names with ==, which is ordinal and case-sensitive, over a freshly filtered
			// Actions collection.
			return this.Actions.Find(delegate(TrnFormActionElement trnFormActionElement) { return (trnFormActionElement.Name == name); });
		}

		private void Actions_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<TrnFormActionElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// Creates a new TextblockElement, and adds it to the collection Items
		/// </summary>
		public TextblockElement AddTextblock()
		{
			TextblockElement item = new TextblockElement();
			m_Items.Add(item);
			return item;
		}

		/// <summary>
		/// Creates a new TextblockElement, and adds it to the collection Items
		/// </summary>
		public TextblockElement AddTextblock(string name)
		{
			TextblockElement item = new TextblockElement(name);
			m_Items.Add(item);
			return item;
		}

		/// <summary>
		/// Finds an element with specified name within the collection. Returns null if none is found.
		/// </summary>
		public TextblockElement FindTextblock(string name)
		{
			// Same ordinal, case-sensitive name match, over a freshly filtered Textblocks
			// collection.
			return this.Textblocks.Find(delegate(TextblockElement textblockElement) { return (textblockElement.Name == name); });
		}

		private void Textblocks_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<TextblockElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// Creates a new UserRegionElement, and adds it to the collection Items
		/// </summary>
		public UserRegionElement AddUserRegion()
		{
			UserRegionElement item = new UserRegionElement();
			m_Items.Add(item);
			return item;
		}

		private void UserRegions_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<UserRegionElement> e)
		{
			e.Data.Parent = this;
		}
		/// <summary>
		/// The path by which every child gets its parent: each supported kind is given this form as
		/// Parent, and any other type throws PatternInstanceException, so only these seven kinds
		/// can be children.
		/// </summary>
		private void Items_ItemAdded(object sender, Artech.Common.Collections.CollectionItemEventArgs<IValriRexInstanceElement> e)
		{
			if (e.Data is AttributesInFormSectionElement)
			{
				((AttributesInFormSectionElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is LevelGridElement)
			{
				((LevelGridElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is LevelFreeStyleElement)
			{
				((LevelFreeStyleElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is TrnWebComponentElement)
			{
				((TrnWebComponentElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is TrnFormActionElement)
			{
				((TrnFormActionElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is TextblockElement)
			{
				((TextblockElement)e.Data).Parent = this;
				return;
			}
			if (e.Data is UserRegionElement)
			{
				((UserRegionElement)e.Data).Parent = this;
				return;
			}
			throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
		}

		public string InternalPath
		{
			get { return m_InternalPath; }
			internal set { m_InternalPath = value; }
		}
		/// <summary>
		/// Rebuilds the children from a TrnForm element: after the checks, Initialize clears any
		/// earlier children, and each child is created, loaded and then added in source order
		/// according to its element name. Children with other names are ignored.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			// Copied before the type check, so an element of the wrong type still updates this
			// path before the exception.
			this.InternalPath = element.InternalPath;
			if (element.Type != "TrnForm")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "TrnForm"));
			}

			Initialize();
			m_ElementName = element.Name;

			foreach (PatternInstanceElement child in element.Children)
			{
				switch (child.Name)
				{
					case "attributes":
						AttributesInFormSectionElement childAttributesInFormSectionElement = new AttributesInFormSectionElement();
						childAttributesInFormSectionElement.LoadFrom(child);
						this.Add(childAttributesInFormSectionElement);
						break;
					case "levelGrid":
						LevelGridElement childLevelGridElement = new LevelGridElement();
						childLevelGridElement.LoadFrom(child);
						this.Add(childLevelGridElement);
						break;
					case "levelFreeStyle":
						LevelFreeStyleElement childLevelFreeStyleElement = new LevelFreeStyleElement();
						childLevelFreeStyleElement.LoadFrom(child);
						this.Add(childLevelFreeStyleElement);
						break;
					case "webComponent":
						TrnWebComponentElement childTrnWebComponentElement = new TrnWebComponentElement();
						childTrnWebComponentElement.LoadFrom(child);
						this.Add(childTrnWebComponentElement);
						break;
					case "action":
						TrnFormActionElement childTrnFormActionElement = new TrnFormActionElement();
						childTrnFormActionElement.LoadFrom(child);
						this.Add(childTrnFormActionElement);
						break;
					case "textblock":
						TextblockElement childTextblockElement = new TextblockElement();
						childTextblockElement.LoadFrom(child);
						this.Add(childTextblockElement);
						break;
					case "userRegion":
						UserRegionElement childUserRegionElement = new UserRegionElement();
						childUserRegionElement.LoadFrom(child);
						this.Add(childUserRegionElement);
						break;
				}
			}
		}

		/// <summary>
		/// Writes one child element for each item, in Items order, choosing the element name from
		/// the item's type, after calling Initialize on the target; afterwards InternalPath is read
		/// back from the element and its serializing property is reset.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "TrnForm")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "TrnForm"));
			}

			element.Initialize();
			foreach (IValriRexInstanceElement child in m_Items)
			{
				if (child is AttributesInFormSectionElement)
				{
					PatternInstanceElement childAttributesInFormSectionElement = element.Children.AddNewElement("attributes");
					((AttributesInFormSectionElement)child).SaveTo(childAttributesInFormSectionElement);
				}
				else if (child is LevelGridElement)
				{
					PatternInstanceElement childLevelGridElement = element.Children.AddNewElement("levelGrid");
					((LevelGridElement)child).SaveTo(childLevelGridElement);
				}
				else if (child is LevelFreeStyleElement)
				{
					PatternInstanceElement childLevelFreeStyleElement = element.Children.AddNewElement("levelFreeStyle");
					((LevelFreeStyleElement)child).SaveTo(childLevelFreeStyleElement);
				}
				else if (child is TrnWebComponentElement)
				{
					PatternInstanceElement childTrnWebComponentElement = element.Children.AddNewElement("webComponent");
					((TrnWebComponentElement)child).SaveTo(childTrnWebComponentElement);
				}
				else if (child is TrnFormActionElement)
				{
					PatternInstanceElement childTrnFormActionsElement = element.Children.AddNewElement("action");
					((TrnFormActionElement)child).SaveTo(childTrnFormActionsElement);
				}
				else if (child is TextblockElement)
				{
					PatternInstanceElement childTextblockElement = element.Children.AddNewElement("textblock");
					((TextblockElement)child).SaveTo(childTextblockElement);
				}
				else if (child is UserRegionElement)
				{
					PatternInstanceElement childUserRegionElement = element.Children.AddNewElement("userRegion");
					((UserRegionElement)child).SaveTo(childUserRegionElement);
				}
			}
			this.InternalPath = element.InternalPath;
			// Resets the PatternInstanceElementIsSerializing property on the target once every
			// child has been written.
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes a property only when it is not marked as default and its value is not null.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Builds a new form and adds a clone of each child, which gives each clone the new form as
		/// Parent; the element name, InternalPath, Parent and DataArea are not copied, so the
		/// result has no owner.
		/// </summary>
		public TrnFormElement Clone()
		{
			TrnFormElement clone = new TrnFormElement();
			foreach (IValriRexInstanceElement item in this)
			{
				clone.Add(item.Clone());
			}
			return clone;
		}

		IValriRexInstanceElement IValriRexInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Resolves a path of child steps: an empty path returns this form; otherwise the first
		/// step is parsed into a child kind and an index, removed, and the rest of the path is
		/// passed to that child. The index counts only children of that kind, so with Items holding
		/// attributes, levelGrid, attributes, index 1 of attributes selects the third item. An
		/// index out of range gives null, and an unknown kind throws.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}

			// Remove first element from path and retrieve its child index.
			string childName;
			int childIndex;
			ValriRexInstance.ParseChildPath(path[0], out childName, out childIndex);
			// The caller's list is shortened in place, and the child receives the same list
			// object.
			path.RemoveAt(0);

			switch (childName)
			{
				case "attributes":
					// Relay to child element.
					return (Attributes != null && childIndex >= 0 && childIndex < Attributes.Count) ? Attributes[childIndex].GetElement(path) : null;
				case "levelGrid":
					// Relay to child element.
					return (LevelGrids != null && childIndex >= 0 && childIndex < LevelGrids.Count) ? LevelGrids[childIndex].GetElement(path) : null;
				case "levelFreeStyle":
					// Relay to child element.
					return (LevelFreeStyles != null && childIndex >= 0 && childIndex < LevelFreeStyles.Count) ? LevelFreeStyles[childIndex].GetElement(path) : null;
				case "webComponent":
					// Relay to child element.
					return (WebComponents != null && childIndex >= 0 && childIndex < WebComponents.Count) ? WebComponents[childIndex].GetElement(path) : null;
				case "action":
					// Relay to child element.
					return (Actions != null && childIndex >= 0 && childIndex < Actions.Count) ? Actions[childIndex].GetElement(path) : null;
				case "textblock":
					// Relay to child element.
					return (Textblocks != null && childIndex >= 0 && childIndex < Textblocks.Count) ? Textblocks[childIndex].GetElement(path) : null;
				case "userRegion":
					// Relay to child element.
					return (UserRegions != null && childIndex >= 0 && childIndex < UserRegions.Count) ? UserRegions[childIndex].GetElement(path) : null;
				default:
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", childName, this.GetType()));
			}
		}

		#endregion

		/// <summary>
		/// Returns the element type name that LoadFrom and SaveTo require.
		/// </summary>
		public override string ToString()
		{
			return "TrnForm";
		}
	}
}
