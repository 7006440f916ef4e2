/*
 * Builds the responsive layout form for a general object by filling named textblock placeholders
 * in an abstract layout's XML. ReplaceFirstChildContent drives the sequence: it rejects
 * non-abstract layouts, checks that the actions fit the layout, and lets the base class do its
 * replacement. It then fills the Transaction, actions, form-section, hidden-items and
 * conditional-confirm placeholders in that order. Each content builder assembles an XML fragment
 * as a string, parses it into a temporary XmlDocument and imports it into the form document. Most
 * builders return null when there is nothing to generate. GetInstance hands out one cached helper.
 */
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using LanviRa.Resources;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.GarroTix.Helpers.ObjectLayoutHelper
{
    public class ResponsiveGeneralObjectLayoutHelper : ResponsiveBaseObjectLayoutHelper
    {
        /// <summary>
        /// Cached helper returned by GetInstance; it stays null until the first call.
        /// </summary>
        static ResponsiveGeneralObjectLayoutHelper _generalObjectLayoutHelper;

        #region Constructors

        /// <summary>
        /// Public and empty, so callers can still create separate helpers besides the cached one.
        /// </summary>
        public ResponsiveGeneralObjectLayoutHelper()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Creates the helper on the first call only; every later call returns that same object.
        /// </summary>
        public static ResponsiveGeneralObjectLayoutHelper GetInstance()
        {
            if (_generalObjectLayoutHelper == null)
            {
                _generalObjectLayoutHelper = new ResponsiveGeneralObjectLayoutHelper();
            }
            return _generalObjectLayoutHelper;
        }

        /// <summary>
        /// This helper produces a plain, non-grid layout.
        /// </summary>
        public override bool IsGridLayout()
        {
            return false;
        }

        /// <summary>
        /// The as-cast yields null for anything that is not a GeneralObject, and the member access
        /// that follows then throws a NullReferenceException.
        /// </summary>
        public override LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            return (iReplaceOLObject as GeneralObject).TabularElement.GetLayoutObject();
        }

        /// <summary>
        /// General objects have no object-rules layout, so callers receive null.
        /// </summary>
        public override ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance)
        {
            return null;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The base replacement runs before the placeholder updates, so the textblocks those
        /// updates look for must already be present in xmlDocumentForm by then.
        /// </summary>
        protected override void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject, XmlDocument xmlDocumentForm, LayoutObject layout)
        {
            // The layout's name is read before the abstract check so the exception message can
            // name the offending layout.
            WebPanel layoutObject = layout.Layout;
            if (!layout.IsAbstractLayout)
                throw new PatternApplicationException(string.Format(Messages.GeneralLayoutIsNotAbstractExceptionMessage, layoutObject.Name));

            // A direct cast throws InvalidCastException for any other instance type, whereas the
            // as-cast below gives null instead.
            GarroTixInstance esInstance = (GarroTixInstance)instance;
            GeneralObject generalObject = replaceWebFormObject as GeneralObject;
            // Runs before any part of the form XML is modified.
            ActionObjectLayoutHelper.CheckActionsLayoutAvailability(generalObject.TabularElement.Actions, layout);
            base.ReplaceFirstChildContent(instance, replaceWebFormObject, xmlDocumentForm, layout);
            UpdateTransactionContent(xmlDocumentForm, generalObject, layoutObject);
            base.UpdateActionsContent(instance, replaceWebFormObject, xmlDocumentForm, layoutObject);
            UpdateFormSectionContent(xmlDocumentForm, generalObject, layoutObject);
            UpdateHiddenItemsContent(xmlDocumentForm, generalObject, layoutObject);
            UpdateConditionalConfirmContent(esInstance, xmlDocumentForm, generalObject, layoutObject);
        }

        /// <summary>
        /// AbstractHiddenItemsContent returns null when neither popovers nor a modal window are
        /// needed, and that null is passed straight to ReplaceNode.
        /// </summary>
        void UpdateHiddenItemsContent(XmlDocument xmlDocumentForm, GeneralObject generalObject, WebPanel layoutObject)
        {
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]"), AbstractHiddenItemsContent(generalObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
        }

        /// <summary>
        /// Unlike the other placeholders, this one has a fallback. If confirm content exists but
        /// the layout lacks a ConditionalConfirm textblock, an error is reported and the content is
        /// appended to the root table instead. If there is no confirm content, the placeholder is
        /// removed.
        /// </summary>
        void UpdateConditionalConfirmContent(GarroTixInstance esInstance, XmlDocument xmlDocumentForm, GeneralObject generalObject, WebPanel layoutObject)
        {
            XmlNode conditionalConfirmContentNode = AbstractConditionalConfirmContent(esInstance, generalObject, xmlDocumentForm);
            XPathExpression conditionalConfirmContentXPathExpression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
            if (conditionalConfirmContentNode != null)
            {
                // SelectSingleNode is given the expression's text, not the compiled expression,
                // and returns the first match only.
                XmlNode confirPlaceholder = xmlDocumentForm.SelectSingleNode(conditionalConfirmContentXPathExpression.Expression);
                if (confirPlaceholder == null)
                {
                    OutputMessages outputMessages = new OutputMessages();
                    outputMessages.Add(new OutputError(string.Format(Messages.UpdateLayoutToUseConfirmAction, layoutObject.Name), MessageLevel.Error,
                        new Artech.Common.Location.UrlPosition("http://wiki.example/servlet/hwikibypageid?20957", Messages.HowToSolveThisProblem)));
                    // The error is only written to the output; generation carries on through the
                    // fallback below.
                    CommonServices.Output.AddAll(outputMessages, false);

                    // The confirm node is wrapped in one table row and cell so it can be appended
                    // as a row of the root table.
                    StringBuilder conditionalConfirmContent = new StringBuilder();

                    conditionalConfirmContent.Append(WebLayoutHelper.BeginTableRow());
                    conditionalConfirmContent.Append(WebLayoutHelper.BeginTableCell());
                    conditionalConfirmContent.Append(conditionalConfirmContentNode.OuterXml);
                    conditionalConfirmContent.Append(WebLayoutHelper.EndTableCell());
                    conditionalConfirmContent.Append(WebLayoutHelper.EndTableRow());

                    XmlDocument tmpXmlDoc = new XmlDocument();
                    // The concatenated string must parse as well-formed XML with a single root,
                    // which here is the row element.
                    tmpXmlDoc.LoadXml(conditionalConfirmContent.ToString());
                    // Nodes parsed into tmpXmlDoc belong to that document, so they must be
                    // imported before they can be appended to xmlDocumentForm.
                    conditionalConfirmContentNode = xmlDocumentForm.ImportNode(tmpXmlDoc.DocumentElement, true);
                    // The fallback target is the first table directly under a layout element;
                    // without it, the content has nowhere to go and generation stops with an
                    // exception.
                    confirPlaceholder = xmlDocumentForm.SelectSingleNode("//layout/table");
                    if (confirPlaceholder == null)
                    {
                        throw new PatternApplicationException(Messages.LayoutObjectDoesNotContainRootTable);
                    }

                    confirPlaceholder.AppendChild(conditionalConfirmContentNode);
                }
                else
                {
                    // Swapping the placeholder in place keeps the confirm content at the position
                    // the layout designer chose.
                    confirPlaceholder.ParentNode.ReplaceChild(conditionalConfirmContentNode, confirPlaceholder);
                }
            }
            else
            {
                // With no confirm content, the placeholder textblock is deleted rather than left
                // in the generated form.
                RemoveNode(conditionalConfirmContentXPathExpression, xmlDocumentForm, layoutObject);
            }
        }

        void UpdateFormSectionContent(XmlDocument xmlDocumentForm, GeneralObject generalObject, WebPanel layoutObject)
        {
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionTop\"]"), FormSectionContent(generalObject, "Top", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionBottom\"]"), FormSectionContent(generalObject, "Bottom", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionRight\"]"), FormSectionContent(generalObject, "Right", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"FormSectionLeft\"]"), FormSectionContent(generalObject, "Left", ItemInForm.GetItemInForm, xmlDocumentForm), xmlDocumentForm, layoutObject);
        }

        void UpdateTransactionContent(XmlDocument xmlDocumentForm, GeneralObject generalObject, WebPanel layoutObject)
        {
            ReplaceNode(XPathExpression.Compile("//textblock[@controlName=\"Transaction\"]"), GeneralTransactionContent(generalObject, xmlDocumentForm), xmlDocumentForm, layoutObject);
        }
        #region

        /// <summary>
        /// Returns null when the tabular element has no actions or none of them is a confirm
        /// action. It also returns null when CommonActions writes nothing for the model, which
        /// avoids parsing an empty string.
        /// </summary>
        XmlNode AbstractConditionalConfirmContent(GarroTixInstance esInstance, GeneralObject generalObject, XmlDocument xmlDocumentForm)
        {
            if (generalObject.TabularElement.Actions != null && generalObject.TabularElement.Actions.HasConfirmAction())
            {
                StringBuilder abstractContent = new StringBuilder();
                CommonActions.AbstractFormConfirmActions(esInstance.Model, abstractContent);
                if (abstractContent.Length == 0)
                {
                    return null;
                }
                XmlDocument tmpXmlDoc = new XmlDocument();
                // LoadXml needs one well-formed root element, so the fragment written by
                // CommonActions must have a single top-level node.
                tmpXmlDoc.LoadXml(abstractContent.ToString());
                return xmlDocumentForm.ImportNode(tmpXmlDoc.DocumentElement, true);
            }
            return null;
        }

        /// <summary>
        /// The popover and modal checks are evaluated twice: the outer test decides whether the
        /// section exists at all, and the inner ones decide what goes inside. For example, with a
        /// modal window but no popovers, the section holds a single section item containing the
        /// modal web form.
        /// </summary>
        XmlNode AbstractHiddenItemsContent(GeneralObject generalObject, XmlDocument xmlDocumentForm)
        {
            if (PopOverHelper.ShouldGeneratePopOverControls(generalObject) || generalObject.ShouldGenerateModalWindow())
            {
                StringBuilder abstractContent = new StringBuilder();
                // Every hidden control goes inside this one named section, so the fragment keeps a
                // single root element for LoadXml.
                abstractContent.Append(WebLayoutHelper.BeginSection("LanviRaAbstractHiddenItemsGeneral"));
                if(PopOverHelper.ShouldGeneratePopOverControls(generalObject))
                {
                    abstractContent.Append(PopOverHelper.GetAbstractPopOverControls(generalObject, generalObject.TabularElement.Instance.Model));
                }
                if (generalObject.ShouldGenerateModalWindow())
                {
                    abstractContent.Append(WebLayoutHelper.BeginSectionItem());
                    abstractContent.Append(generalObject.GenerateModalWindowWebForm());
                    abstractContent.Append(WebLayoutHelper.EndSectionItem());
                }
                abstractContent.Append(WebLayoutHelper.EndSection());

                XmlDocument tmpXmlDoc = new XmlDocument();
                tmpXmlDoc.LoadXml(abstractContent.ToString());
                return xmlDocumentForm.ImportNode(tmpXmlDoc.DocumentElement, true);
            }

            return null;
        }

        /// <summary>
        /// Returns null when the grid element has no actions or when the requested region renders
        /// to an empty string.
        /// </summary>
        XmlNode AbstractActionsContentForRegion(string region, BaseGridObject BaseGridObject, XmlDocument xmlDocumentForm)
        {
            if (BaseGridObject.IGridElement.Actions != null)
            {
                string abstractContent = BaseGridObject.IGridElement.Actions.ToAbstractLayoutActionsForRegion(region);
                if (!string.IsNullOrEmpty(abstractContent))
                {
                    XmlDocument tmpXmlDoc = new XmlDocument();
                    tmpXmlDoc.LoadXml(abstractContent);
                    return xmlDocumentForm.ImportNode(tmpXmlDoc.DocumentElement, true);
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike the other builders, this one has no null return. If GetTransactionContentXml
        /// yields an empty builder, LoadXml raises an XmlException.
        /// </summary>
        XmlNode GeneralTransactionContent(GeneralObject generalObject, XmlDocument xmlDocumentForm)
        {
            StringBuilder abstractContent = GetTransactionContentXml(generalObject);

            XmlDocument tmpXmlDoc = new XmlDocument();
            tmpXmlDoc.LoadXml(abstractContent.ToString());
            return xmlDocumentForm.ImportNode(tmpXmlDoc.DocumentElement, true);
        }

        /// <summary>
        /// Chooses between three shapes using two flags. With only the web component, the result is
        /// a TransactionComponent placeholder. With only the attributes section, it is the
        /// attributes layout. In every other combination, including both flags false, a responsive
        /// table is built with the component row above the attributes row.
        /// </summary>
        static StringBuilder GetTransactionContentXml(GeneralObject generalObject)
        {
            StringBuilder abstractContent = new StringBuilder();
            if (generalObject.ShouldGenerateWebComponent() && !generalObject.ShouldGenerateAttributesSection())
            {
                abstractContent.Append(WebLayoutHelper.WebComponent("TransactionComponent", string.Empty));
            }
            else if (!generalObject.ShouldGenerateWebComponent() && generalObject.ShouldGenerateAttributesSection())
            {
                // In the attributes-only case, a null Attributes leaves the builder empty.
                if (generalObject.TabularElement.Attributes != null)
                    abstractContent.Append(generalObject.TabularElement.Attributes.ToAbstractLayout(ItemInForm.GetItemInForm));
            }
            else
            {
                abstractContent.Append(WebLayoutHelper.BeginResponsiveTable(null, "AttributeAndComponentContainer"));
                abstractContent.Append(WebLayoutHelper.BeginTableRow());
                abstractContent.Append(WebLayoutHelper.BeginTableCell());
                abstractContent.Append(WebLayoutHelper.WebComponent("TransactionComponent", string.Empty));
                abstractContent.Append(WebLayoutHelper.EndTableCell());
                abstractContent.Append(WebLayoutHelper.EndTableRow());
                abstractContent.Append(WebLayoutHelper.BeginTableRow());
                abstractContent.Append(WebLayoutHelper.BeginTableCell());
                // In the combined table, a null Attributes leaves the second cell empty, while the
                // table itself is still emitted.
                if (generalObject.TabularElement.Attributes != null)
                    abstractContent.Append(generalObject.TabularElement.Attributes.ToAbstractLayout("TableAttributes", ItemInForm.GetItemInForm, "K2BT_TabularComponentAttributesSection"));
                abstractContent.Append(WebLayoutHelper.EndTableCell());
                abstractContent.Append(WebLayoutHelper.EndTableRow());
                abstractContent.Append(WebLayoutHelper.EndTable());
            }
            return abstractContent;
        }

        /// <summary>
        /// The layout argument is a region name such as Top or Right. The method returns null when
        /// there is no form section or when that region renders to nothing.
        /// </summary>
        XmlNode FormSectionContent(GeneralObject generalObject, string layout, ItemInForm itemInForm, XmlDocument xmlDocumentForm)
        {
            if (generalObject.TabularElement.FormSection != null)
            {
                string abstractContent = generalObject.TabularElement.FormSection.ToAbstractLayout(layout, itemInForm);
                if (!string.IsNullOrEmpty(abstractContent))
                {
                    XmlDocument tmpXmlDoc = new XmlDocument();
                    tmpXmlDoc.LoadXml(abstractContent);
                    return xmlDocumentForm.ImportNode(tmpXmlDoc.DocumentElement, true);
                }
            }
            return null;
        }

        /// <summary>
        /// Cell names handed to the base class as disposable: the left and right form-section
        /// containers.
        /// </summary>
        protected override string[] DisposableCells
        {
            get
            {
                return new string[] { "FormSectionLeftContainer", "FormSectionRightContainer" };
            }
        }

        /// <summary>
        /// The content container of each line separator is reported as non-deletable. For example,
        /// two separators give two control names.
        /// </summary>
        protected override string[] GetNonDeletableTables(IReplaceObjectLayoutObject iReplaceOLObject)
        {
            return (iReplaceOLObject as GeneralObject).GetLineSeparators().Select(ls => ls.GetContentContainerControlName()).ToArray();
        }

        /// <summary>
        /// May be null when the tabular element has no actions, a case
        /// AbstractConditionalConfirmContent also tests for.
        /// </summary>
        protected override CommonActions GetCommonActionsNode(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return (replaceWebFormObject as GeneralObject).TabularElement.Actions;
        }
        #endregion
        #endregion
    }
}
