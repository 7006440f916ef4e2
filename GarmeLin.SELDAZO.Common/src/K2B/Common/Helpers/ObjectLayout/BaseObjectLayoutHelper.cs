/*
 * Builds the web form, variables and event code that a layout object contributes to a generated
 * object, and leaves the choice of layout to subclasses. A subclass supplies the layout object,
 * the settings rule set for it and the mandatory first-child replacement.
 * ApplyWebFormTransformations runs that replacement, then every web form transformation of each
 * settings rule whose condition holds, then the CleanupLayout hook, and returns the form XML.
 * DefineLayoutVariables and LayoutEvents work the same way: settings rules remove entries first,
 * then a virtual hook lets the subclass remove more. The protected XML helpers find nodes by XPath
 * and replace, refill or remove them, and report missing nodes as warnings or as
 * PatternApplicationException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.BasicLayout;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.SELDAZO.Common.Helpers.ObjectLayout
{
	/// <summary>
	/// Holds no state of its own, so each public method fetches the layout again through
	/// GetLayoutObject on every call.
	/// </summary>
	public abstract class BaseObjectLayoutHelper
	{

		#region Methods
		#region Abstract Methods

        #region GetLayoutObject

        /// <summary>
        /// May return null when there is no layout; ApplyWebFormTransformations then returns an
        /// empty string and LayoutEvents an empty list.
        /// </summary>
        public abstract LayoutObject GetLayoutObject(IReplaceObjectLayoutObject iReplaceOLObject);

        #endregion

		#region IsGridLayout
		public abstract bool IsGridLayout();
        #endregion

		#region GetObjectRulesLayout
		/// <summary>
		/// Returns the settings rule set for the layout, or null when none applies; every caller
		/// skips settings-driven changes on null. DefineLayoutVariables calls it before checking
		/// the layout for null, so implementations must accept a null layout.
		/// </summary>
		public abstract GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsObjectRulesLayoutElement GetObjectRulesLayout(LayoutObject layout, IK2BInstance instance);
		#endregion

		#region ReplaceFirstChildContent
		/// <summary>
		/// Abstract transformation that it is mandatory for every specific object layout transformation.
		/// </summary>
		/// <param name="xmlDocumentForm"></param>

		protected abstract void ReplaceFirstChildContent(IK2BInstance instance, IReplaceObjectLayoutObject replaceWebFormObject,
			XmlDocument xmlDocumentForm, LayoutObject layout);
		#endregion
		#endregion

		#region Virtual and non-abstract Methods

		#region ApplyWebFormTransformations

		/// <summary>
		/// It does all the transformations needed to form, depending on the configuration (promotions,ect) and settings (knowledge base and transactions).
		/// </summary>
		public string ApplyWebFormTransformations(IReplaceObjectLayoutObject iReplaceOLObject, IK2BInstance instance)
		{
			LayoutObject layout = GetLayoutObject(iReplaceOLObject);
			if (layout == null)
				return string.Empty;

            // All later steps edit this document object, and its OuterXml is the result.
            XmlDocument xmlDocumentForm = layout.WebFormContent;
			// A PatternApplicationException from the first-child replacement or from a rule is
			// only reported, and the remaining rules are skipped. Cleanup still runs, and the XML
			// as changed up to that point is returned.
			try
			{
				ReplaceFirstChildContent(instance, iReplaceOLObject, xmlDocumentForm, layout);

				// Carry out transformations defined in settings
				GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsObjectRulesLayoutElement iSettingsObjectRulesLayoutElement = GetObjectRulesLayout(layout, instance);
				if (iSettingsObjectRulesLayoutElement != null)
				{
				    foreach (GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsLayoutRuleElement settingsLayoutRuleElement in iSettingsObjectRulesLayoutElement.ILayoutRules)
				    {
				        // The count is checked first, so a rule's condition is evaluated only when
				        // it has web form transformations to apply.
				        if (settingsLayoutRuleElement.ITransformations.IWebFormTransformations.Count > 0 && settingsLayoutRuleElement.IsValid(this, iReplaceOLObject))
				        {
				            foreach (GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsWebFormTransformationElement webFormTransformationElement in settingsLayoutRuleElement.ITransformations.IWebFormTransformations)
				            {

				                // Rules and their transformations apply in list order, so a later
				                // one acts on the form as earlier ones left it.
				                ApplyWebFormTransformation(xmlDocumentForm, webFormTransformationElement);
				            }
				        }
				    }
				}
			}
			catch (PatternApplicationException pae)
			{
				SELDAZOOutput.Error(pae);
			}

            // Runs outside the try block, so exceptions from a subclass cleanup reach the caller.
            CleanupLayout(instance, iReplaceOLObject, xmlDocumentForm);

			return xmlDocumentForm.OuterXml;
		}
		#endregion

        /// <summary>
        /// Hook for subclasses to tidy the transformed form; by default it does nothing.
        /// </summary>
        protected virtual void CleanupLayout(IK2BInstance instance, IReplaceObjectLayoutObject iReplaceOLObject, XmlDocument xmlDocumentWebForm)
        {
        }

        /// <summary>
        /// It defined layout variables through the layout rules and the variables that shouldn't be added in the layout object (using a dictionary) 
        /// </summary>
        public void DefineLayoutVariables(IDictionary<string, string> varDefinitions, IK2BInstance instance, IReplaceObjectLayoutObject iReplaceOLObject)
		{
			LayoutObject layout = GetLayoutObject(iReplaceOLObject);
			GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsObjectRulesLayoutElement settingsObjectRulesLayoutElement = GetObjectRulesLayout(layout, instance);

			// Adds nothing to varDefinitions when there is no layout or the layout declares no
			// variables.
			if (layout != null && layout.HasVariables)
			{
				// Load all variables from layout object
				Dictionary<string, string> dicVariables = LoadAllVariablesFromLayoutObject(layout);

				// Settings removals run before the subclass hook, so the hook only sees variables
				// the settings kept.
				RemoveVariablesBasedOnSettingsRules(iReplaceOLObject, settingsObjectRulesLayoutElement, dicVariables);

				RemoveVariablesBasedOnObjectLogic(iReplaceOLObject, instance, dicVariables);

				// add variables to the layout object
				foreach (KeyValuePair<string, string> item in dicVariables)
				{
					// Each surviving variable is passed on under its name together with its full
					// Variable element XML.
					Helper.AddVariable(varDefinitions, item.Key, item.Value);
				}
			}
		}

        /// <summary>
        /// Hook for subclasses to drop further variables from the dictionary; by default it does
        /// nothing.
        /// </summary>
        protected virtual void RemoveVariablesBasedOnObjectLogic(IReplaceObjectLayoutObject iReplaceOLObject, IK2BInstance instance, Dictionary<string, string> dicVariables)
        {
        }
        #region AddXmlNode
        /// <summary>
        /// Uses the same XPath for both the preferred and the fallback lookup.
        /// </summary>
        protected void AddXmlNode(XmlDocument xmlDocumentForm, string XpathParent, string outerXmlNew, WebPanel objectLayout)
        {
            AddXmlNode(xmlDocumentForm, XpathParent, XpathParent, outerXmlNew, objectLayout);
        }

        /// <summary>
        /// Unlike AddXmlNode, empty content removes the container node itself instead of leaving it
        /// untouched. The upper path is tried first and then the plain one, and a missing node is
        /// silently ignored.
        /// </summary>
        protected void AddXmlNodeOrRemoveIfEmpty(XmlDocument xmlDocumentForm, string XpathParent, string XpathParentUpper, string outerXmlNew, WebPanel layoutObject)
        {
            if (String.IsNullOrEmpty(outerXmlNew))
            {
                XmlNode wfOld = xmlDocumentForm.SelectSingleNode(XpathParentUpper);
                if (wfOld == null)
                    wfOld = xmlDocumentForm.SelectSingleNode(XpathParent);

                if (wfOld != null)
                    wfOld.ParentNode.RemoveChild(wfOld);
                return;
            }

            AddXmlNode(xmlDocumentForm, XpathParent, XpathParentUpper, outerXmlNew, layoutObject);
        }

        /// <summary>
        /// Replaces all children of the container with the parsed content. The container is looked
        /// up with XpathParentUpper first and XpathParent as fallback. Empty content changes
        /// nothing and only warns for the conditional confirm section.
        /// </summary>
        protected void AddXmlNode(XmlDocument xmlDocumentForm, string XpathParent, string XpathParentUpper, string outerXmlNew, WebPanel objectLayout)
        {

            if (String.IsNullOrEmpty(outerXmlNew))
            {
                if (XpathParent.Contains("K2BSection_ConditionalConfirm"))
                {
                    SELDAZOOutput.Warning(String.Format(LanviRa.Resources.Messages.LayoutErrorDoesNotContainElement, objectLayout.Name, XpathParent), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20957", LanviRa.Resources.Messages.HowToSolveThisProblem));
                }
                return;
            }

            //Delete, for the moment the content area in the webformm
            XmlNode wfOld = xmlDocumentForm.SelectSingleNode(XpathParentUpper);
            if (wfOld == null)
                wfOld = xmlDocumentForm.SelectSingleNode(XpathParent);

            // When the container is missing, the actions-top and runtime-columns-manager sections
            // only produce warnings. The conditional confirm section reports an error and throws,
            // and any other path throws.
            if (wfOld == null)
            {
                if (XpathParent.Contains("K2BSectionActionsTopContainer"))
                    CommonServices.Output.AddWarningLine(string.Format(LanviRa.Resources.Messages.LayoutActionsTopContainerNotFoundInGeneralLayout, objectLayout.Name));
                else if (XpathParent.Contains("K2BSectionRuntimeColumnsManagerContainer"))
                    CommonServices.Output.AddWarningLine(string.Format(LanviRa.Resources.Messages.LayoutRuntimeColumnsManagerNotFoundInGridLayout, objectLayout.Name));
                else if (XpathParent.Contains("K2BSection_ConditionalConfirm"))
                {
                    SELDAZOOutput.Error(String.Format(LanviRa.Resources.Messages.LayoutErrorDoesNotContainElement, objectLayout.Name, XpathParent), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20957", LanviRa.Resources.Messages.HowToSolveThisProblem));
                    throw new PatternApplicationException(String.Format(LanviRa.Resources.Messages.LayoutErrorInLayout, objectLayout.Name));
                }
                else
                    throw new PatternApplicationException(String.Format(LanviRa.Resources.Messages.LayoutErrorMissingNode, XpathParent, objectLayout.Name));
            }
            else
            {


                XmlDocument xmlDocument = new XmlDocument();

                // outerXmlNew must be well-formed XML with a single root element, otherwise
                // LoadXml throws XmlException.
                xmlDocument.LoadXml(outerXmlNew);
                // Importing is required because a node from another XmlDocument cannot be appended
                // to this one; the deep import copies the whole subtree.
                XmlNode newNode = xmlDocumentForm.ImportNode(xmlDocument.DocumentElement, true);

                // The container is emptied first, so the imported node ends up as its only child.
                while (wfOld.HasChildNodes)
                    wfOld.RemoveChild(wfOld.FirstChild);

                wfOld.AppendChild(newNode);
            }
        }

        #endregion

        #region ApplyWebFormTransformation
        /// <summary>
        /// Finds the element named by the transformation's Tag and TagId, then removes it when the
        /// replacement code is empty or replaces it with that code.
        /// </summary>
        private void ApplyWebFormTransformation(XmlDocument xmlDocumentWebForm, GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsWebFormTransformationElement webFormTransformationElement)
        {
            string content = webFormTransformationElement.HTMLReplaceCode;

            // For Tag "div" and TagId "Main" this gives //div[@id="Main"].
            string xmlPath = string.Format("//{0}[@id=\"{1}\"]", webFormTransformationElement.Tag, webFormTransformationElement.TagId);

            XmlNode node = xmlDocumentWebForm.SelectSingleNode(xmlPath);
            if (node == null)
            {
                // XPath matching is case-sensitive, so the lookup is retried with the upper-cased
                // tag (//DIV[@id="Main"]) and then with an "Id" attribute (//DIV[@Id="Main"]).
                node = xmlDocumentWebForm.SelectSingleNode(string.Format("//{0}[@id=\"{1}\"]", webFormTransformationElement.Tag.ToUpperInvariant(), webFormTransformationElement.TagId));
				// Finally search with Id
				if (node == null)
					node = xmlDocumentWebForm.SelectSingleNode(string.Format("//{0}[@Id=\"{1}\"]", webFormTransformationElement.Tag.ToUpperInvariant(), webFormTransformationElement.TagId));
            }

            if (node != null)
            {
                if (content == string.Empty)
                {
                    node.ParentNode.RemoveChild(node);
                }
                else
                {
                    // The node found above is replaced, whichever lookup matched it.
                    ReplaceXmlNode(xmlDocumentWebForm, node, content);
                }
            }
            else
            {
                // A tag that is not found only produces a warning, so the remaining
                // transformations still run.
                CommonServices.Output.AddWarningLine(string.Format(LanviRa.Resources.Messages.LayoutTagNotFound, webFormTransformationElement.Tag.ToUpperInvariant(), webFormTransformationElement.TagId));
            }
        }

        /// <summary>
        /// Parses outerXmlNew, imports it into the form document and puts it in the old node's
        /// exact position among its siblings.
        /// </summary>
        private void ReplaceXmlNode(XmlDocument xmlDocumentForm, XmlNode nodeInOriginalForm, string outerXmlNew)
        {
            XmlDocument xmlDocument = new XmlDocument();

            xmlDocument.LoadXml(outerXmlNew);
            XmlNode newNode = xmlDocumentForm.ImportNode(xmlDocument.DocumentElement, true);

            nodeInOriginalForm.ParentNode.ReplaceChild(newNode, nodeInOriginalForm);
        }
        
        #endregion

        #region Auxiliary Methods for Formatting WebForm

        /// <summary>
        /// A null newNode means the target is removed instead, with a warning if it is missing.
        /// Otherwise a missing target throws. newNode must already belong to webPanelDocument,
        /// because ReplaceChild rejects nodes from another document.
        /// </summary>
        protected void ReplaceNode(XPathExpression nodeToReplaceXPathExpresison, XmlNode newNode, XmlDocument webPanelDocument, WebPanel layoutObject)
        {
            if (newNode != null)
            {
                XmlNode nodeToReplace = webPanelDocument.SelectSingleNode(nodeToReplaceXPathExpresison.Expression);
                if (nodeToReplace == null)
                    throw new PatternApplicationException(String.Format(LanviRa.Resources.Messages.LayoutErrorDoesNotContainElement, layoutObject.Name, nodeToReplaceXPathExpresison.Expression));

                nodeToReplace.ParentNode.ReplaceChild(newNode, nodeToReplace);
            }
            else
            {
                RemoveNode(nodeToReplaceXPathExpresison, webPanelDocument, layoutObject);
            }

        }

        /// <summary>
        /// With removeNodeIfNull set, a null value removes the whole node. Otherwise the attribute
        /// is overwritten, or created and appended when the node lacks it.
        /// </summary>
        protected void ChangePropertyInNode(XPathExpression nodeToChangeExpression, string attributeToChange, string attributeValue, XmlDocument webPanelDocument, bool removeNodeIfNull, WebPanel layoutObject)
        {

            if (removeNodeIfNull && attributeValue == null)
            {
                RemoveNode(nodeToChangeExpression, webPanelDocument, layoutObject);
            }
            else
            {
                XmlNode nodeToChange = webPanelDocument.SelectSingleNode(nodeToChangeExpression.Expression);

                XmlAttribute xmlAttributeEnable = nodeToChange.Attributes[attributeToChange];
                if (xmlAttributeEnable == null)
                {
                    xmlAttributeEnable = webPanelDocument.CreateAttribute(attributeToChange);
                    nodeToChange.Attributes.Append(xmlAttributeEnable);
                }
                xmlAttributeEnable.Value = attributeValue;
            }
        }


        /// <summary>
        /// Works on the first child of the matched node: it clears that child's contents and
        /// appends newContent wrapped in one row and one cell from WebFormHelper. The wrapped
        /// string must parse as a single-rooted XML fragment.
        /// </summary>
        protected void ReplaceChildNodesHtml(XPathExpression nodeToReplaceExpression, string newContent, XmlDocument webPanelDocument, WebPanel layoutObject)
        {
            XmlNode nodeToRemoveChild = webPanelDocument.SelectSingleNode(nodeToReplaceExpression.Expression).FirstChild;

            while (nodeToRemoveChild.HasChildNodes)
                nodeToRemoveChild.RemoveChild(nodeToRemoveChild.FirstChild);

            StringBuilder sb = new StringBuilder();
            sb.Append(WebFormHelper.BeginRow());
            sb.Append(WebFormHelper.BeginCell("", ""));
            sb.Append(newContent);
            sb.Append(WebFormHelper.EndCell());
            sb.Append(WebFormHelper.EndRow());

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(sb.ToString());

            XmlNode newNode = webPanelDocument.ImportNode(xmlDocument.DocumentElement, true);

            nodeToRemoveChild.AppendChild(newNode);
        }

        /// <summary>
        /// Remove all the original childnodes and insert the new ones given by the string
        /// </summary>
        /// <param name="XPathExpression">the nodeToReplace parentNode expression to find</param>
        /// <param name="newContent">new content</param>
        protected void ReplaceChildNodes(XPathExpression nodeToReplaceExpression, string newContent, XmlDocument webPanelDocument, WebPanel layoutObject)
        {
            // Unlike ReplaceChildNodesHtml, this clears the matched node itself and wraps
            // newContent in a table row from WebLayoutHelper.
            XmlNode nodeToRemoveChild = webPanelDocument.SelectSingleNode(nodeToReplaceExpression.Expression);

            while (nodeToRemoveChild.HasChildNodes)
                nodeToRemoveChild.RemoveChild(nodeToRemoveChild.FirstChild);

            StringBuilder sb = new StringBuilder();
            sb.Append(WebLayoutHelper.BeginTableRow());
            sb.Append(newContent);
            sb.Append(WebLayoutHelper.EndTableRow());

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(sb.ToString());

            XmlNode newNode = webPanelDocument.ImportNode(xmlDocument.DocumentElement, true);

            nodeToRemoveChild.AppendChild(newNode);
        }

        /// <summary>
        /// Warns when the node is missing.
        /// </summary>
        protected void RemoveNode(XPathExpression xPathExprssion, XmlNode webPanelDocument, WebPanel layoutObject)
        {
            RemoveNode(xPathExprssion, webPanelDocument, layoutObject, true);
        }

        protected void RemoveNode(XPathExpression xPathExprssion, XmlNode webPanelDocument, WebPanel layoutObject, bool warningIfNotExists)
        {
            // A node without a parent, such as an attribute selected by the expression, cannot be
            // removed and throws.
            XmlNode nodeToRemove = webPanelDocument.SelectSingleNode(xPathExprssion.Expression);

            if (nodeToRemove != null)
            {
                XmlNode parent = nodeToRemove.ParentNode;

                if (parent == null)
                    throw new PatternApplicationException(String.Format(LanviRa.Resources.Messages.LayoutErrorElementParentNotFound, xPathExprssion.Expression, layoutObject.Name));

                parent.RemoveChild(nodeToRemove);
            }
            else
            {
                if (warningIfNotExists)
                {
                    // A missing conditional confirm section gets its own warning, and missing
                    // ContentViewToolbar or BusinessAnalysisViewRegion nodes are ignored silently.
                    // Any other missing node gets the generic not-found warning.
                    if (xPathExprssion.Expression.Contains("ConditionalConfirm"))
                        SELDAZOOutput.Warning(String.Format(LanviRa.Resources.Messages.LayoutWarningActionConfirmation, layoutObject.Name), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20957", LanviRa.Resources.Messages.HowToSolveThisProblem));
                    else if (!xPathExprssion.Expression.Contains("ContentViewToolbar") && !xPathExprssion.Expression.Contains("BusinessAnalysisViewRegion"))
                        SELDAZOOutput.Warning(String.Format(LanviRa.Resources.Messages.LayoutErrorElementNotFound, xPathExprssion.Expression, layoutObject.Name));
                }
            }
        }
        #endregion

        #region Variables do not always appear

        /// <summary>
        /// Serializes the Variables part to XML text and reloads it, so each Variable element can
        /// be read with XPath.
        /// </summary>
        private static Dictionary<string, string> LoadAllVariablesFromLayoutObject(LayoutObject layout)
        {
            VariablesPart variablesPart = layout.Layout.Variables;
            StringBuilder sb = new StringBuilder();
            using (System.IO.TextWriter writer = new System.IO.StringWriter(sb))
            {
                variablesPart.Serialize(writer);
            }
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(sb.ToString());

            XmlNodeList nodesVariables = xmlDocument.SelectNodes("//Variable");
			Dictionary<string, string> dicVariables = new Dictionary<string, string>();

			foreach (XmlNode item in nodesVariables)
			{
				// Keys use the default case-sensitive comparer, and a repeated variable name makes
				// Add throw ArgumentException.
				dicVariables.Add(item.Attributes["Name"].Value, item.OuterXml);
			}
			return dicVariables;
		}

		/// <summary>
		/// Drops every variable named by a variables transformation of a rule whose condition
		/// holds.
		/// </summary>
		private void RemoveVariablesBasedOnSettingsRules(IReplaceObjectLayoutObject iReplaceOLObject, GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsObjectRulesLayoutElement settingsObjectRulesLayoutElement, Dictionary<string, string> dicVariables)
		{
			if (settingsObjectRulesLayoutElement != null)
			{
				// remove variables that need to be removed
				foreach (GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsLayoutRuleElement settingsLayoutRuleElement in settingsObjectRulesLayoutElement.ILayoutRules)
				{
					if (settingsLayoutRuleElement.ITransformations.IVariablesTransformations.Count > 0 && settingsLayoutRuleElement.IsValid(this, iReplaceOLObject))
					{
						foreach (GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsVariablesTransformationElement variablesTransformationElement in settingsLayoutRuleElement.ITransformations.IVariablesTransformations)
						{
							// Names must match the key exactly, including case; names that are not
							// present are ignored.
							dicVariables.Remove(variablesTransformationElement.Name);
						}
					}
				}
			}
		}
		#endregion

		#region LayoutEvents
		/// <summary>
		/// It returns the code events to be added to widget(s) depending on the transaction structure
		/// </summary>
		/// <returns></returns>
		public virtual List<BasicLayoutParsedEvent> LayoutEvents(IK2BInstance instance, IReplaceObjectLayoutObject iReplaceOLObject)
		{
			// Starts empty, so a missing layout or a layout without event code yields an empty
			// list rather than null.
			List<BasicLayoutParsedEvent> events = new List<BasicLayoutParsedEvent>();

			LayoutObject layout = GetLayoutObject(iReplaceOLObject);
			if (layout?.HasEventsCode == true)
			{
				// Load the parser
				BasicParser parser = new BasicParser(layout.Layout.Events.Source);

				// Apply the transformation only to desired slots
				RemoveSlotsBasedOnLayoutRulesFromSettings(instance, iReplaceOLObject, layout, parser);

                // Runs after the settings removals, so the subclass hook sees only slots the
                // settings kept.
                RemoveSlotsBasedOnObjectLogic(iReplaceOLObject, instance, parser);

                // The methods are parsed from the source as it stands after both removal passes.
                events = LayoutObjectEventsHelper.GetParsedMethods(parser);
			}

			return events;
		}

        /// <summary>
        /// Hook for subclasses to delete further slots from the parsed events; by default it does
        /// nothing.
        /// </summary>
        protected virtual void RemoveSlotsBasedOnObjectLogic(IReplaceObjectLayoutObject iReplaceOLObject, IK2BInstance instance, BasicParser parser)
        {
        }

        /// <summary>
        /// Deletes the event-code slots named by code transformations of rules whose condition
        /// holds.
        /// </summary>
        private void RemoveSlotsBasedOnLayoutRulesFromSettings(IK2BInstance instance, IReplaceObjectLayoutObject iReplaceOLObject, LayoutObject layout, BasicParser parser)
		{
			// Carry out transformations defined in settings
			GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsObjectRulesLayoutElement iSettingsObjectRulesLayoutElement = GetObjectRulesLayout(layout, instance);
			if (iSettingsObjectRulesLayoutElement != null)
			{
				foreach (GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsLayoutRuleElement settingsLayoutRuleElement in iSettingsObjectRulesLayoutElement.ILayoutRules)
				{
					if (settingsLayoutRuleElement.ITransformations.ICodeTransformations.Count > 0 && settingsLayoutRuleElement.IsValid(this, iReplaceOLObject))
					{
						foreach (GarmeLin.SELDAZO.Common.SettingInterfaces.ISettingsCodeTransformationElement codeTransformationElement in settingsLayoutRuleElement.ITransformations.ICodeTransformations)
						{
							// Only these four ApplyParts values affect events, and the match is
							// exact and case-sensitive, so "events" would be skipped.
							if (codeTransformationElement.ApplyParts == "Events" || codeTransformationElement.ApplyParts == "All" || codeTransformationElement.ApplyParts == "EventsAndConditions" || codeTransformationElement.ApplyParts == "EventsAndRules")
							{
								// For Slot "Refresh" the block from "//+ Refresh" up to the next
								// "//-" marker is deleted.
								string startSlot = string.Format("//+ {0}", codeTransformationElement.Slot);
								string endSlot = "//-";

								parser.DeleteBlocks(new string[] { startSlot }, new string[] { endSlot });
							}
						}
					}
				}
			}
		}
		#endregion

        /// <summary>
        /// These feature queries answer false unless a subclass overrides them.
        /// </summary>
        public virtual bool HasBottomFixedData(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return false;
        }

        public virtual bool HasFilters(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return false;
        }

        public virtual bool HasFirstRowFixedData(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return false;
        }

        public virtual bool HasUserPaging(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return false;
        }

        public virtual bool HasUserPagingCaption(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return false;
        }

        public virtual bool HasActions(IReplaceObjectLayoutObject replaceWebFormObject, string layout)
        {
            return false;
        }

        public virtual bool HasOrderByCombo(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return false;
        }

        public virtual bool HasFormSection(IReplaceObjectLayoutObject replaceWebFormObject, string layout)
        {
            return false;
        }

        public virtual bool HasOrderByComboBox(IReplaceObjectLayoutObject replaceWebFormObject)
        {
            return false;
        }

        public virtual bool HasBackToWorkWith(IReplaceObjectLayoutObject replaceWebFormObject)
        { 
            return false;
        }

        /// <summary>
        /// Removes the node only when it has no child nodes at all, so a node holding just text or
        /// whitespace nodes is kept. A missing node is ignored.
        /// </summary>
        public void RemoveXmlNodeIfEmpty(XPathExpression xPathExpression, XmlNode webPanelDocument)
        {
            XmlNode nodeToRemove = webPanelDocument.SelectSingleNode(xPathExpression.Expression);

            if (nodeToRemove != null && nodeToRemove.ChildNodes.Count == 0)
            {
                XmlNode parent = nodeToRemove.ParentNode;

                if (parent == null)
                    throw new PatternApplicationException(string.Format(LanviRa.Resources.Messages.LayoutErrorElementNotFoundNoLayoutName, xPathExpression.Expression));

                parent.RemoveChild(nodeToRemove);
            }
        }

        #endregion
		#endregion
	}
}
