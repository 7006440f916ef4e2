/*
 * Fills the named sections of a prompt's layout form with generated HTML. A single shared helper,
 * obtained through GetInstance, receives the prompt as an IReplaceObjectLayoutObject and casts it
 * to PromptElement. ReplaceFirstChildContent builds each section's markup with a private content
 * method and passes it to the base class AddXmlNode, together with a lower-case and an upper-case
 * div XPath query. The conditional confirm block is handled last by its own routine, which can
 * append content to the document root when its container div is absent. The Has* overrides report
 * which optional sections the prompt needs, and RemoveSlotsBasedOnObjectLogic drops the filter
 * block from the parser text when no filters are visible.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils.Helpers;

namespace GarmeLin.RaltaVio.Helpers.ObjectLayout
{
	/// <summary>
	/// Holds no per-call state besides the shared instance, so every result depends only on the
	/// arguments passed to each override.
	/// </summary>
	public class PromptObjectLayoutHelper : BaseObjectLayoutHelper
	{
		#region attributes

		/// <summary>
		/// These values match the div ids written into the XPath strings of
		/// ReplaceFirstChildContent, but those strings are literals rather than references to these
		/// constants, so editing a constant does not change the queries.
		/// </summary>
		public const string ActionsLeftSection = "SELDAZOSectionActionsLeftContainer";
		public const string ActionsRightSection = "SELDAZOSectionActionsRightContainer";
		public const string ActionsTopSection = "SELDAZOSectionActionsTopContainer";
		public const string ActionsBottomSection = "SELDAZOSectionActionsBottomContainer";
		public const string FormSectionTopSection = "SELDAZOSectionFormSectionTopContainer";
		public const string FormSectionBottomSection = "SELDAZOSectionFormSectionBottomContainer";
		public const string FormSectionRightSection = "SELDAZOSectionFormSectionRightContainer";
		public const string FormSectionLeftSection = "SELDAZOSectionFormSectionLeftContainer";
		public const string HiddenItemsSection = "SELDAZOSectionHiddenItemsContainer";
		public const string ErrorViewerSection = "SELDAZOSectionErrorViewerContainer";
		public const string GridSection = "SELDAZOSectionGridContainer";
		public const string FiltersSection = "SELDAZOSectionFiltersContainer";
		public const string OrderBySection = "SELDAZOSectionOrderedByContainer";
		public const string PagingPageCountSection = "SELDAZOSectionPagingPageCountContainer";
		public const string PagingRightSection = "SELDAZOSectionPagingRightContainer";
		public const string PagingLeftSection = "SELDAZOSectionPagingLeftContainer";
		public const string PgmDescriptionSection = "SELDAZOSectionPgmDescriptionContainer";
		public const string FirstRowFixedDataSection = "SELDAZOSectionFirstRowFixedDataContainer";
		public const string BottomFixedDataSection = "SELDAZOSectionBottomFixedDataContainer";

		/// <summary>
		/// Lists each of the nineteen constants above exactly once; the runtime columns manager and
		/// conditional confirm container ids used further down are not part of it.
		/// </summary>
		public static readonly string[] sections = { BottomFixedDataSection, FirstRowFixedDataSection, PgmDescriptionSection, PagingLeftSection, PagingRightSection, PagingPageCountSection, OrderBySection, FiltersSection, GridSection, ErrorViewerSection, ActionsTopSection, ActionsBottomSection, ActionsLeftSection, ActionsRightSection, FormSectionTopSection, FormSectionBottomSection, FormSectionRightSection, FormSectionLeftSection, HiddenItemsSection };

		/// <summary>
		/// Stays null until the first GetInstance call creates it.
		/// </summary>
		private static PromptObjectLayoutHelper _promptObjectLayoutHelper;

		#endregion

		#region constructors
		/// <summary>
		/// Private so that instances can only come from GetInstance.
		/// </summary>
		private PromptObjectLayoutHelper()
		{
		}

		/// <summary>
		/// The first call creates the helper and every later call returns that same object, because
		/// the field is only assigned while it is still null.
		/// </summary>
		public static PromptObjectLayoutHelper GetInstance()
		{
			if (_promptObjectLayoutHelper == null)
			{
				_promptObjectLayoutHelper = new PromptObjectLayoutHelper();
			}
			return _promptObjectLayoutHelper;
		}
		#endregion

		#region IObjectLayoutSectionHelper Members

		/// <summary>
		/// This method determines whether the layout element is an old grid or a new grid. 
		/// </summary>
		public override bool IsGridLayout()
		{
			// Prompts always report the grid kind of layout, whatever object is being processed.
			return true;
		}

		public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
		{
			// An argument that is not a PromptElement becomes null through the as cast, so the
			// following call throws NullReferenceException.
			return (iReplaceOLObject as PromptElement).GetLayoutObject();
		}

		public override GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
		{
			// The cast throws for any instance that is not a RaltaVioInstance. Settings are
			// checked in order. The first one without a layout object throws, even if a later one
			// would match. Null is returned when no key matches.
			foreach (SettingsPromptRulesLayoutElement promptLayout in ((RaltaVioInstance)instance).Settings.Layout.PromptLayouts)
			{
				if (promptLayout.LayoutObject == null)
				{
					throw new Artech.Packages.Patterns.PatternApplicationException(Messages.PromptLayoutObjectNotFoundExceptionMessage);
				}

				// Matching compares the key of the layout's web panel with the key of each
				// setting's layout object, so two settings pointing at the same panel resolve to
				// the first one.
				if (layout.Layout.Key == promptLayout.LayoutObject.Key)
				{
					return promptLayout;
				}
			}

			return null;
		}

		protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, LayoutObject layout)
		{
			// The same web panel is passed to every AddXmlNode call below and to the conditional
			// confirm update.
			Artech.Genexus.Common.Objects.WebPanel workingObject = layout.Layout;
			// Every content method below dereferences this value, so a replaceWebFormObject that
			// is not a PromptElement fails on the first section.
			PromptElement promptElement = replaceWebFormObject as PromptElement;

			// Adds PgmDescriptor table content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionPgmDescriptionContainer\"]", "//DIV[@id=\"SELDAZOSectionPgmDescriptionContainer\"]", PgmDescriptionContent(promptElement), workingObject);

			// Adds FirstRowFixedData table content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionFirstRowFixedDataContainer\"]", "//DIV[@id=\"SELDAZOSectionFirstRowFixedDataContainer\"]", FirstRowFixedDataContent(promptElement), workingObject);

			// Adds BottomFixedData table content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionBottomFixedDataContainer\"]", "//DIV[@id=\"SELDAZOSectionBottomFixedDataContainer\"]", BottomFixedDataContent(promptElement), workingObject);

			// Adds ErrorViewer content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionErrorViewerContainer\"]", "//DIV[@id=\"SELDAZOSectionErrorViewerContainer\"]", ErrorViewerContent(promptElement), workingObject);

			// Adds Grid content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionGridContainer\"]", "//DIV[@id=\"SELDAZOSectionGridContainer\"]", GridContent(promptElement), workingObject);

			// Adds Filter content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionFiltersContainer\"]", "//DIV[@id=\"SELDAZOSectionFiltersContainer\"]", FilterContent(promptElement, ItemInForm.GetItemInForm), workingObject);

			// Adds OrderBy content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionOrderedByContainer\"]", "//DIV[@id=\"SELDAZOSectionOrderedByContainer\"]", OrderByContent(promptElement), workingObject);

			// Adds Paging page count content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionPagingPageCountContainer\"]", "//DIV[@id=\"SELDAZOSectionPagingPageCountContainer\"]", PagingCaptionContent(promptElement), workingObject);

			// Adds Paging Bottom Right Table content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionPagingRightContainer\"]", "//DIV[@id=\"SELDAZOSectionPagingRightContainer\"]", PagingRightContent(promptElement), workingObject);

			// Adds Paging Bottom Left Table content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionPagingLeftContainer\"]", "//DIV[@id=\"SELDAZOSectionPagingLeftContainer\"]", PagingLeftContent(promptElement), workingObject);

			// Adds HiddenBottomItems content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionHiddenItemsContainer\"]", "//DIV[@id=\"SELDAZOSectionHiddenItemsContainer\"]", HiddenBottomItemsContent(promptElement), workingObject);

			// Adds ActionsLeft content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionActionsLeftContainer\"]", "//DIV[@id=\"SELDAZOSectionActionsLeftContainer\"]", ActionsLeftContent(promptElement), workingObject);

			// Adds ActionsTop content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionActionsTopContainer\"]", "//DIV[@id=\"SELDAZOSectionActionsTopContainer\"]", ActionsTopContent(promptElement), workingObject);

			// Adds ActionsRight content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionActionsRightContainer\"]", "//DIV[@id=\"SELDAZOSectionActionsRightContainer\"]", ActionsRightContent(promptElement), workingObject);

			// Adds ActionsBottom content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionActionsBottomContainer\"]", "//DIV[@id=\"SELDAZOSectionActionsBottomContainer\"]", ActionsBottomContent(promptElement), workingObject);

			// Adds FormSectionTop content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionFormSectionTopContainer\"]", "//DIV[@id=\"SELDAZOSectionFormSectionTopContainer\"]", FormSectionContent(promptElement, "Top", ItemInForm.GetItemInForm), workingObject);

			// Adds FormSectionBottom content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionFormSectionBottomContainer\"]", "//DIV[@id=\"SELDAZOSectionFormSectionBottomContainer\"]", FormSectionContent(promptElement, "Bottom", ItemInForm.GetItemInForm), workingObject);

			// Adds FormSectionLeft content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionFormSectionLeftContainer\"]", "//DIV[@id=\"SELDAZOSectionFormSectionLeftContainer\"]", FormSectionContent(promptElement, "Left", ItemInForm.GetItemInForm), workingObject);

			// Adds FormSectionRight content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionFormSectionRightContainer\"]", "//DIV[@id=\"SELDAZOSectionFormSectionRightContainer\"]", FormSectionContent(promptElement, "Right", ItemInForm.GetItemInForm), workingObject);

			//Adds the RuntimeColumnsManager section content
			AddXmlNode(xmlDocumentForm, "//div[@id=\"SELDAZOSectionRuntimeColumnsManagerContainer\"]", "//DIV[@id=\"SELDAZOSectionRuntimeColumnsManagerContainer\"]", RuntimeColumnsManagerContent(promptElement), workingObject);

			// Runs after all sections are filled because, unlike them, it may append a new node at
			// the end of the document root.
			UpdateConditionalConfirm(instance, xmlDocumentForm, workingObject, promptElement);
		}

		/// <summary>
		/// Three outcomes: non-empty content with an existing container fills that container;
		/// non-empty content without a container logs a warning and appends the content to the
		/// root; empty content goes through AddXmlNodeOrRemoveIfEmpty with an empty string.
		/// </summary>
		private void UpdateConditionalConfirm(IK2BInstance instance, XmlDocument xmlDocumentForm, Artech.Genexus.Common.Objects.WebPanel layoutObject, PromptElement promptElement)
		{
			// Empty whenever the prompt has no actions or none of them is a confirm action; see
			// ConditionalConfirmContent.
			String conditionalConfirm = ConditionalConfirmContent(instance, promptElement);

			if (!string.IsNullOrEmpty(conditionalConfirm))
			{
				//Check for container
				XmlNode htmlNode = xmlDocumentForm.SelectSingleNode("//div[@id=\"SELDAZOSection_ConditionalConfirm\"]");
				// The lower-case div query is tried first and the upper-case DIV query only when
				// it finds nothing, the same pair of spellings passed to AddXmlNode elsewhere.
				if (htmlNode == null)
					htmlNode = xmlDocumentForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]");

				if (htmlNode != null)
				{
					// Builds the content a second time with another ConditionalConfirmContent call
					// instead of passing the conditionalConfirm string already held.
					AddXmlNodeOrRemoveIfEmpty(xmlDocumentForm, "//div[@id=\"SELDAZOSection_ConditionalConfirm\"]", "//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", ConditionalConfirmContent(instance, promptElement), layoutObject);
				}
				else
				{
					// If "SELDAZOSection_ConditionalConfirm" do not existe in myWebPanel, inform the system
					OutputMessages messages = new OutputMessages();
					// The warning names the web panel, so the output shows which layout object
					// lacks the container.
					messages.Add(new OutputError(string.Format(Messages.LayoutElementDoesNotContainConditionalConfirm, layoutObject.Name), MessageLevel.Warning, new UrlPosition("http://help.example/wiki/hwikibypageid?20957", Messages.HowToSolveThisProblem)));
					// The warning is written and processing continues with the fallback below.
					CommonServices.Output.AddAll(messages, false);

					//Add XML
					XmlElement root = xmlDocumentForm.DocumentElement;
					XmlDocument xmlDocFactory = new XmlDocument();
					// LoadXml throws XmlException unless the generated content is well-formed XML
					// with a single root element.
					xmlDocFactory.LoadXml(conditionalConfirm);
					// ImportNode is required because the parsed node belongs to xmlDocFactory, and
					// XmlNode.AppendChild throws ArgumentException for a node created by another
					// document.
					XmlNode docFactoryNode = xmlDocumentForm.ImportNode(xmlDocFactory.DocumentElement, true);

					// The imported block ends up as the last child of the root element, outside
					// any section container.
					root.AppendChild(docFactoryNode);
				}
			}
			else
			{
				// Reached only with an empty string, which lets the base helper handle the empty
				// case for the container.
				AddXmlNodeOrRemoveIfEmpty(xmlDocumentForm, "//div[@id=\"SELDAZOSection_ConditionalConfirm\"]", "//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", conditionalConfirm, layoutObject);
			}
		}

		private string ConditionalConfirmContent(IK2BInstance esInstance, PromptElement promptElement)
		{
			// Starts empty, so the method returns an empty string unless the confirm branch
			// appends to it.
			StringBuilder conditionalConfirm = new StringBuilder();

			// The null check comes first so that HasConfirmAction is only called on an existing
			// Actions object.
			if (promptElement.Actions != null && promptElement.Actions.HasConfirmAction())
			{
				// The builder is passed by ref and the confirm markup is built into it from the
				// instance model.
				CommonActions.FormConfirmActions(esInstance.Model, ref conditionalConfirm);
			}

			return conditionalConfirm.ToString();
		}

		private string RuntimeColumnsManagerContent(PromptElement promptElement)
		{
			// Unlike most content methods, this one has no null guard and relies on the prompt
			// itself to produce the HTML.
			return promptElement.RuntimeColumnsManagerHtmlCode();
		}

		/// <summary>
		/// layout is one of the position names "Top", "Bottom", "Left" or "Right" passed by
		/// ReplaceFirstChildContent; a prompt without a form section yields an empty string for
		/// each.
		/// </summary>
		private string FormSectionContent(PromptElement promptElement, String layout, ItemInForm itemInForm)
		{
			if (promptElement.FormSection != null)
			{
				return promptElement.FormSection.ToHtml(layout, itemInForm);
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// This and the three actions methods below share one pattern: no Actions object gives an
		/// empty string, otherwise the position-specific ToHtml call supplies the markup.
		/// </summary>
		private string ActionsRightContent(PromptElement promptElement)
		{
			if (promptElement.Actions != null)
			{
				return promptElement.Actions.ToHtmlActionsRight();
			}
			else
			{
				return string.Empty;
			}
		}

		private string ActionsLeftContent(PromptElement promptElement)
		{
			if (promptElement.Actions != null)
			{
				return promptElement.Actions.ToHtmlActionsLeft();
			}
			else
			{
				return string.Empty;
			}
		}

		private string ActionsBottomContent(PromptElement promptElement)
		{
			if (promptElement.Actions != null)
			{
				return promptElement.Actions.ToHtmlActionsBottom();
			}
			else
			{
				return string.Empty;
			}
		}

		private string ActionsTopContent(PromptElement promptElement)
		{
			if (promptElement.Actions != null)
			{
				return promptElement.Actions.ToHtmlActionsTop();
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// No Orders object gives an empty string for the ordered-by container.
		/// </summary>
		private string OrderByContent(PromptElement promptElement)
		{
			if (promptElement.Orders != null)
			{
				return promptElement.Orders.ToHtml();
			}
			else
			{
				return string.Empty;
			}
		}

		private string PgmDescriptionContent(PromptElement promptElement)
		{
			// The text block takes its caption from the prompt title in the theme settings, with
			// an empty string as the last argument.
			return WebForm.TextBlock("PgmDescriptorTextBlock", promptElement.Instance.Settings.Theme.Prompt.Title, string.Empty);
		}

		/// <summary>
		/// The "_FixedDataPrompt" suffix passed here is the same one BottomFixedDataContent passes,
		/// so both fixed data renderings use one suffix.
		/// </summary>
		private string FirstRowFixedDataContent(PromptElement promptElement)
		{
			if (promptElement.FixedData != null)
			{
				return promptElement.FixedData.ToHtmlFirstRow(true, "_FixedDataPrompt");
			}
			else
			{
				return string.Empty;
			}
		}

		private string BottomFixedDataContent(PromptElement promptElement)
		{
			if (promptElement.FixedData != null)
			{
				// The bottom part renders through an AttAsVarItemInForm built with the shared
				// suffix rather than through the first-row call above.
				return promptElement.FixedData.ToHtml(AttAsVarItemInForm.GetAttAsVarItemInForm("_FixedDataPrompt"));
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Wraps the hidden items in a one-cell table; the table and cell are emitted even when
		/// FormHiddenBottomItems appends nothing.
		/// </summary>
		private string HiddenBottomItemsContent(PromptElement promptElement)
		{
			StringBuilder hiddenItems = new StringBuilder();
			hiddenItems.Append(WebForm.BeginTable("SELDAZOTableHiddenItemsContainer", string.Empty, 0, 0));
			hiddenItems.Append("<TR><TD>");

			// Appends directly into the shared builder, which is why the opening and closing tags
			// are written around this call.
			promptElement.FormHiddenBottomItems(hiddenItems);

			hiddenItems.Append("</TD></TR>");
			hiddenItems.Append(WebForm.EndTable());
			return hiddenItems.ToString();
		}

		private string ErrorViewerContent(PromptElement promptElement)
		{
			SettingsPromptThemeElement settingsPromptThemeElement = promptElement.Instance.Settings.Theme.Prompt;
			// The error viewer settings come from the prompt theme, the same theme element used
			// for the title.
			return WebForm.ErrorViewer("SELDAZOErrorViewer", settingsPromptThemeElement.ErrorViewer);
		}

		/// <summary>
		/// The item rendering strategy is supplied by the caller; ReplaceFirstChildContent passes
		/// ItemInForm.GetItemInForm.
		/// </summary>
		private string FilterContent(PromptElement promptElement, ItemInForm itemInForm)
		{
			if (promptElement.Filter != null)
			{
				return promptElement.Filter.ToHtml(itemInForm);
			}
			else
			{
				return string.Empty;
			}
		}

		private string GridContent(PromptElement promptElement)
		{
			// Attributes is used without a null check, so a prompt always needs it for the grid
			// section.
			return promptElement.Attributes.ToHtml(false, false);
		}

		/// <summary>
		/// Each of the three paging methods asks the prompt for its grid generation helper and
		/// returns one part of the paging markup.
		/// </summary>
		private string PagingCaptionContent(PromptElement promptElement)
		{
			return promptElement.GetGridGenerationHelper().ToHtmlPagingCaption();
		}

		private string PagingLeftContent(PromptElement promptElement)
		{
			return promptElement.GetGridGenerationHelper().ToHtmlPagingLeft();
		}

		private string PagingRightContent(PromptElement promptElement)
		{
			return promptElement.GetGridGenerationHelper().ToHtmlPagingRight();
		}

		public override bool HasFilters(IReplaceObjectLayoutObject replaceWebFormObject)
		{
			PromptElement promptElement = replaceWebFormObject as PromptElement;
			// Requires visible detailed filters, a narrower test than the HasVisibleFilters check
			// that RemoveSlotsBasedOnObjectLogic uses to keep the filter block.
			return promptElement.Filter != null && promptElement.Filter.HasVisibleDetailedFilters;
		}

		public override bool HasUserPaging(IReplaceObjectLayoutObject replaceWebFormObject)
		{
			// Calls the same helper method with the same argument as HasUserPagingCaption, so the
			// two overrides always agree.
			return (replaceWebFormObject as PromptElement).GetGridGenerationHelper().ShouldGeneratePaging(false);
		}

		public override bool HasUserPagingCaption(IReplaceObjectLayoutObject replaceWebFormObject)
		{
			return (replaceWebFormObject as PromptElement).GetGridGenerationHelper().ShouldGeneratePaging(false);
		}

		public override bool HasFirstRowFixedData(IReplaceObjectLayoutObject replaceWebFormObject)
		{
			PromptElement promptElement = replaceWebFormObject as PromptElement;
			// Traced example: with five fixed data items and GetRemovingFirstRow returning three,
			// three is less than five so this is true, and HasBottomFixedData is true too since
			// three is greater than zero; a count of zero makes only this one true.
			return promptElement.FixedData != null && promptElement.FixedData.GetRemovingFirstRow().Count < promptElement.FixedData.Attributes.Items.Count;
		}

		public override bool HasBottomFixedData(IReplaceObjectLayoutObject replaceWebFormObject)
		{
			PromptElement promptElement = replaceWebFormObject as PromptElement;
			return promptElement.FixedData != null && promptElement.FixedData.GetRemovingFirstRow().Count > 0;
		}

		public override bool HasOrderByComboBox(IReplaceObjectLayoutObject replaceWebFormObject)
		{
			PromptElement promptElement = replaceWebFormObject as PromptElement;
			// Depends only on the orders needing a choice, whereas HasOrderByCombo also asks the
			// grid generation helper whether order by UI is generated.
			return promptElement.Orders != null && promptElement.Orders.NeedsChoice;
		}

		public override bool HasActions(IReplaceObjectLayoutObject replaceWebFormObject, String layout)
		{
			PromptElement promptElement = replaceWebFormObject as PromptElement;
			// layout is a position name passed by the caller and checked by the actions object.
			return promptElement.Actions != null && promptElement.Actions.HasActionInPosition(layout);
		}

		public override bool HasOrderByCombo(IReplaceObjectLayoutObject replaceWebFormObject)
		{
			// All three conditions must hold; the null check comes first so NeedsChoice is never
			// read from a missing Orders object.
			return (replaceWebFormObject as PromptElement).Orders != null && (replaceWebFormObject as PromptElement).Orders.NeedsChoice && (replaceWebFormObject as PromptElement).GetGridGenerationHelper().ShouldGenerateOrderByUI();
		}

		public override bool HasFormSection(IReplaceObjectLayoutObject replaceWebFormObject, String layout)
		{
			PromptElement promptElement = replaceWebFormObject as PromptElement;
			// Like HasActions, the answer is per position, so a form section may exist for some
			// positions and not others.
			return promptElement.FormSection != null && promptElement.FormSection.HasFormSection(layout);
		}

		#endregion
		#region IObjectLayoutHelper Members

		protected override void RemoveSlotsBasedOnObjectLogic(IReplaceObjectLayoutObject iReplaceOLObject, IK2BInstance instance, BasicParser parser)
		{
			// Filter is read without checking the cast result, so a non-PromptElement argument
			// throws here.
			PromptElement promptElement = iReplaceOLObject as PromptElement;

			//Filter section (filter conditio + filter attributes)
			if (promptElement.Filter == null || !promptElement.Filter.HasVisibleFilters)
			{
				//delete Filters section
				String startTag = "//+ If.Filters";
				String endTag = "//-";

				// The parser deletes every block that starts with the filter marker and ends with
				// the closing marker, removing the filter markup from the text it is processing.
				parser.DeleteBlocks(new String[] { startTag }, new String[] { endTag });
			}
		}

		#endregion
	}
}
