/*
 * Fills a grid object's layout template with generated HTML, one section at a time.
 * ReplaceFirstChildContent takes the WebPanel from the LayoutObject and checks the grid element's
 * actions against the layout. It then builds each section's markup from the object's grid element
 * and hands it to AddXmlNode with a lowercase and an uppercase div XPath. After the shared
 * sections it calls the subclass hook and then rewrites the filter title. The Has* predicates
 * report which slots the object can fill, and RemoveSlotsBasedOnObjectLogic deletes filter blocks
 * from the parsed template. The helper holds no fields, so everything it uses comes from the
 * arguments of each call.
 */
using System;
using GarmeLin.SELDAZO.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using Artech.Genexus.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using System.Text;
using System.Xml;
using Artech.Common.Location;
using Artech.Architecture.Common.Services;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common.CommonElements;
using LanviRa.Utils.Helpers;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
	/// <summary>
	/// Base layout helper for grid-based objects. Subclasses add their own sections through
	/// ReplaceSecondChildContent, which runs after every shared section has been filled.
	/// </summary>
	public abstract class GridObjectObjectLayoutHelper : BaseObjectLayoutHelper
	{

		public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
		{
            // The layout comes from the grid element, whereas GeneralObjectLayoutHelper reads it
            // from the tabular element. An object that is not a BaseGridObject makes the cast
            // yield null, and the member access then throws.
            return (iReplaceOLObject as BaseGridObject).IGridElement.GetLayoutObject();
		}

		/// <summary>
		/// Empty by default; overriding is optional.
		/// </summary>
		protected virtual void ReplaceSecondChildContent(GarroTixInstance esInstance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, WebPanel layoutObject)
		{ 
		
		}

		/// <summary>
		/// GeneralObjectLayoutHelper answers false here, so this value tells the two helper
		/// families apart.
		/// </summary>
		public override bool IsGridLayout()
		{
			return true;
		}


		/// <summary>
		/// Each section's content string is built as an argument before AddXmlNode runs. Every
		/// content method therefore executes even when the template has no div for that section.
		/// </summary>
		protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, LayoutObject layout)
		{

			WebPanel layoutObject = layout.Layout;
            // This is a hard cast, so an instance of another type throws at once, while the object
            // below uses an as-cast and yields null for a wrong type.
            GarroTixInstance esInstance = (GarroTixInstance)instance;
			BaseGridObject baseGridObject = replaceWebFormObject as BaseGridObject;

            // The check runs before any section is written, so it sees the layout exactly as it
            // was passed in.
            ActionObjectLayoutHelper.CheckActionsLayoutAvailability(baseGridObject.IGridElement.Actions, layout);
			
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionErrorViewerContainer\"]", "//DIV[@id=\"K2BSectionErrorViewerContainer\"]", ErrorViewerContent(baseGridObject), layoutObject);
            
            // Unlike the other section builders, GridContent has no null guard.
            AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionGridContainer\"]", "//DIV[@id=\"K2BSectionGridContainer\"]", GridContent(baseGridObject), layoutObject);
			// The filter, order-by and form-section builders return an empty string when their
			// element is null, so the matching div gets empty content.
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionFiltersContainer\"]", "//DIV[@id=\"K2BSectionFiltersContainer\"]", FilterContent(baseGridObject), layoutObject);
            AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionOrderedByContainer\"]", "//DIV[@id=\"K2BSectionOrderedByContainer\"]", OrderByContent(baseGridObject), layoutObject);
			// The three paging sections take their markup directly from the grid generation
			// helper, with no null check on this side.
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionPagingPageCountContainer\"]", "//DIV[@id=\"K2BSectionPagingPageCountContainer\"]", PagingCaptionContent(baseGridObject), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionPagingRightContainer\"]", "//DIV[@id=\"K2BSectionPagingRightContainer\"]", PagingRightContent(baseGridObject), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionPagingLeftContainer\"]", "//DIV[@id=\"K2BSectionPagingLeftContainer\"]", PagingLeftContent(baseGridObject), layoutObject);

            // The hidden items section always gets at least a table wrapper, so it is never empty.
            AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionHiddenItemsContainer\"]", "//DIV[@id=\"K2BSectionHiddenItemsContainer\"]", HiddenBottomItemsContent(baseGridObject), layoutObject);
            // The confirmation slot is handled separately because, if the layout lacks it while
            // confirm markup is needed, the markup must still be appended to the form.
            UpdateConditionalConfirm(xmlDocumentForm, layoutObject, esInstance, baseGridObject);
            // The four action sections each come out empty when the grid element has no actions.
            AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionActionsLeftContainer\"]", "//DIV[@id=\"K2BSectionActionsLeftContainer\"]", ActionsLeftContent(baseGridObject), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionActionsTopContainer\"]", "//DIV[@id=\"K2BSectionActionsTopContainer\"]", ActionsTopContent(baseGridObject), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionActionsRightContainer\"]", "//DIV[@id=\"K2BSectionActionsRightContainer\"]", ActionsRightContent(baseGridObject), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionActionsBottomContainer\"]", "//DIV[@id=\"K2BSectionActionsBottomContainer\"]", ActionsBottomContent(baseGridObject), layoutObject);
			// The position names "Top", "Bottom", "Left" and "Right" passed here are the same
			// strings that HasFormSection receives as its layout argument.
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionFormSectionTopContainer\"]", "//DIV[@id=\"K2BSectionFormSectionTopContainer\"]", FormSectionContent(baseGridObject, "Top", ItemInForm.GetItemInForm), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionFormSectionBottomContainer\"]", "//DIV[@id=\"K2BSectionFormSectionBottomContainer\"]", FormSectionContent(baseGridObject, "Bottom", ItemInForm.GetItemInForm), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionFormSectionLeftContainer\"]", "//DIV[@id=\"K2BSectionFormSectionLeftContainer\"]", FormSectionContent(baseGridObject, "Left", ItemInForm.GetItemInForm), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionFormSectionRightContainer\"]", "//DIV[@id=\"K2BSectionFormSectionRightContainer\"]", FormSectionContent(baseGridObject, "Right", ItemInForm.GetItemInForm), layoutObject);
            // This markup is produced by the object itself rather than by its grid element.
            AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionRuntimeColumnsManagerContainer\"]", "//DIV[@id=\"K2BSectionRuntimeColumnsManagerContainer\"]", RuntimeColumnsManagerContent(baseGridObject), layoutObject);

			// Runs after the shared sections, so subclass content sees the layout already filled.
			ReplaceSecondChildContent(esInstance, replaceWebFormObject, xmlDocumentForm, layoutObject);
			// Runs last so that it edits the filter title after the filter section has been
			// inserted.
			updateFilterHeaderLabel(esInstance, xmlDocumentForm);
        }


        /// <summary>
        /// If confirm markup is needed and the slot exists, the markup fills it. If the slot is
        /// missing, an error is reported and the markup is appended to the document root instead.
        /// With no markup, the slot is removed.
        /// </summary>
        private void UpdateConditionalConfirm(XmlDocument xmlDocumentForm, WebPanel layoutObject, GarroTixInstance esInstance, BaseGridObject baseGridObject)
		{
			// The confirm markup is built once and reused both to decide which branch to take and
			// as the inserted content.
			string ConditionalConfirmContentUpdated = ConditionalConfirmContent(esInstance, baseGridObject);

			// An empty result means no confirm control is needed, and the else branch then removes
			// the slot.
			if (!String.IsNullOrEmpty(ConditionalConfirmContentUpdated))
			{
				XmlNode conditionalConfirmLowerCase = xmlDocumentForm.SelectSingleNode("//div[@id=\"K2BSection_ConditionalConfirm\"]");
				XmlNode conditionalConfirmUpperCase = xmlDocumentForm.SelectSingleNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]");

				// A slot in either tag casing counts as present.
				if (conditionalConfirmLowerCase != null || conditionalConfirmUpperCase != null)
				{
					// The content is known to be non-empty here, so this call fills the slot
					// instead of removing it.
					AddXmlNodeOrRemoveIfEmpty(xmlDocumentForm, "//div[@id=\"K2BSection_ConditionalConfirm\"]", "//DIV[@id=\"K2BSection_ConditionalConfirm\"]", ConditionalConfirmContentUpdated, layoutObject);
				}
				else
				{
					// The missing slot is reported as an error through the shared output service,
					// but generation does not stop.
					OutputMessages output = new OutputMessages();
                    output.Add(new OutputError(string.Format(Messages.LayoutElementDoesNotContainConditionalConfirm, layoutObject.Name), MessageLevel.Error, new IPosition[] { new UrlPosition("http://wiki.example/servlet/hwikibypageid?20957", Messages.HowToSolveThisProblem) }));
					CommonServices.Output.AddAll(output, false);

					// Without a slot, the confirm markup becomes the last child of the form's root
					// element.
					XmlElement mainNode = xmlDocumentForm.DocumentElement;
					XmlDocument xmlDoc = new XmlDocument();
					// Requires the confirm markup to be well-formed XML with a single root, or
					// LoadXml throws.
					xmlDoc.LoadXml(ConditionalConfirmContentUpdated);
					// The node has to be imported into the target document before it can be
					// appended there.
					XmlNode newNode = xmlDocumentForm.ImportNode(xmlDoc.DocumentElement, true);
					mainNode.AppendChild(newNode);
				}
			}
			else
			{
				// With empty content, this removes the confirm slot from the layout.
				AddXmlNodeOrRemoveIfEmpty(xmlDocumentForm, "//div[@id=\"K2BSection_ConditionalConfirm\"]", "//DIV[@id=\"K2BSection_ConditionalConfirm\"]", ConditionalConfirmContentUpdated, layoutObject);
			}
		}


		private string ConditionalConfirmContent(GarroTixInstance esInstance, BaseGridObject baseGridObject)
		{
			StringBuilder stringBuilder = new StringBuilder();

			// The grid object decides this through ShouldGenerateConfirmControl, whereas the
			// general helper checks its actions for a confirm action.
			if (baseGridObject.ShouldGenerateConfirmControl())
			{
				// The builder is passed by ref and filled in place. If no confirm control is
				// needed, the method returns an empty string.
				CommonActions.FormConfirmActions(esInstance.Model, ref stringBuilder);
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// Only applies under the non-deprecated translation scheme. It replaces the literal
		/// caption "Filters" with the configured label and leaves any other caption unchanged.
		/// </summary>
		private void updateFilterHeaderLabel(GarroTixInstance esInstance, XmlDocument xmlDocumentForm)
		{
			// Update Filter Header Label!

			if (!esInstance.Settings.Labels.UseDeprecatedTranslationScheme)
			{
				// Both tag casings are queried, because templates may spell the text block either
				// way.
				XmlNode lowerCaseTextBox = xmlDocumentForm.SelectSingleNode("//gxTextBlock[@id=\"TextBlockFilterTitle\"]");
				XmlNode upperCaseTextBox = xmlDocumentForm.SelectSingleNode("//GXTEXTBLOCK[@id=\"TextBlockFilterTitle\"]");
				// The lowercase tag wins when both forms are present.
				XmlNode selectedNode = lowerCaseTextBox != null ? lowerCaseTextBox : (upperCaseTextBox != null ? upperCaseTextBox : null);


				// If neither text block exists, the document is left unchanged.
				if (selectedNode != null)
				{
					foreach (XmlAttribute atribute in selectedNode.Attributes)
					{
						// Attribute names are compared case-sensitively.
						if (atribute.Name == "CaptionExpression")
						{
							// Only an exact match is replaced. A caption of "Filters" becomes the
							// configured Settings.Labels.Filters text, while "My Filters" stays as
							// it is. The break ends the scan after the first replacement.
							if (atribute.Value == "Filters")
							{
								atribute.Value = esInstance.Settings.Labels.Filters;
								break;
							}
						}
					}
				}
			}
		}



		public override bool HasActions(IReplaceObjectLayoutObject baseAllObject, string layout)
		{
            BaseGridObject baseGridObject = baseAllObject as BaseGridObject;
			// A null Actions collection yields false without calling HasActionInPosition.
			return baseGridObject.IGridElement.Actions != null && baseGridObject.IGridElement.Actions.HasActionInPosition(layout);
		}

		public override bool HasFilters(IReplaceObjectLayoutObject baseAllObject)
		{
            BaseGridObject baseGridObject = baseAllObject as BaseGridObject;
			// This needs visible detailed filters, which is a narrower test than the
			// HasVisibleFilters check in RemoveSlotsBasedOnObjectLogic.
			return baseGridObject.IGridElement.Filter != null && baseGridObject.IGridElement.Filter.HasVisibleDetailedFilters;
		}

		public override bool HasUserPaging(IReplaceObjectLayoutObject baseAllObject)
		{
            BaseGridObject baseGridObject = baseAllObject as BaseGridObject;
			// Paging and its caption are governed by the same condition, so they always appear or
			// disappear together.
			return baseGridObject.IGridElement.GetGridGenerationHelper().ShouldGeneratePaging(false);
		}

		public override bool HasUserPagingCaption(IReplaceObjectLayoutObject baseAllObject)
		{
            BaseGridObject baseGridObject = baseAllObject as BaseGridObject;
			// Both calls pass false to ShouldGeneratePaging.
			return baseGridObject.IGridElement.GetGridGenerationHelper().ShouldGeneratePaging(false);
		}

		public override bool HasOrderByCombo(IReplaceObjectLayoutObject replaceWebFormObject)
		{
           // Differs from HasOrderByComboBox in also requiring the grid helper to want an order-by
           // UI.
           return (replaceWebFormObject as BaseGridObject).IGridElement.Orders != null  && (replaceWebFormObject as BaseGridObject).IGridElement.Orders.NeedsChoice && (replaceWebFormObject as BaseGridObject).IGridElement.GetGridGenerationHelper().ShouldGenerateOrderByUI();
		}

		public override bool HasFormSection(IReplaceObjectLayoutObject replaceWebFormObject, string layout)
		{
            BaseGridObject baseGridObject = replaceWebFormObject as BaseGridObject;
			// The same position strings used by FormSectionContent are passed here to
			// HasFormSection.
			return baseGridObject.IGridElement.FormSection != null && baseGridObject.IGridElement.FormSection.HasFormSection(layout);
		}


		private string ErrorViewerContent(BaseGridObject BaseGridObject)
		{
			// The theme element must implement IErrorViewerTheme; otherwise the cast gives null
			// and this throws.
			return WebForm.ErrorViewer("K2BErrorViewer", (BaseGridObject.SettingsThemeElement as IErrorViewerTheme).ErrorViewer);
		}

		private string HiddenBottomItemsContent(BaseGridObject BaseGridObject)
		{
			StringBuilder returnValue = new StringBuilder();
            // The table opens before the object writes anything, so the wrapper is present even
            // when there are no hidden items.
            returnValue.AppendLine(WebForm.BeginTable("K2BTableHiddenItemsContainer", string.Empty, 0, 0));
			returnValue.AppendLine("<TR><TD>");
            
			// The object appends its hidden items straight into this builder, between the row's
			// opening and closing tags.
			BaseGridObject.FormHiddenBottomItems(returnValue);
			returnValue.AppendLine("</TD></TR>");

			returnValue.AppendLine(WebForm.EndTable());

			return returnValue.ToString();
		}


		/// <summary>
		/// The grid generation helper supplies both the multirow flag and the check-all flag that
		/// shape the attributes HTML.
		/// </summary>
		private string GridContent(BaseGridObject BaseGridObject)
		{
			// Attributes is dereferenced without a null check, so every grid element must have
			// one.
			return BaseGridObject.IGridElement.Attributes.ToHtml(BaseGridObject.IGridElement.GetGridGenerationHelper().ShouldGenerateMultirow(), BaseGridObject.IGridElement.GetGridGenerationHelper().GenerateCheckAll());
		}

        private string FilterContent(BaseGridObject BaseGridObject)
        {
            if (BaseGridObject.IGridElement.Filter != null)
            {
                // Each filter item is rendered through ItemInForm.GetItemInForm, the same callback
                // that the form sections use.
                return BaseGridObject.IGridElement.Filter.ToHtml(ItemInForm.GetItemInForm);
            }

            return string.Empty;
        }


		private string ActionsLeftContent(BaseGridObject BaseGridObject)
		{
			if (BaseGridObject.IGridElement.Actions != null)
			{
				return BaseGridObject.IGridElement.Actions.ToHtmlActionsLeft();
			}

			return string.Empty;
		}

		private string ActionsRightContent(BaseGridObject BaseGridObject)
		{
			if (BaseGridObject.IGridElement.Actions != null)
			{
				return BaseGridObject.IGridElement.Actions.ToHtmlActionsRight();
			}

			return string.Empty;
		}

		private string ActionsTopContent(BaseGridObject baseGridObject)
		{
			if (baseGridObject.IGridElement.Actions != null)
			{
				return baseGridObject.IGridElement.Actions.ToHtmlActionsTop();
			}

			return string.Empty;
		}

		private string ActionsBottomContent(BaseGridObject BaseGridObject)
		{
			if (BaseGridObject.IGridElement.Actions != null)
			{
				return BaseGridObject.IGridElement.Actions.ToHtmlActionsBottom();
			}

			return string.Empty;
		}

		private string OrderByContent(BaseGridObject BaseGridObject)
		{
			if (BaseGridObject.IGridElement.Orders != null)
			{
				// The order-by markup is emitted whenever Orders exists, whether or not
				// NeedsChoice is set. HasOrderByCombo and HasOrderByComboBox make that check
				// separately.
				return BaseGridObject.IGridElement.Orders.ToHtml();
			}

			return string.Empty;
		}

		private string PagingLeftContent(BaseGridObject baseGridObject)
		{
			// Like the other paging builders, this delegates entirely to the grid generation
			// helper.
			return baseGridObject.IGridElement.GetGridGenerationHelper().ToHtmlPagingLeft();
		}

		private string PagingRightContent(BaseGridObject baseGridObject)
		{
			return baseGridObject.IGridElement.GetGridGenerationHelper().ToHtmlPagingRight();
		}

		private string PagingCaptionContent(BaseGridObject baseGridObject)
		{
			return baseGridObject.IGridElement.GetGridGenerationHelper().ToHtmlPagingCaption();
		}

        private string RuntimeColumnsManagerContent(BaseGridObject baseGridObject)
        {
            // This section has no Has* predicate here and always receives whatever the object
            // returns.
            return baseGridObject.RuntimeColumnsManagerHtmlCode();
        }


		private string FormSectionContent(BaseGridObject baseGridObject, string layout, ItemInForm itemInForm)
		{
			// A null form section yields an empty string for every position.
			if (baseGridObject.IGridElement.FormSection != null)
			{
				return baseGridObject.IGridElement.FormSection.ToHtml(layout, itemInForm);
			}

			return string.Empty;
		}

		public override bool HasOrderByComboBox(IReplaceObjectLayoutObject replaceWebFormObject)
		{
			BaseGridObject baseGridObject = replaceWebFormObject as BaseGridObject;

			// This tests only NeedsChoice and, unlike HasOrderByCombo, does not ask the grid
			// helper whether an order-by UI should be generated.
			return baseGridObject.IGridElement.Orders != null && baseGridObject.IGridElement.Orders.NeedsChoice;
		}

		/// <summary>
		/// When there are no visible filters, every template block that opens with "//+ If.Filters"
		/// and closes with "//-" is deleted. This checks HasVisibleFilters, whereas HasFilters
		/// checks visible detailed filters.
		/// </summary>
		protected override void RemoveSlotsBasedOnObjectLogic(IReplaceObjectLayoutObject iReplaceOLObject, IK2BInstance instance, BasicParser parser)
		{
			BaseGridObject baseGridObject = iReplaceOLObject as BaseGridObject;

			// A null filter counts the same as having no visible filters, so the filter blocks are
			// deleted in both cases.
			if (baseGridObject.IGridElement.Filter == null || !baseGridObject.IGridElement.Filter.HasVisibleFilters)
			{
				string[] ifs = new string[1] { "//+ If.Filters" };
				string[] endIfs = new string[1] { "//-" };
				// Each start marker and end marker is passed as a one-element array, so only
				// blocks delimited by exactly these two markers are affected.
				parser.DeleteBlocks(ifs, endIfs);
			}
		}
		
    }
}
