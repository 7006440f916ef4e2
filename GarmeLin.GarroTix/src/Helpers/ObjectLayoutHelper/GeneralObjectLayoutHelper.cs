/*
 * Fills the named div sections of a web form XML document with HTML built from a GeneralObject's
 * tabular element: the error viewer, the transaction area, actions at the top, left, right and
 * bottom, the conditional confirm, form sections and hidden items. One shared helper instance is
 * handed out by GetInstance. ReplaceFirstChildContent is the entry point: it first checks that the
 * actions fit the layout, then builds each section's markup and hands it to AddXmlNode with a
 * lowercase and an uppercase XPath for the same container id. GetObjectRulesLayout picks the
 * settings rule element whose layout key matches the layout in use.
 */
using GarmeLin.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using GarmeLin.GarroTix;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.CommonElements;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using Artech.Common.Location;
using Artech.Architecture.Common.Services;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns;



namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
	public class GeneralObjectLayoutHelper : BaseObjectLayoutHelper
	{

		//static GeneralObjectLayoutHelper
		private static GeneralObjectLayoutHelper _generalObjectLayoutHelper;

		//region ID's
		public const string TrnContainerSection = "K2BSectionTrnContainer";
		public const string ActionsBottomSection = "K2BSectionActionsBottomContainer"; 
		public const string FormSectionTopSection = "K2BSectionFormSectionTopContainer"; 
		public const string FormSectionBottomSection = "K2BSectionFormSectionBottomContainer"; 
		public const string FormSectionRightSection = "K2BSectionFormSectionRightContainer"; 
		public const string FormSectionLeftSection = "K2BSectionFormSectionLeftContainer"; 
		public const string HiddenItemsSection = "K2BSectionHiddenItemsContainer"; 
		public const string ErrorViewerSection = "K2BSectionErrorViewerContainer"; 

		//Section Helper
		public static readonly string[] sections = new string[]
		{
			TrnContainerSection,
			ActionsBottomSection,
			FormSectionTopSection,
			FormSectionBottomSection,
			FormSectionRightSection,
			FormSectionLeftSection,
			HiddenItemsSection,
			ErrorViewerSection
		};

		public GeneralObjectLayoutHelper()
		{
		}

		/// <summary>
		/// A general object never uses the grid layout path.
		/// </summary>
		public override bool IsGridLayout()
		{
			return false;
		}

		public static GeneralObjectLayoutHelper GetInstance()
		{
			if (_generalObjectLayoutHelper == null)
			{
				_generalObjectLayoutHelper = new GeneralObjectLayoutHelper();
			}

			return _generalObjectLayoutHelper;
		}

		/// <summary>
		/// The argument must be a GeneralObject; any other type makes the as-cast yield null, and
		/// the member access then throws.
		/// </summary>
		public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
		{
			return (iReplaceOLObject as GeneralObject).TabularElement.GetLayoutObject();
		}

		public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
		{
			// Rules are scanned in settings order, and the first element whose layout key equals
			// the given layout's key is returned.
			foreach (SettingsGeneralRulesLayoutElement objectRuleLayoutElement in (instance as GarroTixInstance).Settings.Layout.GeneralRulesLayouts)
			{
				// An element with no layout object throws as soon as it is reached, even when a
				// later element would have matched.
				if (objectRuleLayoutElement.LayoutObject == null)
				{
                    throw new PatternApplicationException(Messages.GeneralLayoutObjectNotFoundExceptionMessage);
				}
				else if (layout.Layout.Key == objectRuleLayoutElement.LayoutObject.Key)
				{
					return objectRuleLayoutElement;
				}
			}
			// Reached when the list is empty or no key matches, so callers must handle null.
			return null;
		}

		protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, LayoutObject layout)
		{

			WebPanel layoutObject = layout.Layout;
			GarroTixInstance esInstance = (GarroTixInstance)instance;
			GeneralObject generalObject = replaceWebFormObject as GeneralObject;

			// The actions are checked against the layout before any section is written.
			ActionObjectLayoutHelper.CheckActionsLayoutAvailability(generalObject.TabularElement.Actions, layout);

			// Every section call passes both a lowercase div and an uppercase DIV XPath, so the
			// container is located whichever tag case the template uses.
			AddXmlNode(xmlDocumentForm, "//div[@id=\"" + ErrorViewerSection + "\"]", "//DIV[@id=\"" + ErrorViewerSection + "\"]", ErrorViewerContent(generalObject), layoutObject);

			AddXmlNode(xmlDocumentForm, "//div[@id=\"" + TrnContainerSection + "\"]", "//DIV[@id=\"" + TrnContainerSection + "\"]", GeneralTransactionContent(generalObject), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"" + ActionsBottomSection + "\"]", "//DIV[@id=\"" + ActionsBottomSection + "\"]", GeneralButtonContent(generalObject), layoutObject);

			// The top, left and right action sections are each located by their own container id,
			// in both lowercase and uppercase templates.
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionActionsTopContainer\"]", "//DIV[@id=\"K2BSectionActionsTopContainer\"]", GeneralTopContent(generalObject), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionActionsLeftContainer\"]", "//DIV[@id=\"K2BSectionActionsLeftContainer\"]", GeneralLeftContent(generalObject), layoutObject);
			// The confirm content is an empty string when there are no actions or none needs
			// confirmation, which is why this call uses the remove-if-empty variant.
			AddXmlNodeOrRemoveIfEmpty(xmlDocumentForm, "//div[@id=\"K2BSection_ConditionalConfirm\"]", "//DIV[@id=\"K2BSection_ConditionalConfirm\"]", ConditionalConfirmContent(esInstance, generalObject), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"K2BSectionActionsRightContainer\"]", "//DIV[@id=\"K2BSectionActionsRightContainer\"]", GeneralRightContent(generalObject), layoutObject);

			// The four form sections share one builder and differ only in the position name passed
			// to it.
			AddXmlNode(xmlDocumentForm, "//div[@id=\"" + FormSectionTopSection + "\"]", "//DIV[@id=\"" + FormSectionTopSection + "\"]", FormSectionContent(generalObject, "Top", ItemInForm.GetItemInForm), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"" + FormSectionBottomSection + "\"]", "//DIV[@id=\"" + FormSectionBottomSection + "\"]", FormSectionContent(generalObject, "Bottom", ItemInForm.GetItemInForm), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"" + FormSectionRightSection + "\"]", "//DIV[@id=\"" + FormSectionRightSection + "\"]", FormSectionContent(generalObject, "Right", ItemInForm.GetItemInForm), layoutObject);
			AddXmlNode(xmlDocumentForm, "//div[@id=\"" + FormSectionLeftSection + "\"]", "//DIV[@id=\"" + FormSectionLeftSection + "\"]", FormSectionContent(generalObject, "Left", ItemInForm.GetItemInForm), layoutObject);

			AddXmlNode(xmlDocumentForm, "//div[@id=\"" + HiddenItemsSection + "\"]", "//DIV[@id=\"" + HiddenItemsSection + "\"]", HiddenBottomItemsContent(generalObject), layoutObject);

		}


		private string ConditionalConfirmContent(GarroTixInstance esInstance, GeneralObject generalObject)
		{
			StringBuilder stringBuilder = new StringBuilder();

			// Actions is checked for null first, so HasConfirmAction is never called on a missing
			// collection.
			if (generalObject.TabularElement.Actions != null && generalObject.TabularElement.Actions.HasConfirmAction())
			{
				
					CommonActions.FormConfirmActions(esInstance.Model, ref stringBuilder);
				
			}

			return stringBuilder.ToString();
		}

		public override bool HasActions(IReplaceObjectLayoutObject baseAllObject, string layout)
		{
			GeneralObject generalObject = baseAllObject as GeneralObject;
			// Returns false when the object has no actions at all.
			return generalObject.TabularElement.Actions != null && generalObject.TabularElement.Actions.HasActionInPosition(layout);
		}

		public override bool HasFormSection(IReplaceObjectLayoutObject replaceWebFormObject, string layout)
		{
			GeneralObject generalObject = replaceWebFormObject as GeneralObject;
			return generalObject.TabularElement.FormSection != null && generalObject.TabularElement.FormSection.HasFormSection(layout);
		}


		private string ErrorViewerContent(GeneralObject generalObject)
		{
			// The object's theme element must implement IErrorViewerTheme; otherwise the as-cast
			// gives null and reading ErrorViewer throws.
			return WebForm.ErrorViewer("K2BErrorViewer", (generalObject.SettingsThemeElement as IErrorViewerTheme).ErrorViewer);
		}



		/// <summary>
		/// This method and the top, left and right variants below all return an empty string when
		/// there are no actions.
		/// </summary>
		private string GeneralButtonContent(GeneralObject generalObject)
		{
			if (generalObject.TabularElement.Actions != null)
			{
				return generalObject.TabularElement.Actions.ToHtmlActionsBottom();
			}

			return string.Empty;
		}

		private string GeneralTopContent(GeneralObject generalObject)
		{
			if (generalObject.TabularElement.Actions != null)
			{
				return generalObject.TabularElement.Actions.ToHtmlActionsTop();
			}

			return string.Empty;
		}

		private string GeneralLeftContent(GeneralObject generalObject)
		{
			if (generalObject.TabularElement.Actions != null)
			{
				return generalObject.TabularElement.Actions.ToHtmlActionsLeft();
			}

			return string.Empty;
		}

		private string GeneralRightContent(GeneralObject generalObject)
		{
			if (generalObject.TabularElement.Actions != null)
			{
				return generalObject.TabularElement.Actions.ToHtmlActionsRight();
			}

			return string.Empty;
		}

		private string GeneralTransactionContent(GeneralObject generalObject)
		{

			// Three cases: component only gives just the component; attributes only gives the
			// attributes table; every other combination takes the last branch. For example, both
			// flags false still produces the outer table with the component and an attributes
			// table.
			if (generalObject.ShouldGenerateWebComponent() && generalObject.ShouldGenerateAttributesSection() == false)
			{

				return WebForm.WebComponent("TransactionComponent", string.Empty);

			}
			else
			{
		        if (!generalObject.ShouldGenerateWebComponent() && generalObject.ShouldGenerateAttributesSection() == true)
				{

					var sBuilder = string.Empty;
                    sBuilder += WebForm.BeginTable("TableAttributes", "StandardTable");
					sBuilder += "<TR>";
					sBuilder += "<TD>";

					// Without attributes, the table row and cell are still emitted, only empty.
					if (generalObject.TabularElement.Attributes != null)
					{
						sBuilder += generalObject.TabularElement.Attributes.ToHtml(ItemInForm.GetItemInForm);
					}

					sBuilder += "</TD>";
					sBuilder += "</TR>";
					sBuilder += WebForm.EndTable();
					return sBuilder;

				}
				else
				{

					var sBuilder = string.Empty;
					// The outer table holds the web component and the nested attributes table in
					// its single cell.
					sBuilder += WebForm.BeginTable("AttributeAndComponentContainer", "StandardTable");
					sBuilder += "<TR>";
					sBuilder += "<TD>";
					sBuilder += WebForm.WebComponent("TransactionComponent", string.Empty);
					sBuilder += WebForm.BeginTable("TableAttributes", "StandardTable");
					sBuilder += "<TR>";
					sBuilder += "<TD>";

					// The same null guard as the attributes-only branch; the nested table stays in
					// place even when it is empty.
					if (generalObject.TabularElement.Attributes != null)
					{
						sBuilder += generalObject.TabularElement.Attributes.ToHtml(ItemInForm.GetItemInForm);
					}

					sBuilder += "</TD>";
					sBuilder += "</TR>";
					sBuilder += WebForm.EndTable();
					// Closing tags are written in reverse order of opening: first the nested
					// table, then the outer cell, row and table.
					sBuilder += "</TD>";
					sBuilder += "</TR>";
                    sBuilder += WebForm.EndTable();
					return sBuilder;

				}
			}
		}



		/// <summary>
		/// The layout string selects which position of the form section is rendered.
		/// </summary>
		private string FormSectionContent(GeneralObject generalObject, string layout, ItemInForm itemInForm)
		{
			if (generalObject.TabularElement.FormSection != null)
			{

				return generalObject.TabularElement.FormSection.ToHtml(layout, itemInForm);

			}

			return string.Empty;
		}

		private string HiddenBottomItemsContent(GeneralObject generalObject)
		{
			StringBuilder returnValue = new StringBuilder();
			// The wrapper table is always emitted, even when the object adds no hidden items.
			returnValue.AppendLine(WebForm.BeginTable("K2BTableHiddenItemsContainer", string.Empty, 0, 0));
			returnValue.AppendLine("<TR><TD>");
			// The object writes its hidden items directly into this builder, between the opening
			// and closing cell tags.
			generalObject.FormHiddenBottomItems(returnValue);
			returnValue.AppendLine("</TD></TR>");

			returnValue.AppendLine(WebForm.EndTable());

			return returnValue.ToString();
		}




	}



}
