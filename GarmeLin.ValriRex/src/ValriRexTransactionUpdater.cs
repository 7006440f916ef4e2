/*
 * Regenerates a transaction's web form, rules, events and variables, and its theme property, from
 * a loaded pattern instance. ApplyAfterStructureChange validates the instance first, and Apply
 * then runs the updaters in a fixed order inside one scoped object cache: properties, variables,
 * web form, rules, events. Rules and events are edited through a BasicParser using marked slots
 * that open with "//+ name" and close with "//-", so each run replaces its own earlier block while
 * text outside the slots stays in place. The web form path depends on IsGeneratingResponsive:
 * either an abstract layout table, or an HTML table whose data area lies between the
 * K2BDataAreaBegin and K2BDataAreaEnd rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Cache;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Strings;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using ControlType = Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ControlInfoHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Actions;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.Slots;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.GarroTix;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using WebForm = Artech.Genexus.Common.Helpers.WebForm;
using OutputError = Artech.Common.Diagnostics.OutputError;
using Messages = LanviRa.Resources.Messages;
using PerformanceHelper = LanviRa.Utils.Helpers.PerformanceHelper;

namespace GarmeLin.ValriRex
{
    /// <summary>
    /// Stateless helper; the only shared state it touches is the static index counters reset at the
    /// start of UpdateWebForm.
    /// </summary>
    internal static class ValriRexTransactionUpdater
    {
		/// <summary>
		/// Entry point after the transaction structure changes: loads the general settings and the
		/// instance, validates, and applies only if validation succeeds.
		/// </summary>
		public static void ApplyAfterStructureChange(PatternInstance instance, KBObject parent)
		{
			Transaction trn = parent as Transaction;
			if (trn != null)
			{

				SELDAZOGeneralSettings generalSettings = SELDAZOGeneralSettings.Get(instance.Model);
				ValriRexInstance trnFormInstance = ValriRexInstance.Load(instance);

				ValriRexInstanceValidator trnFormInstanceValidator = new ValriRexInstanceValidator();
				OutputMessages validationOutput = new OutputMessages();

				// On failed validation the collected messages go to the common output without
				// being applied, and the transaction content is not regenerated.
				if (!trnFormInstanceValidator.Validate(instance, validationOutput))
				{
					CommonServices.Output.AddAll(validationOutput, false);
				}
				else
				{
					Apply(trnFormInstance, trn, generalSettings);
				}
			}
			// The web form, rules, events and variables parts get OnInvalidate whether or not
			// Apply ran.
			trn.Parts.Get<WebFormPart>().OnInvalidate();
			trn.Parts.Get<RulesPart>().OnInvalidate();
			trn.Parts.Get<EventsPart>().OnInvalidate();
			trn.Parts.Get<VariablesPart>().OnInvalidate();
		}

		/// <summary>
		/// Variables are updated before the web form, rules and events, so variables the generated
		/// code refers to, such as &amp;ConfirmMessage and &amp;ConfirmationSubId in the action
		/// events, already exist when that code is written.
		/// </summary>
		public static void Apply(ValriRexInstance trnFormInstance, Transaction trn, SELDAZOGeneralSettings generalSettings)
		{
			// The scoped cache stays alive only for the five updaters below, with its size capped
			// through CacheOptions.LimitSize(1009).
			using (new ScopedModelObjectCache(CacheOptions.LimitSize(1009)))
			{
				bool isGeneratingResponsive = trnFormInstance.IsGeneratingResponsive;
				ValriRexSettings settings = trnFormInstance.Settings;

				UpdateProperties(trnFormInstance, settings, trn, generalSettings);
				UpdateVariables(trnFormInstance, trn, isGeneratingResponsive);
				UpdateWebForm(trnFormInstance, settings, trn, isGeneratingResponsive);
				UpdateRules(trnFormInstance, trn, isGeneratingResponsive);
				UpdateEvents(trnFormInstance, trn, isGeneratingResponsive);
			}
		}

		/// <summary>
		/// Returns the concatenated OuterXml of the sibling nodes lying strictly between the row
		/// with id K2BDataAreaBegin and the row with id K2BDataAreaEnd. Example: siblings Begin, A,
		/// B, End give A.OuterXml + B.OuterXml. The result is empty when either marker is missing,
		/// when nothing lies between them, or when no later sibling of Begin carries the end id;
		/// callers treat empty as "no existing data area".
		/// </summary>
		private static string getDataAreaContent(XmlDocument Xhtml)
		{
			XmlNode BeginSection = Xhtml.SelectSingleNode(@"//TR[@id=""K2BDataAreaBegin""]");
			XmlNode EndSection = Xhtml.SelectSingleNode(@"//TR[@id=""K2BDataAreaEnd""]");

			if (BeginSection == null || EndSection == null)
			{
				return string.Empty;
			}
			else
			{
				StringBuilder builder = new StringBuilder();
				// Walks forward from the node after Begin; reaching the end of the sibling list
				// without meeting the end id yields an empty string.
				for (XmlNode node = BeginSection.NextSibling; node != null; node = node.NextSibling)
				{
					if (node.Attributes[@"id"] != null && node.Attributes[@"id"].Value == "K2BDataAreaEnd")
						return builder.ToString();
					builder.Append(node.OuterXml);
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// The static index counters are reset first, so indices handed out while generating start
		/// again from their initial values on every run instead of continuing from the previous
		/// one.
		/// </summary>
		internal static void UpdateWebForm(ValriRexInstance trnFormInstance, ValriRexSettings trnFormsettings, Transaction trn, bool isGeneratingResponsive)
		{
			TabularAttributesSectionComponent.ResetTableContainerIndex();
			HtmlElementIndex.GetInstance().ResetIndex();
			CommonGroup.ResetIndex();
			CommonColumns.ResetTableIndex();
			SettingsTransactionThemeElement settingsTheme = trnFormsettings.Theme.Transaction;

			if (isGeneratingResponsive)
			{
				UpdateAbstractWebForm(trnFormInstance, trn, settingsTheme);
			}
			else
			{
				UpdateStandardWebForm(trnFormInstance, trn, settingsTheme);
			}
		}

		/// <summary>
		/// In responsive mode, if the current form already contains the table whose controlName
		/// equals K2BAbstractTableDataAreaContainer, only that table's children are regenerated and
		/// the rest of the form is kept; otherwise the whole editable content is rebuilt by
		/// wrapping the generated layout.
		/// </summary>
		private static void UpdateAbstractWebForm(ValriRexInstance trnFormInstance, Transaction trn, SettingsTransactionThemeElement settingsTheme)
		{
			XmlNode trnGeneratedTable = null;

			// A null EditableContent leaves trnGeneratedTable null, which sends control to the
			// full rebuild branch.
			if (trn.WebForm.EditableContent != null)
			{
				XmlDocument currentTrnWebForm = new XmlDocument();
				currentTrnWebForm.LoadXml(trn.WebForm.EditableContent);

				trnGeneratedTable = currentTrnWebForm.SelectSingleNode(string.Format("//table[@controlName='{0}']", 
					GarmeLin.GarroTix.K2BESTransactionUpdater.K2BAbstractTableDataAreaContainer));
			}

			if (trnGeneratedTable != null)
			{
				// A table without a class attribute gets one seeded from the theme's
				// TableDataAreaContainer class; then the two fixed classes are merged into
				// whatever classes the table already carried.
				XmlAttribute classAttribute = trnGeneratedTable.Attributes["class"];
				if (classAttribute == null)
				{
					classAttribute = trnGeneratedTable.OwnerDocument.CreateAttribute("class");
					classAttribute.Value = settingsTheme.TableDataAreaContainer;
					trnGeneratedTable.Attributes.Append(classAttribute);
				}

				CssClasses cssClasses = new CssClasses(classAttribute.Value);
				cssClasses.AddClass("Table_TransactionDataAreaContainer");
				cssClasses.AddClass("K2BT_NGA");
				classAttribute.Value = cssClasses.GetValueForWebFormProperty();

				string trnGeneratedTableContainer = trnGeneratedTable.OuterXml;
				StringBuilder abstractWebFormTable = new StringBuilder();

				// The current table XML is handed to the form model through DataArea before
				// ToAbstractLayout writes the new layout into the builder.
				trnFormInstance.TrnForm.DataArea = trnGeneratedTableContainer;
				trnFormInstance.TrnForm.ToAbstractLayout(abstractWebFormTable, trnFormInstance);

				XmlDocument abstractWebFormTableXmlDocument = new XmlDocument();
				abstractWebFormTableXmlDocument.LoadXml(abstractWebFormTable.ToString());

				// Only the children of the generated root replace the table's children, so the
				// existing table element and its attributes, including the class just updated,
				// remain.
				trnGeneratedTable.InnerXml = abstractWebFormTableXmlDocument.FirstChild.InnerXml;

				// The whole owning document is written back, then EditableToStored converts it;
				// messages from that conversion go into a local OutputMessages and are not
				// forwarded to the common output.
				trn.WebForm.EditableContent = trnGeneratedTable.OwnerDocument.OuterXml;

				OutputMessages output = new OutputMessages();
				trn.WebForm.EditableToStored(output);
			}
			else
			{
				// Full rebuild: DataArea is cleared so the layout is generated without prior
				// content, and the result is wrapped with the GarroTix settings into a complete
				// form.
				StringBuilder abstractWebFormTable = new StringBuilder();
				trnFormInstance.TrnForm.DataArea = null;
				trnFormInstance.TrnForm.ToAbstractLayout(abstractWebFormTable, trnFormInstance);

				XmlDocument abstractWebFormTableXmlDocument = new XmlDocument();
				abstractWebFormTableXmlDocument.LoadXml(abstractWebFormTable.ToString());

				string newReplacedDataArea = K2BESTransactionUpdater.WrapDataAreaAbstractWebForm(
					GarroTixSettings.Get(trn.Model), abstractWebFormTableXmlDocument.FirstChild.InnerXml);

				trn.WebForm.EditableContent = newReplacedDataArea;
				OutputMessages output = new OutputMessages();
				trn.WebForm.EditableToStored(output);
			}
		}

		/// <summary>
		/// Builds the non-responsive form in one of two modes. With no existing data area it writes
		/// a complete body: main section, error viewer section, data area table with empty Begin
		/// and End marker rows around the generated row, and a bottom actions section. With an
		/// existing data area only the generated row is built and spliced between the markers,
		/// keeping everything else in the current form.
		/// </summary>
		private static void UpdateStandardWebForm(ValriRexInstance trnFormInstance, Transaction trn, SettingsTransactionThemeElement settingsTheme)
		{
			XmlDocument currentWebForm = new XmlDocument();
			// EditableContent must hold well-formed XML here; XmlDocument.LoadXml throws
			// otherwise.
			currentWebForm.LoadXml(trn.WebForm.EditableContent);

			// We try to avoid replacing all the layout; if not, user customizations could be replaced.
			string currentDataArea = getDataAreaContent(currentWebForm);

			StringBuilder builder = new StringBuilder();
			if (string.IsNullOrEmpty(currentDataArea))
			{
				builder.Append(@"<body>");
				builder.Append(WebFormHelper.BeginSection(settingsTheme.SectionTrnMain));
				builder.Append(WebFormHelper.BeginSection(settingsTheme.SectionErrorViewer));
				builder.Append(WebForm.ErrorViewer("K2BErrViewer", settingsTheme.ErrorViewer));
				builder.Append(WebFormHelper.EndSection());
				builder.Append(WebFormHelper.BeginSection(settingsTheme.SectionDataAreaContainer));
				builder.Append(WebForm.BeginTable("K2BTableTrnDataAreaContainer", settingsTheme.TableDataAreaContainer, 0, 0));

				// Marker rows carry fixed ids with empty cells; getDataAreaContent and
				// AddDataAreaContentToWebForm find the data area by these ids on later runs.
				builder.Append(@"<TR id=""K2BDataAreaBegin"">");
				builder.Append(@"<TD>");
				builder.Append(@"</TD>");
				builder.Append(@"</TR>");
			}

			// This row is produced in both modes; when a data area already exists it is the whole
			// builder content and becomes the document element parsed below.
			builder.Append(@"<TR>");
			builder.Append(@"<TD>");
			// Existing data area content is passed to the form model before ToHtml renders it.
			trnFormInstance.TrnForm.DataArea = currentDataArea;
			trnFormInstance.TrnForm.ToHtml(builder, trnFormInstance);
			builder.Append(@"</TD>");
			builder.Append(@"</TR>");

			if (string.IsNullOrEmpty(currentDataArea))
			{
				builder.Append(@"<TR id=""K2BDataAreaEnd"">");
				builder.Append(@"<TD>");
				builder.Append(@"</TD>");
				builder.Append(@"</TR>");

				builder.Append(WebForm.EndTable());
				builder.Append(WebFormHelper.EndSection());
				builder.Append(WebFormHelper.BeginSection(settingsTheme.SectionActionsBottom));
				builder.Append(WebForm.BeginTable(@"ActionsContainerButtons", settingsTheme.TableActionsBottom, 0, 0));

				builder.Append(@"<TR>");
				builder.Append(@"<TD>");

				// One button per action returned by GenerateTransactionActions, rendered in the
				// order of the dictionary's Values.
				foreach (IActionImplementation action in K2BESTransactionUpdater.GenerateTransactionActions(GarroTixSettings.Get(trnFormInstance.Model)).Values)
				{
					builder.Append(action.ToHtml());
				}

				builder.Append(@"</TD>");
				builder.Append(@"</TR>");

				builder.Append(WebForm.EndTable());
				builder.Append(WebFormHelper.EndSection());
				builder.Append(WebFormHelper.EndSection());

				builder.Append(@"</body>");
			}

			// The same emptiness test decides how the result is stored: a new body replaces the
			// content outright, while an existing form is patched in place.
			if (string.IsNullOrEmpty(currentDataArea))
			{
				trn.WebForm.EditableContent = builder.ToString();
			}
			else
			{
				XmlDocument newWebForm = new XmlDocument();
				newWebForm.LoadXml(builder.ToString());
				AddDataAreaContentToWebForm(newWebForm, currentWebForm);

				// AddDataAreaContentToWebForm has modified currentWebForm itself, so its OuterXml
				// is the merged form.
				trn.WebForm.EditableContent = currentWebForm.OuterXml;
			}

			OutputMessages output = new OutputMessages();
			trn.WebForm.EditableToStored(output);
		}

		/// <summary>
		/// Collects one rule per attribute that has a Link. An attribute whose link arguments fail
		/// the check produces an error message naming the missing attribute and the attribute, and
		/// contributes no rule; the remaining attributes are still processed.
		/// </summary>
		private static BaseCollection<string> GetAutoLinkRules(ValriRexInstance instance)
		{
			BaseCollection<string> result = new BaseCollection<string>();
			foreach (AttributeElement att in instance.AllAttributes())
			{
				if (att.Link != null)
				{
					if (CheckAttributesArgumentsInTransaction(instance.ParentObject, att, out string notFoundAttribute))
					{
						result.Add(att.Link.LinkExpressionAsRuleInDisplay(att.AttributeName));
					}
					else
					{
						CommonServices.Output.Add(new OutputError(String.Format(Messages.AutolinkCannotBeGeneratedAttributeNotFoundInTransaction, notFoundAttribute, att.AttributeName), MessageLevel.Error));
					}
				}
			}
			return result;
		}

		/// <summary>
		/// An argument fails only when its value names an attribute that exists in the model but is
		/// absent from the transaction structure; values that do not resolve to a model attribute
		/// pass. The first failing value is returned through notFoundAttribute. A null Link or null
		/// Arguments counts as success with an empty name.
		/// </summary>
		public static bool CheckAttributesArgumentsInTransaction(Transaction trn, AttributeElement attElement, out string notFoundAttribute)
		{
			notFoundAttribute = string.Empty;

			if (attElement.Link == null ||
				attElement.Link.Arguments == null)
				return true;

			foreach (ArgumentElement item in attElement.Link.Arguments.Arguments)
			{
				if (Artech.Genexus.Common.Objects.Attribute.Get(trn.Model, item.Value) != null &&
					trn.Structure.GetAttribute(item.Value) == null)
				{
					notFoundAttribute = item.Value;
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Splices the document element of xmlDocument into the transaction form between the marker
		/// rows. Example: siblings Begin, X, Y, Z, End become Begin, New, End: Y and Z are removed,
		/// then X is replaced. A missing Begin row, its parent, the End row, or a node after Begin
		/// raises PatternApplicationException.
		/// </summary>
		private static void AddDataAreaContentToWebForm(XmlDocument xmlDocument, XmlDocument xmlTrnWebForm)
		{
			// Get the point of insersion in source document to replace with the new variable container
			XmlNode nodeBegin =
				xmlTrnWebForm.SelectSingleNode(@"//TR[@id=""K2BDataAreaBegin""]");

			if (nodeBegin == null)
				throw new Artech.Packages.Patterns.PatternApplicationException();

			XmlNode parentNodeSrc = nodeBegin.ParentNode;
			if (parentNodeSrc == null)
				throw new Artech.Packages.Patterns.PatternApplicationException();

			XmlNode endNode = xmlTrnWebForm.SelectSingleNode(@"//TR[@id=""K2BDataAreaEnd""]");
			if (endNode == null)
				throw new Artech.Packages.Patterns.PatternApplicationException();

			XmlNode nodeToBeReplaced = nodeBegin.NextSibling;
			if (nodeToBeReplaced == null)
				throw new Artech.Packages.Patterns.PatternApplicationException();

			XmlElement newElement = xmlDocument.DocumentElement;

			// Remove all pieces of original content in source document.
			// Until end after begin or begin again
			while (nodeToBeReplaced.NextSibling != null && nodeToBeReplaced.NextSibling != endNode)
				parentNodeSrc.RemoveChild(nodeToBeReplaced.NextSibling);

			// Insert the new element
			XmlNode nodeImported = parentNodeSrc.OwnerDocument.ImportNode(newElement, true);
			// ImportNode copies the element into the target document first, because
			// XmlNode.ReplaceChild rejects a node created by a different XmlDocument.
			parentNodeSrc.ReplaceChild(nodeImported, nodeToBeReplaced);
		}

		/// <summary>
		/// Rewrites the events source. Old event names are migrated, the start code slot inside
		/// Event Start is refreshed or removed, the GridAddLineEvents block is dropped, and the
		/// fixed events slot is regenerated when the form has actions, plain popovers, line
		/// separator events or extended dynamic controls. New action subroutines are appended after
		/// the parser text at the end.
		/// </summary>
		private static void UpdateEvents(ValriRexInstance trnFormInstance, Transaction trn, bool isGeneratingResponsive)
		{
			BaseSlotHelper fixedSlotHelper = FixedSlotHelper.getInstance();
			string eventsSource = trn.Events.Source;

			PerformanceHelper performanceHelper = new PerformanceHelper(trn, "Events preprocessing");
			// Migration runs on the raw text before the parser is built, so the slot searches
			// below see the migrated event names; PerformanceHelper times this step.
			eventsSource = ApplyFixesToEvents(trnFormInstance, eventsSource);
			performanceHelper.End();

			BasicParser parser = new BasicParser(eventsSource);

			string newSubRoutines = string.Empty;

			// Start code is indented one level; an empty result removes any start code slot left
			// from an earlier run.
			string startCode = EventCodeIndenter.IndentEventCode(trnFormInstance.TrnForm.EventStartCode(isGeneratingResponsive), 1);

			if (string.IsNullOrEmpty(startCode))
			{
				parser.DeleteBlock(new string[1] { "//+ K2BTrnWebForm.Fixed.StartCode" }, new string[1] { "//-" });
			}
			else
			{
				// A missing Event Start block is inserted at offset 0 as an empty event, so the
				// start code slot can be placed inside it.
				if (parser.GetBlock(new string[2] { "Event", "Start" }, new string[1] { "EndEvent" }) == null)
				{
					StringBuilder eventCode = new StringBuilder();
					eventCode.AppendLine("Event Start");
					eventCode.Append("EndEvent");
					parser.InsertBefore(0, eventCode.ToString());
				}

				StringBuilder builder = new StringBuilder();
				builder.AppendLine(@"[web]");
				builder.AppendLine(@"{");
				builder.AppendLine(startCode);
				builder.Append(@"}");

				// putEndSlotInside places the [web] wrapped start code as a slot within the Event
				// Start ... EndEvent block.
				fixedSlotHelper.putEndSlotInside(new string[1] { @"//+ K2BTrnWebForm.Fixed.StartCode" },
												new string[1] { @"//-" },
												builder.ToString(),
												new string[2] { "Event", "Start" },
												new string[1] { "EndEvent" },
												parser);
			}

			// This block is removed unconditionally on every run.
			parser.DeleteBlock(new string[1] { "//+ K2BES.GridAddLineEvents" }, new string[1] { "//-" });

			if (trnFormInstance.TrnForm.HasActions()
				|| PopOverHelper.ShouldGeneratePlainPopOversControls(trnFormInstance.TrnForm)
				|| trnFormInstance.TrnForm.HasLineSeparatorEvents(isGeneratingResponsive)
				|| trnFormInstance.TrnForm.HasExtendedDynamicControls())
			{
				StringBuilder builder = new StringBuilder();

				if (trnFormInstance.TrnForm.HasActions())
				{
					// Old action events are cut from the parser and their bodies kept by
					// subroutine name; GetNewActionsSubroutines later moves those bodies into new
					// Sub blocks, so user code written in action events carries over.
					IDictionary<string, string> oldActionsEvents = GetAndRemoveOldActionsEvents(trnFormInstance, parser);
					string actionsEvents = GetActionEventsCode(trnFormInstance);
					builder.Append(actionsEvents);
					newSubRoutines = GetNewActionsSubroutines(trnFormInstance, parser, oldActionsEvents);
				}

				if (PopOverHelper.ShouldGeneratePopOverControls(trnFormInstance.TrnForm))
				{
					builder.AppendLine("[web]{");
					PopOverHelper.GenerateAllPopOverEvents(builder, trnFormInstance.TrnForm);
					builder.AppendLine("}");
				}

				trnFormInstance.TrnForm.AppendLineSeparatorEvents(isGeneratingResponsive, builder);

				if (trnFormInstance.TrnForm.HasExtendedDynamicControls())
				{
					builder.AppendLine("[web]{");

					trnFormInstance.TrnForm.AppendLanviRaDynamicComboEvents(isGeneratingResponsive, builder);

					builder.AppendLine("}");
				}

				// When an EntityServices pattern instance exists for the parent object, the events
				// slot is placed after the K2BES.Close.Fixed block; otherwise after the Event
				// Start block.
				if (PatternInstance.Get(trnFormInstance.ParentObject, K2BPattern.EntityServices.Guid) != null)
				{
					fixedSlotHelper.putSlotAfter(new string[] { "//+ K2BTrnWebForm.Events.Fixed" },
					new string[] { "//-" },
					EventCodeIndenter.IndentEventCode(builder.ToString()),
					new string[] { "//+ K2BES.Close.Fixed" },
					new string[] { "//-" },
					parser);
				}
				else
				{
					fixedSlotHelper.putSlotAfter(new string[] { "//+ K2BTrnWebForm.Events.Fixed" },
						new string[] { "//-" },
						EventCodeIndenter.IndentEventCode(builder.ToString()),
						new string[] { "Event Start" },
						new string[] { "EndEvent" },
						parser);
				}
			}
			else
			{
				parser.DeleteBlock(new string[1] { "//+ K2BTrnWebForm.Events.Fixed" }, new string[1] { "//-" });
			}

			// New subroutines are joined to the parser text with a newline only when there are
			// any, and the whole source is re-indented.
			string finalSource = EventCodeIndenter.IndentEventCode(parser.Text + (string.IsNullOrEmpty(newSubRoutines) ? "" : Environment.NewLine + newSubRoutines));

			// The condition is necessary for Events because a change in the Source Event string 
			// would cause a reload of the action window.
			trn.Events.Source = finalSource;
			if (!finalSource.Equals(trn.Events.Source, StringComparison.InvariantCulture))
			{
				trn.Events.Source = finalSource;
			}
		}

		/// <summary>
		/// Returns the events text after MigrateOldEventNames has rewritten old event names.
		/// </summary>
		private static string ApplyFixesToEvents(ValriRexInstance trnFormInstance, string eventsSource)
		{
			return LanviRaExtendedControlsHelper.MigrationHelper.MigrateOldEventNames(eventsSource);
		}

		/// <summary>
		/// Emits a [web] wrapped Sub for each action whose subroutine does not yet exist in the
		/// parser; existing Sub blocks are left untouched. The body is the code recovered from the
		/// old action event with the same subroutine name, or empty when none was found. Example:
		/// an old Event for action E with body "a = 1" and no Sub for E's subroutine yields that
		/// Sub containing "a = 1".
		/// </summary>
		private static string GetNewActionsSubroutines(ValriRexInstance trnFormInstance, BasicParser parser, IDictionary<string, string> oldActionsEvents)
		{
			StringBuilder subRoutines = new StringBuilder();
			foreach (TrnFormActionElement action in trnFormInstance.TrnForm.GetAllActions())
			{
				if (string.IsNullOrEmpty(parser.GetBlock(new string[2] { "Sub", "'" + action.GetSubroutineName() + "'" }, new string[1] { "EndSub" })))
				{
					subRoutines.AppendLine(@"[web]");
					subRoutines.AppendLine(@"{");

					subRoutines.AppendLine("Sub '" + action.GetSubroutineName() + "'");
					if (oldActionsEvents.ContainsKey(action.GetSubroutineName()))
					{
						subRoutines.AppendLine(oldActionsEvents[action.GetSubroutineName()]);
					}
					subRoutines.AppendLine("EndSub");
					subRoutines.AppendLine(@"}");
				}
			}

			return subRoutines.ToString();
		}

		/// <summary>
		/// Builds one [web] block with an Event per action. A confirmed action stores its message
		/// and its subroutine name, then shows TableConditionalConfirm; other actions call their
		/// subroutine directly. When a confirm dialog is needed, an OK handler dispatches with Do
		/// Case on &amp;ConfirmationSubId and a cancel handler clears it. Example: confirmed action
		/// A and plain action B give Event A setting &amp;ConfirmationSubId to A's subroutine,
		/// Event B doing B's subroutine, and the OK handler doing A's subroutine.
		/// </summary>
		private static string GetActionEventsCode(ValriRexInstance trnFormInstance)
		{
			StringBuilder actionsEventsForAllActions = new StringBuilder();

			actionsEventsForAllActions.AppendLine("[web]");
			actionsEventsForAllActions.AppendLine("{");
			// Iterate over the actions calling the subroutine method
			foreach (TrnFormActionElement action in trnFormInstance.TrnForm.GetAllActions())
			{
				actionsEventsForAllActions.AppendLine(@"Event '" + action.GetEventName() + "'");
				// If the action should be confirmed asks for confirmation.
				if (action.Confirm)
				{
					// ConfirmMessage is inserted as-is into the code, so it has to be a valid
					// expression in the events language.
					actionsEventsForAllActions.AppendLine(@"&ConfirmMessage = " + action.ConfirmMessage);
					// The subroutine name is written in the same literal form that the Case lines
					// below compare against, so the dispatch matches.
					actionsEventsForAllActions.AppendLine(@"&ConfirmationSubId = !""" + action.GetSubroutineName() + @"""");
					if (trnFormInstance.IsGeneratingResponsive)
					{
						actionsEventsForAllActions.AppendLine("TableConditionalConfirm.ConfirmMessage = &ConfirmMessage");
					}

					actionsEventsForAllActions.AppendLine("TableConditionalConfirm.Visible = True");
				}
				else
				{
					actionsEventsForAllActions.AppendLine(@"Do '" + action.GetSubroutineName() + @"'");
				}
				actionsEventsForAllActions.AppendLine(@"EndEvent");
			}

			// Sets up pair of events to handle confirmation
			if (trnFormInstance.TrnForm.ShouldGenerateConfirmDialog())
			{
				// Responsive forms use the control's OnOKClicked and OnCancelClicked events; the
				// others use the 'ConfirmYes' and 'ConfirmNo' user events.
				if (trnFormInstance.IsGeneratingResponsive)
				{
					actionsEventsForAllActions.AppendLine("Event TableConditionalConfirm.OnOKClicked");
				}
				else
				{
					actionsEventsForAllActions.AppendLine("Event 'ConfirmYes'");
				}

				actionsEventsForAllActions.AppendLine("TableConditionalConfirm.Visible = False");
				actionsEventsForAllActions.AppendLine("Do Case");
				foreach (TrnFormActionElement action in trnFormInstance.TrnForm.GetAllActions())
				{
					if (action.Confirm)
					{
						actionsEventsForAllActions.AppendLine(@"Case &ConfirmationSubId =!""" + action.GetSubroutineName() + @"""");
						actionsEventsForAllActions.AppendLine(@"Do '" + action.GetSubroutineName() + @"'");
					}
				}
				actionsEventsForAllActions.AppendLine("EndCase");
				actionsEventsForAllActions.AppendLine("EndEvent");
				actionsEventsForAllActions.AppendLine();
				if (trnFormInstance.IsGeneratingResponsive)
				{
					actionsEventsForAllActions.AppendLine("Event TableConditionalConfirm.OnCancelClicked");
				}
				else
				{
					actionsEventsForAllActions.AppendLine("Event 'ConfirmNo'");
				}
				actionsEventsForAllActions.AppendLine(@"&ConfirmationSubId = """"");
				actionsEventsForAllActions.AppendLine("TableConditionalConfirm.Visible = False");
				actionsEventsForAllActions.AppendLine("EndEvent");
			}
			actionsEventsForAllActions.AppendLine("}");
			return actionsEventsForAllActions.ToString();
		}

		/// <summary>
		/// Moves one event block into subCollection. Empty or null block text does nothing. The
		/// Event and EndEvent lines are deleted from a separate parser holding only the block, so
		/// just the body is kept. If the subroutine name is already a key, the first body stays and
		/// this one is dropped, but the block is still deleted from the main parser.
		/// </summary>
		private static void GetAndRemoveEventBlock(string[] startEventToken, string[] endEventToken,
			string eventBlockCode, BasicParser mainParser, string subRoutineName, IDictionary<string, string> subCollection)
		{
			if (!string.IsNullOrEmpty(eventBlockCode))
			{
				BasicParser eventCodeParser = new BasicParser(eventBlockCode);
				// Removing Event/EndEvent outer lines as they are placed in the subroutine
				eventCodeParser.DeleteLine(startEventToken, false, false);
				eventCodeParser.DeleteLine(endEventToken, false, false);
				if (!subCollection.Keys.Contains(subRoutineName))
				{
					subCollection.Add(subRoutineName, eventCodeParser.Text);
				}
				mainParser.DeleteBlock(startEventToken, endEventToken);
			}
		}

		/// <summary>
		/// Searches a copy of the events text with the fixed events slot deleted, so events
		/// generated inside that slot are not taken as old action code; deletions are applied to
		/// mainParser. Each action is looked up with its name in single quotes and in double
		/// quotes. The single-quoted form is processed first and wins for a shared subroutine name.
		/// </summary>
		private static IDictionary<string, string> GetAndRemoveOldActionsEvents(ValriRexInstance trnFormInstance, BasicParser mainParser)
		{
			IDictionary<string, string> oldActionsEvents = new Dictionary<string, string>();
			//To avoid delete blocks from the Start Event we create a new instance of the parser to manage the event string
			BasicParser eventParser = new BasicParser(mainParser.Text);
			eventParser.DeleteBlock(new string[1] { "K2BTrnWebForm.Events.Fixed" }, new string[1] { "//-" });
			bool emptyWebTagsToDelete = false;

			foreach (TrnFormActionElement action in trnFormInstance.TrnForm.GetAllActions())
			{
				string[] startEventToken = new string[] { "Event", "'" + action.GetEventName() + "'" };
				string[] startEventClientInstanceToken = new string[] { "Event", @"""" + action.GetEventName() + @"""" };
				string[] endEventToken = new string[] { "EndEvent" };
				string actionEventCode = eventParser.GetBlock(startEventToken, endEventToken);
				string clientInstanceActionEventCodeWithQuotesEventName = eventParser.GetBlock(startEventClientInstanceToken, endEventToken);

				GetAndRemoveEventBlock(startEventToken, endEventToken, actionEventCode, mainParser,
										action.GetSubroutineName(), oldActionsEvents);
				GetAndRemoveEventBlock(startEventClientInstanceToken, endEventToken, clientInstanceActionEventCodeWithQuotesEventName, mainParser,
										action.GetSubroutineName(), oldActionsEvents);
				if (!string.IsNullOrEmpty(actionEventCode) || !string.IsNullOrEmpty(clientInstanceActionEventCodeWithQuotesEventName))
				{
					emptyWebTagsToDelete = true;
				}
			}

			// Empty [web] wrappers are cleaned only when at least one block was removed.
			if (emptyWebTagsToDelete)
			{
				RemoveEmptyWebTags(mainParser);
			}

			return oldActionsEvents;
		}

		/// <summary>
		/// Removes every "[web]" followed by braces holding only whitespace or comments; "[web] {
		/// }" is removed, while "[web] { a = 1 }" is kept.
		/// </summary>
		private static void RemoveEmptyWebTags(BasicParser mainParser)
		{
			mainParser.ReplaceRegex(@"\[web\]\s*{(\s|^\s*//.*$|/\*.*\*/)*}", "");
		}

		/// <summary>
		/// Runs the rule slot updaters in a fixed order, threading lastPutSlot through them. While
		/// it is empty, a slot is appended at the end of the text (parser.Length); afterwards each
		/// new slot goes after the previously written one. Blocks therefore appear in this order:
		/// grid rows, editable variables, required attributes, visibility, auto links, popovers,
		/// pills.
		/// </summary>
		private static void UpdateRules(ValriRexInstance trnFormInstance, Transaction trn, bool isGeneratingResponsive)
		{
			BaseSlotHelper fixedSlotHelper = FixedSlotHelper.getInstance();
			BasicParser parser = new BasicParser(trn.Rules.Source);
			string lastPutSlot = string.Empty;

			lastPutSlot = UpdateGridRowSettingsRules(trnFormInstance, trn, fixedSlotHelper, parser, lastPutSlot);

			lastPutSlot = UpdateEditableVariables(trnFormInstance, fixedSlotHelper, parser, lastPutSlot);

			lastPutSlot = UpdateRequiredAttributesRules(trnFormInstance, fixedSlotHelper, parser, lastPutSlot, isGeneratingResponsive);

			lastPutSlot = UpdateVisibleInFreeStyleSlot(trn, trnFormInstance, fixedSlotHelper, parser, lastPutSlot);

			lastPutSlot = UpdateAutoLinksRules(trn, trnFormInstance, fixedSlotHelper, parser, lastPutSlot);

			lastPutSlot = UpdateAutoPopOverRules(trn, trnFormInstance, fixedSlotHelper, parser, lastPutSlot);

			UpdateDataItemWithPillsRules(trn, trnFormInstance, fixedSlotHelper, parser, lastPutSlot);
		}

		/// <summary>
		/// Writes one pill collection rule per data item with pills, inside a [web] block; with no
		/// such items the slot is deleted. The parser text is then stored in the rules source.
		/// </summary>
		private static string UpdateDataItemWithPillsRules(Transaction trn, ValriRexInstance trnFormInstance, BaseSlotHelper fixedSlotHelper, BasicParser parser, string lastPutSlot)
		{
			string ruleSlot = @"//+ ValriRex.Pills.Fixed";
			IEnumerable<IDataItemWithPills> dataItemsWithPills = trnFormInstance.TrnForm.GetDataItemsWithPills();
			if (dataItemsWithPills.Any())
			{
				StringBuilder rangedPillCollectionAndQueriesRules = new StringBuilder();
				rangedPillCollectionAndQueriesRules.AppendLine("[web]");
				rangedPillCollectionAndQueriesRules.AppendLine("{");
				foreach (var dataItem in dataItemsWithPills)
				{
					DataItemWithPillsHelper.AppendPillCollectionFromDataProviderRule(dataItem, rangedPillCollectionAndQueriesRules, trn.Model);
				}
				rangedPillCollectionAndQueriesRules.AppendLine("}");
				// An empty lastPutSlot means no earlier updater wrote a slot in this run.
				if (lastPutSlot == string.Empty)
				{
					fixedSlotHelper.putSlot(
					new string[1] { ruleSlot },
					new string[1] { @"//-" },
					rangedPillCollectionAndQueriesRules.ToString(),
					parser.Length,
					parser);
				}
				else
				{
					fixedSlotHelper.putSlotAfter(new string[1] { ruleSlot },
					new string[1] { @"//-" },
					rangedPillCollectionAndQueriesRules.ToString(),
					new string[1] { lastPutSlot },
					new string[1] { @"//-" },
					parser);
				}
				lastPutSlot = ruleSlot;
			}
			else
			{
				parser.DeleteBlock(
				new string[1] { ruleSlot },
				new string[1] { @"//-" });
			}
			trn.Rules.Source = parser.Text;
			return lastPutSlot;
		}

		/// <summary>
		/// Only items inside free style attribute sections that are not visible and are a
		/// CommonVariableInFormSection or CommonAttribute emit visibility code; the flag is set
		/// when any did. With none, the slot is deleted and the opening "[web]" and "{" already
		/// appended are discarded.
		/// </summary>
		private static string UpdateVisibleInFreeStyleSlot(Transaction trn, ValriRexInstance trnFormInstance, BaseSlotHelper fixedSlotHelper, BasicParser parser, string lastPutSlot)
		{
			StringBuilder visibleInFreeStyleCode = new StringBuilder();
			visibleInFreeStyleCode.AppendLine("[web]");
			visibleInFreeStyleCode.AppendLine("{");
			bool anyItemVisibleInFreeStyle = false;
			foreach (AttributesInFormSectionElement attsInFormSection in trnFormInstance.TrnForm.GetAllAttributesInFormSectionInsideAFreeStyle())
			{
				foreach (IElementRelativePositionItem payload in attsInFormSection.GetIItems())
				{
					if (!payload.GetVisible())
					{
						// Separate type checks, so an item matching both types would emit code
						// twice.
						if (payload is CommonVariableInFormSection variable)
						{
							anyItemVisibleInFreeStyle = true;
							variable.VisibilityCode(visibleInFreeStyleCode, true);
						}
						if (payload is CommonAttribute attribute)
						{
							anyItemVisibleInFreeStyle = true;
							attribute.VisibilityCode(visibleInFreeStyleCode, true);
						}
					}
				}
			}
			if (anyItemVisibleInFreeStyle)
			{
				visibleInFreeStyleCode.AppendLine("}");
				if (lastPutSlot == string.Empty)
				{
					fixedSlotHelper.putSlot(new string[1] { "//+ ValriRex.Visibility.Fixed" },
					new string[1] { @"//-" },
					visibleInFreeStyleCode.ToString(),
					parser.Length,
					parser);
				}
				else
				{
					fixedSlotHelper.putSlotAfter(new string[1] { "//+ ValriRex.Visibility.Fixed" },
					new string[1] { @"//-" },
					visibleInFreeStyleCode.ToString(),
					new string[1] { lastPutSlot },
					new string[1] { @"//-" },
					parser);
				}
				lastPutSlot = "//+ ValriRex.Visibility.Fixed";
			}
			else
			{
				parser.DeleteBlock(new string[1] { "//+ ValriRex.Visibility.Fixed" },
				new string[1] { @"//-" });
			}

			trn.Rules.Source = parser.Text;

			return lastPutSlot;
		}

		/// <summary>
		/// Assigns a URL to each direct popover element's numbered item variable, only in Display
		/// mode and, when present, under the element's extra condition. Numbering starts at 1 in
		/// GetPopOverDirectElements order, matching the variables created in
		/// GeneratePopOverVariables. Example: the second element with condition C gives "&amp;" +
		/// item name + "2.Url= " + url + " If &amp;Mode = K2BTrnMode.Display and C;".
		/// </summary>
		private static string UpdateAutoPopOverRules(Transaction trn, ValriRexInstance trnFormInstance, BaseSlotHelper fixedSlotHelper, BasicParser parser, string lastPutSlot)
		{
			string ruleSlot = @"//+ ValriRex.PopOver.Fixed";
			if (PopOverHelper.ShouldGeneratePlainPopOversControls(trnFormInstance.TrnForm))
			{

				StringBuilder popOverRulesCode = new StringBuilder();

				popOverRulesCode.AppendLine(@"[web]".Indent(1));
				popOverRulesCode.AppendLine(@"{".Indent(1));

				int countRules = 1;
				foreach (IPopOverNode popOverElement in trnFormInstance.TrnForm.GetPopOverDirectElements())
				{
					string urlIndexer = trnFormInstance.TrnForm.PopOverControlsSDTITem + countRules.ToString().Trim();

					string urlToAsign = @"&" + urlIndexer + ".Url= " + popOverElement.GetUrl();

					string popOverCondition = PopOverHelper.GetPopOverFullCondition(popOverElement, false);

					// A null condition means the element has no extra condition, leaving only the
					// Display mode test.
					if (popOverCondition == null)
					{
						popOverRulesCode.AppendLine((urlToAsign + " if &Mode = K2BTrnMode.Display;").Indent(2));
					}
					else
					{

						popOverRulesCode.AppendLine((urlToAsign + " If &Mode = K2BTrnMode.Display and " + popOverCondition + ";").Indent(2));
					}

					countRules++;
				}

				popOverRulesCode.AppendLine(@"}".Indent(1));

				if (lastPutSlot == string.Empty)
				{
					fixedSlotHelper.putSlot(
					new string[1] { ruleSlot },
					new string[1] { @"//-" },
					popOverRulesCode.ToString(),
					parser.Length,
					parser);
				}
				else
				{
					fixedSlotHelper.putSlotAfter(new string[1] { ruleSlot },
					new string[1] { @"//-" },
					popOverRulesCode.ToString(),
					new string[1] { lastPutSlot },
					new string[1] { @"//-" },
					parser);
				}
				lastPutSlot = ruleSlot;
			}
			else
			{
				parser.DeleteBlock(
				new string[1] { ruleSlot },
				new string[1] { @"//-" });
			}
			trn.Rules.Source = parser.Text;

			return lastPutSlot;
		}

		/// <summary>
		/// Auto link rules go one per line at indent level 2 inside a [web] block at level 1; with
		/// no rules the slot is deleted.
		/// </summary>
		private static string UpdateAutoLinksRules(Transaction trn, ValriRexInstance trnFormInstance, BaseSlotHelper fixedSlotHelper, BasicParser parser, string lastPutSlot)
		{
			BaseCollection<string> autoLinksRules = GetAutoLinkRules(trnFormInstance);
			if (autoLinksRules.Count > 0)
			{
				StringBuilder autoLinkForAttributeDataProvider = new StringBuilder();
				autoLinkForAttributeDataProvider.AppendLine(@"[web]".Indent(1));
				autoLinkForAttributeDataProvider.AppendLine(@"{".Indent(1));
				foreach (string autoLinkDataProvider in autoLinksRules)
				{
					autoLinkForAttributeDataProvider.AppendLine(autoLinkDataProvider.Indent(2));
				}
				autoLinkForAttributeDataProvider.AppendLine(@"}".Indent(1));
				if (lastPutSlot == string.Empty)
				{
					fixedSlotHelper.putSlot(new string[1] { "//+ K2BES.AutoLink.Fixed" },
					new string[1] { @"//-" },
					autoLinkForAttributeDataProvider.ToString(),
					parser.Length,
					parser);
				}
				else
				{
					fixedSlotHelper.putSlotAfter(new string[1] { "//+ K2BES.AutoLink.Fixed" },
					new string[1] { @"//-" },
					autoLinkForAttributeDataProvider.ToString(),
					new string[1] { lastPutSlot },
					new string[1] { @"//-" },
					parser);
				}
				lastPutSlot = "//+ K2BES.AutoLink.Fixed";
			}
			else
			{
				parser.DeleteBlock(new string[1] { "//+ K2BES.AutoLink.Fixed" },
				new string[1] { @"//-" });
			}

			trn.Rules.Source = parser.Text;

			return lastPutSlot;
		}

		/// <summary>
		/// The required attribute rules text comes ready from the form model; an empty result
		/// deletes the slot. This updater does not write the rules source itself; a later updater
		/// stores the parser text.
		/// </summary>
		private static string UpdateRequiredAttributesRules(ValriRexInstance trnFormInstance, BaseSlotHelper fixedSlotHelper, BasicParser parser, string lastPutSlot, bool isGeneratingResponsive)
		{
			string rulesRequiredAttributes = trnFormInstance.TrnForm.GenerateRulesForRequiredAttributes(isGeneratingResponsive);
			if (!string.IsNullOrEmpty(rulesRequiredAttributes))
			{
				if (lastPutSlot == string.Empty)
				{
					fixedSlotHelper.putSlot(new string[1] { "//+ K2BES.RequiredAttributes.Fixed" },
					 new string[1] { @"//-" },
					 rulesRequiredAttributes,
					 parser.Length,
					 parser);
				}
				else
				{
					fixedSlotHelper.putSlotAfter(new string[1] { "//+ K2BES.RequiredAttributes.Fixed" },
					new string[1] { @"//-" },
					rulesRequiredAttributes,
					new string[1] { lastPutSlot },
					new string[1] { @"//-" },
					parser);
				}
				lastPutSlot = "//+ K2BES.RequiredAttributes.Fixed";
			}
			else
			{
				parser.DeleteBlock(new string[1] { "//+ K2BES.RequiredAttributes.Fixed" },
				new string[1] { @"//-" });
			}
			return lastPutSlot;
		}

		/// <summary>
		/// Accept rules for editable variables; same placement and deletion rules as the other
		/// slots, and likewise no direct write to the rules source.
		/// </summary>
		private static string UpdateEditableVariables(ValriRexInstance trnFormInstance, BaseSlotHelper fixedSlotHelper, BasicParser parser, string lastPutSlot)
		{
			string acceptRules = trnFormInstance.TrnForm.GenerateAcceptRules();
			if (!string.IsNullOrEmpty(acceptRules))
			{
				if (lastPutSlot == string.Empty)
				{
					fixedSlotHelper.putSlot(new string[1] { "//+ ValriRex.EditableVariables.Fixed" },
					 new string[1] { @"//-" },
					 acceptRules,
					 parser.Length,
					 parser);
				}
				else
				{
					fixedSlotHelper.putSlotAfter(new string[1] { "//+ ValriRex.EditableVariables.Fixed" },
					 new string[1] { @"//-" },
					 acceptRules,
					 new string[1] { lastPutSlot },
					 new string[1] { @"//-" },
					 parser);
				}
				lastPutSlot = "//+ ValriRex.EditableVariables.Fixed";
			}
			else
			{
				parser.DeleteBlock(new string[1] { "//+ ValriRex.EditableVariables.Fixed" },
				new string[1] { @"//-" });
			}

			return lastPutSlot;
		}

		/// <summary>
		/// The GenerateGridRowSettingsSlot property decides the slot marker in the rules source:
		/// true renames the plain marker to the .Fixed form, false renames it back. Content is
		/// regenerated only when the property is true; an empty result deletes the .Fixed block,
		/// otherwise a [web] block is placed at the end of the parser text and becomes lastPutSlot.
		/// </summary>
		private static string UpdateGridRowSettingsRules(ValriRexInstance trnFormInstance, Transaction trn, BaseSlotHelper fixedSlotHelper, BasicParser parser, string lastPutSlot)
		{
			if ((bool)trn.GetPropertyValue("GenerateGridRowSettingsSlot"))
			{
				trn.Rules.Source = trn.Rules.Source.Replace("//+ K2BES.GridRowsSettings", "//+ K2BES.GridRowsSettings.Fixed");
			}
			else
			{
				trn.Rules.Source = trn.Rules.Source.Replace("//+ K2BES.GridRowsSettings.Fixed", "//+ K2BES.GridRowsSettings");
			}

			if ((bool)trn.GetPropertyValue("GenerateGridRowSettingsSlot"))
			{
				string gridRowSettingsContent = trnFormInstance.TrnForm.GenrarateGridRowsSettingsContentSlot(PatternInstance.Get(trnFormInstance.ParentObject, ValriRexPattern.Id));
				if (string.IsNullOrEmpty(gridRowSettingsContent))
				{
					parser.DeleteBlock(new string[1] { "//+ K2BES.GridRowsSettings.Fixed" },
						new string[1] { @"//-" });
				}
				else
				{
					StringBuilder gridRowSettingsRulesActivated = new StringBuilder();
					gridRowSettingsRulesActivated.AppendLine(@"[web]");
					gridRowSettingsRulesActivated.AppendLine(@"{");
					gridRowSettingsRulesActivated.AppendLine(gridRowSettingsContent.Indent(1));
					gridRowSettingsRulesActivated.Append(@"}");
					fixedSlotHelper.putSlot(new string[1] { "//+ K2BES.GridRowsSettings.Fixed" },
						new string[1] { @"//-" },
						gridRowSettingsRulesActivated.ToString(),
						parser.Length,
						parser);
					lastPutSlot = "//+ K2BES.GridRowsSettings.Fixed";
				}
			}

			return lastPutSlot;
		}

		/// <summary>
		/// Returns the existing variable with that name or creates and registers a new one, so
		/// calling it twice with the same name never adds a duplicate.
		/// </summary>
		static Variable AddVariable(Transaction transaction, string name)
		{
			Variable variable = transaction.Variables.GetVariable(name);
			if (variable == null)
			{
				variable = new Variable(transaction.Variables);
				variable.Name = name;
				transaction.Variables.Variables.Add(variable);
			}
			return variable;
		}

		/// <summary>
		/// Variable generation order. HttpRequest is added when the form has any required control
		/// or activity logging is set to UserAndClientInformation.
		/// </summary>
		internal static void UpdateVariables(ValriRexInstance trnFormInstance, Transaction trn, bool isGeneratingResponsive)
		{
			GenerateContextHelpVariables(trnFormInstance, trn);

			if (trnFormInstance.TrnForm.GetRequiredControls().Any() || ActivityLogProperties.ActivityLogValue(trn) == ActivityLogValue.UserAndClientInformation)
			{
				VariableDefinition.Add(trn.Variables, StandardVariables.HttpRequest);
			}

			GenerateConfirmUserControlVariables(trnFormInstance, trn);

			GenerateInstanceVariables(trnFormInstance, trn);

			GenerateBusinessComponentVariables(trnFormInstance, trn);

			GeneratePopOverVariables(trnFormInstance, trn);

			GenerateExtendedControlTypesVariables(trnFormInstance, trn);

			GeneratePillVariables(trnFormInstance, trn);
		}

		/// <summary>
		/// Union of the shared auxiliary pill definitions and each data item's own definitions;
		/// definitions that compare equal are added once.
		/// </summary>
		private static void GeneratePillVariables(ValriRexInstance trnFormInstance, Transaction trn)
		{
			foreach (VariableDefinition varDef in DataItemWithPillsHelper
														.GetAuxPillDefinitionVariablesForTransaction(trn.Model)
														.Union(
														trnFormInstance
														.TrnForm
														.GetDataItemsWithPills()
														.SelectMany(
															idip => DataItemWithPillsHelper.GetPillDefinitionVariables(idip, trn.Model))
														)
											)
			{
				varDef.AddTo(trn.Variables);
			}
		}

		/// <summary>
		/// Adds value variables for items using one of four extended control types, modal window
		/// variables when any item offers the create-item option, and each attribute's and
		/// form-section variable's own DefineVariables results.
		/// </summary>
		private static void GenerateExtendedControlTypesVariables(ValriRexInstance trnFormInstance, Transaction trn)
		{
			VariablesPart transactionVariables = trn.Variables;

			IEnumerable<IDataItemWithControlInfo> allElementsToCheck = GetDataItemInFormElements(trnFormInstance);
			foreach (VariableDefinition antVarDef in allElementsToCheck.Where(
														di =>
														di.ControlType == ControlType.LanviRaFromWorkVariableElement ||
														di.ControlType == ControlType.LanviRaEnumeratedDynamicComboElement ||
														di.ControlType == ControlType.LanviRaSimpleDynamicComboElement ||
														di.ControlType == ControlType.LanviRaWWDynamicComboElement
													)
													.SelectMany(i => LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(
																										   trnFormInstance.Model,
																										   i.GetControlInfo(),
																										   i.GetK2BDynamicComboValueVariableName(),
																										   i.GetK2BDynamicComboValuesVariableName(),
																										   i.GetK2BDynamicComboCategoryValueVariableName(),
																										   i.GetK2BDynamicComboSourceDataProviderItemVariableName(),
																										   i.GetDomainElementVariableName(),
																										   i.GetDataSourceFrom(),
																										   i.GetControlInfoItemCategory(),
																										   i.GetEnumeratedBasedOnDomain(),
																										   i.GetValuesDataProvider(),
																										   i.GetMatchCountVariableName(),
																										   i.GetIteratorVariableName())))
			{
				antVarDef.AddTo(transactionVariables);
			}

			if (trnFormInstance.GetDataItemInFormElements().Any(id => id.IsLanviRaControlWithCreateItemOption()))
			{
				IEnumerable<VariableDefinition> ModalWindowHelperVars = ModalWindowHelper.GetVariableDefinitions(trnFormInstance.Model);
				foreach (VariableDefinition antVarDef in ModalWindowHelperVars)
				{
					antVarDef.AddTo(transactionVariables);
				}
			}

			foreach (VariableDefinition attributeEditableVarDef in
				trnFormInstance.AllAttributes().SelectMany(
					a => a.DefineVariables())
			)
			{
				attributeEditableVarDef.AddTo(transactionVariables);
			}

			foreach (VariableDefinition variableVarDef in
				trnFormInstance.TrnForm.GetAllVariablesInFormSection().SelectMany(
					a => a.DefineVariables())
			)
			{
				variableVarDef.AddTo(transactionVariables);
			}
		}

		/// <summary>
		/// Attributes and form-section variables as one sequence; Union drops entries that compare
		/// equal.
		/// </summary>
		private static IEnumerable<IDataItemWithControlInfo> GetDataItemInFormElements(ValriRexInstance trnFormInstance)
		{
			return trnFormInstance.AllAttributes()
								  .Cast<IDataItemWithControlInfo>()
								  .Union(trnFormInstance.TrnForm.GetAllVariablesInFormSection());
		}

		private static void GenerateBusinessComponentVariables(ValriRexInstance trnFormInstance, Transaction trn)
		{
			foreach (AttributesInFormSectionElement attsWithBC in
					trnFormInstance.TrnForm.Attributes.Where((AttributesInFormSectionElement atts) =>
						atts.BusinessComponent != null))
			{
				DefineBusinessComponentVariable(trn, attsWithBC);
			}
		}

		/// <summary>
		/// Returns the transaction name, with its module appended for non-root modules; example: a
		/// transaction "Customer" in module "Sales" gives "Customer, Sales".
		/// </summary>
		private static string GetBusinessComponentNameToDefineVariable(Transaction basedOn)
		{
			if (basedOn.Module.IsRoot)
			{
				return basedOn.Name;
			}
			else
			{
				return basedOn.Name + ", " + basedOn.Module.Name;
			}
		}

		/// <summary>
		/// Either branch calls AddVariable, which returns a new or existing variable, and then sets
		/// its ATTCUSTOMTYPE to the business component type, so the type is refreshed on every run.
		/// </summary>
		private static void DefineBusinessComponentVariable(Transaction trn, AttributesInFormSectionElement attsWithBC)
		{
			if (trn.Variables.GetVariable(attsWithBC.GetBusinessComponentVariableName()) == null)
			{
				AddVariable(trn, attsWithBC.GetBusinessComponentVariableName()).SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(attsWithBC.BusinessComponent, eDBType.GX_NONE_NOGEN));
			}
			else
			{
				AddVariable(trn, attsWithBC.GetBusinessComponentVariableName()).SetPropertyValue("ATTCUSTOMTYPE", AttCustomType.CreateFromObject(attsWithBC.BusinessComponent, eDBType.GX_NONE_NOGEN));
			}
		}

		private static void GenerateInstanceVariables(ValriRexInstance trnFormInstance, Transaction trn)
		{
			foreach (IBaseItem elem in GetInstanceVariables(trnFormInstance))
			{
				DefineInstanceVariable(trn, elem);
			}
		}

		/// <summary>
		/// When the contextual help control is needed, ControlsList and ControlsListItem are
		/// obtained through AddVariable and retyped to K2BControlsList and its item type on every
		/// run, whether or not they already existed.
		/// </summary>
		private static void GenerateContextHelpVariables(ValriRexInstance trnFormInstance, Transaction trn)
		{
			if (trnFormInstance.TrnForm.ShouldGenerateContextualHelpUserControl(trnFormInstance.IsGeneratingResponsive))
			{
				Variable variableControlsList = trn.Variables.GetVariable("ControlsList");
				if (variableControlsList == null)
				{
					variableControlsList = AddVariable(trn, "ControlsList");
					DataType.ParseInto(trn.Model, "K2BControlsList", variableControlsList);
				}
				else
				{
					variableControlsList = AddVariable(trn, "ControlsList");
					DataType.ParseInto(trn.Model, "K2BControlsList", variableControlsList);
				}

				//Créatin of the variables ControlsListItem
				Variable variableControlsListItem = trn.Variables.GetVariable("ControlsListItem");
				if (variableControlsListItem == null)
				{
					variableControlsListItem = AddVariable(trn, "ControlsListItem");
					DataType.ParseInto(trn.Model, "K2BControlsList.ControlsListItem", variableControlsListItem);
				}
				else
				{
					variableControlsListItem = AddVariable(trn, "ControlsListItem");
					DataType.ParseInto(trn.Model, "K2BControlsList.ControlsListItem", variableControlsListItem);
				}
			}
		}

		/// <summary>
		/// Creates the popover collection variable, one numbered item variable per direct element
		/// starting at 1 in the same order as UpdateAutoPopOverRules uses, and the selected URL
		/// variable based on the URL domain.
		/// </summary>
		private static void GeneratePopOverVariables(ValriRexInstance trnFormInstance, Transaction trn)
		{
			if (PopOverHelper.ShouldGeneratePlainPopOversControls(trnFormInstance.TrnForm))
			{

				VariableDefinitionHelper.AddVariableWithSDT(trn
															, trnFormInstance.TrnForm.PopOverControlsSDT
															, SDT.Get(trnFormInstance.TrnForm.Instance.Model, new QualifiedName("K2BPopOver"))
															, null);

				int countRules = 1;
				foreach (IPopOverNode popOverElement in trnFormInstance.TrnForm.GetPopOverDirectElements())
				{
					VariableDefinitionHelper.AddVariableWithSDT(trn
								, trnFormInstance.TrnForm.PopOverControlsSDTITem + countRules.ToString().Trim()
								, SDT.Get(trnFormInstance.TrnForm.Instance.Model, new QualifiedName("K2BPopOver"))
								, "K2BPopOverItem");

					countRules++;
				}

				VariableDefinitionHelper.AddBasedOnVariable(trn, trnFormInstance.TrnForm.PopOverSelectedUrl, GenexusType.DomainUrlObject(trnFormInstance.TrnForm.Instance.Model));
			}
		}

		/// <summary>
		/// Confirmation variables are created only when missing; existing ones keep their type and
		/// length. ConfirmationSubId is Character(20). ConfirmMessage is Character of the longest
		/// confirm message text, at least 20. Example: messages of length 12 and 35 give 35; no
		/// confirm messages give 20.
		/// </summary>
		private static void GenerateConfirmUserControlVariables(ValriRexInstance trnFormInstance, Transaction trn)
		{
			if (trnFormInstance.TrnForm.ShouldGenerateConfirmDialog())
			{
				if (trn.Variables.GetVariable("ConfirmationSubId") == null)
				{
					Variable variableConfirmId = AddVariable(trn, "ConfirmationSubId");
					variableConfirmId.Type = eDBType.CHARACTER;
					variableConfirmId.Length = 20;
				}

				if (trn.Variables.GetVariable("ConfirmMessage") == null)
				{
					Variable variableConfirmMessage = AddVariable(trn, "ConfirmMessage");
					variableConfirmMessage.Type = eDBType.CHARACTER;
					variableConfirmMessage.Length = Math.Max(20, trnFormInstance.TrnForm.GetAllActions()
						.Where(a => a.Confirm && a.ConfirmMessage != null)
						.Select(a => a.ConfirmMessage.Length)
						.DefaultIfEmpty(0)
						.Max());
				}
			}
		}

		/// <summary>
		/// Gets or creates the variable named by the item's id, then bases it on a Domain when
		/// GetTypeInfo returns one, otherwise on the value cast to Attribute. Variable elements
		/// also copy their IsCollection flag.
		/// </summary>
		private static void DefineInstanceVariable(Transaction trn, IBaseItem var)
		{
			Variable variable = trn.Variables.GetVariable(var.GetId());

			if (variable == null)
			{
				variable = AddVariable(trn, var.GetId());
				if (var.GetTypeInfo() is Artech.Genexus.Common.Objects.Domain)
				{
					variable.DomainBasedOn = (Artech.Genexus.Common.Objects.Domain)var.GetTypeInfo();
				}
				else
				{
					variable.AttributeBasedOn = (Artech.Genexus.Common.Objects.Attribute)var.GetTypeInfo();
				}
			}
			else
			{
				variable = AddVariable(trn, var.GetId());
				if (var.GetTypeInfo() is Artech.Genexus.Common.Objects.Domain)
				{
					variable.DomainBasedOn = (Artech.Genexus.Common.Objects.Domain)var.GetTypeInfo();
				}
				else
				{
					variable.AttributeBasedOn = (Artech.Genexus.Common.Objects.Attribute)var.GetTypeInfo();
				}
			}

			if (var is BaseVariableElement variableElem)
			{
				variable.IsCollection = variableElem.IsCollection;
			}
		}

		/// <summary>
		/// Gathers the variables of attribute sections, grids and form sections into one list. An
		/// item listed more than once is defined again; AddVariable then returns the existing
		/// variable.
		/// </summary>
		private static List<IBaseItem> GetInstanceVariables(ValriRexInstance instance)
		{
			List<IBaseItem> result = new List<IBaseItem>();

			foreach (AttributesInFormSectionElement atts in instance.TrnForm.Attributes)
			{
				foreach (CommonVariableInFormSection variable in atts.GetVariables())
				{
					result.Add(variable);
				}
			}

			foreach (VariableElement gridVar in instance.TrnForm.GetAllGridVariables())
			{
				result.Add(gridVar);
			}

			foreach (CommonVariableInFormSection variableFS in instance.TrnForm.GetAllVariablesInFormSection())
			{
				result.Add(variableFS);
			}

			return result;
		}

		/// <summary>
		/// Collects variables depth-first: this level's attribute sections, then its grid levels,
		/// then each nested free style level recursively.
		/// </summary>
		private static List<IBaseItem> GetInstanceVariables(LevelFreeStyleElement levelFreeStyle)
		{
			List<IBaseItem> result = new List<IBaseItem>();

			foreach (AttributesInFormSectionElement atts in levelFreeStyle.Attributes)
			{
				foreach (CommonVariableInFormSection variable in atts.GetVariables())
				{
					result.Add(variable);
				}
			}

			foreach (LevelGridElement gridLevel in levelFreeStyle.LevelGrids)
			{
				foreach (VariableElement gridVar in gridLevel.Attributes.Variables)
				{
					result.Add(gridVar);
				}
			}

			foreach (LevelFreeStyleElement subLevelFreeStyle in levelFreeStyle.LevelFreeStyles)
			{
				result.AddRange(GetInstanceVariables(subLevelFreeStyle));
			}

			return result;
		}

		/// <summary>
		/// The theme is touched only when the SetObjectTheme general setting is true. The instance
		/// theme wins; otherwise the general settings theme is read from the responsive property
		/// name or "Theme", and a missing value resets the transaction theme property.
		/// </summary>
		private static void UpdateProperties(ValriRexInstance instance, ValriRexSettings settings, Transaction trn, SELDAZOGeneralSettings generalSettings)
		{
			if (generalSettings.GetPropertyValue<bool>("SetObjectTheme"))
			{
				if (instance.Theme != null)
				{
					LanviRa.Utils.PropertiesDefinition.ThemeProperty.Instance.SetValue(trn, new ThemeWebReference(instance.Theme.Key));
				}
				else
				{
					string configurationProperty = instance.IsGeneratingResponsive ? LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name : "Theme";

					var value = generalSettings.GetPropertyValue<KBObjectReference>(configurationProperty);
					if (value != null)
					{
						LanviRa.Utils.PropertiesDefinition.ThemeProperty.Instance.SetValue(trn, new ThemeWebReference(value.EntityKey));
					}
					else
					{
						LanviRa.Utils.PropertiesDefinition.ThemeProperty.Instance.Reset(trn);
					}
				}
			}
		}
	}
}
