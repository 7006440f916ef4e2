/*
 * Upgrades a stored pattern instance from the version it was saved in to the current one.
 * ConvertBeforeRead rewrites the raw XmlDocument before it is loaded, and ConvertAfterRead edits
 * the loaded PatternInstance tree. Each step is gated on a version threshold and runs only when
 * the saved version is below it and the target is at or above it. Steps run in ascending version
 * order, so later steps see the element names and attributes written by earlier ones. GetTableRows
 * and GetItemPositionInParent rebuild the row and column layout of a container's children so
 * FixLabelSizes can place a label width into the right responsive cell.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.WorkWithDevices;
using Artech.Udm.Framework;
using LanviRa.Utils;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using PropertyDefinitions = Jalnora.SELDAZO.Common.PropertyDefinitions;
using ControlInfo = Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using ConditionsHelper = GarmeLin.SELDAZO.Common.Helpers.ConditionsHelper;

namespace GarmeLin.RaltaVio
{
	internal class RaltaVioVersionAdapter : PatternInstanceVersionAdapter
	{
		/// <summary>
		/// Cached thresholds for the 14.6 and 14.7 steps; they compare the same way as the Version
		/// objects built inline elsewhere.
		/// </summary>
		private static readonly Version V14_7 = new Version(14, 7);
		private static readonly Version V14_6 = new Version(14, 6);

		/// <summary>
		/// A jump across several thresholds, such as from 10.80 to 14.7, runs every matching step
		/// in this order. Order matters: for example, ConvertSecurityNameActions (10.96) still
		/// looks for actionInCombo elements, which ConvertComboActions renames only at 13.2. The
		/// result is true if any step reported a change or set the flag outright.
		/// </summary>
		protected override bool ConvertBeforeRead(PatternBaseData settings, XmlDocument document, Version fromVersion, Version toVersion)
		{
			bool converted = false;

			// This step never sets converted, so on its own it does not report the document as
			// changed.
			if (fromVersion < new Version(10, 81) && toVersion >= new Version(10, 81))
			{
				InstanceConverterHelper.ConvertToKey(document, "//lineSeparator", "Id", "ls");
				InstanceConverterHelper.ConvertToKey(document, "//Tabs", "ControlName", "tabs");
				InstanceConverterHelper.ConvertToKey(document, "//Group", "controlName", "group");
				InstanceConverterHelper.ConvertToKey(document, "//Columns", "ControlName", "columns");
			}

			if (fromVersion < new Version(10, 82) && toVersion >= new Version(10, 82))
			{
				ConvertConditions(document, settings.Model);
				converted = true;
			}

			if(fromVersion < new Version(10, 84) && toVersion >= new Version(10, 84))
			{
				// FixLabelSizes returns true whenever it is reached, so reaching this threshold
				// always marks the document as converted.
				converted |= FixLabelSizes(document);
			}

			if(fromVersion < new Version(10, 85) && toVersion >= new Version(10, 85))
			{
				ConvertFiltersStructure(document);
				converted = true;
			}

			if(fromVersion < new Version(10, 86) && toVersion >= new Version(10, 86))
			{
				ConvertLayoutProperties(document);
				converted = true;
			}

			if (fromVersion < new Version(10, 87) && toVersion >= new Version(10, 87))
            {
				ConvertMasterPageProperty(document, settings.Model);
				converted = true;
			}

			if (fromVersion < new Version(10, 88) && toVersion >= new Version(10, 88))
			{
				ConvertConfirmMessageProperty(document);
				converted = true;
			}

            if (fromVersion < new Version(10, 88) && toVersion >= new Version(10, 88))
            {
                ConvertConfirmMessageProperty(document);
                converted = true;
            }

            if (fromVersion < new Version(10, 95) && toVersion >= new Version(10, 95))
            {
                ConvertPageAndDisplayPageCount(document);
                converted = true;
            }

            if (fromVersion < new Version(10, 96) && toVersion >= new Version(10, 96))
            {
                // When the parent object is not a Transaction, the cast gives null and the step
                // does nothing, yet converted is still set to true.
                ConvertSecurityNameActions(document, settings.ParentObject as Transaction);
                converted = true;
            }

			if (fromVersion < new Version(11, 1) && toVersion >= new Version(11, 1))
			{
				ConvertActionLayoutProperty(document);
				converted = true;
			}

			if (fromVersion < new Version(11, 2) && toVersion >= new Version(11, 2))
			{
				ConvertConfirmMessagePropertyToExpression(document);
				converted = true;
			}

			if (fromVersion < new Version(11, 3) && toVersion >= new Version(11, 3))
			{
				ConvertGridColumnProperties(document);
				converted = true;
			}

			if (fromVersion < new Version(11, 5) && toVersion >= new Version(11, 5))
			{
				this.ConvertAttributeListProperties(document);
				converted = true;
			}

			if (fromVersion < new Version(12, 1) && toVersion >= new Version(12, 1))
			{
				this.UpdateNumericManualInputTypeProperty(document);
				converted = true;
			}

			if (fromVersion < new Version(12, 2) && toVersion >= new Version(12, 2))
			{
				this.UpdateDateRangeInputTypeProperty(document);
				converted = true;
			}

			if (fromVersion < new Version(13, 2) && toVersion >= new Version(13, 2))
			{
				// From this threshold on, each step reports its own change flag, which is OR-ed
				// into the result instead of being forced to true.
				converted |= ConvertComboActions(document);
			}

			if (fromVersion < new Version(13, 3) && toVersion >= new Version(13, 3))
			{
				converted |= ConvertDatasourceFromProperty(document);
			}

			if (fromVersion < new Version(13, 4) && toVersion >= new Version(13, 4))
			{
				converted |= ConvertControlInfoDatasourceProperties(settings.Model, document);
			}

			if (fromVersion < new Version(14, 0) && toVersion >= new Version(14, 0))
			{
				converted |= ConvertNoSkipProperty(settings.Model, document);
			}

			if (fromVersion < new Version(14, 4) && toVersion >= new Version(14, 4))
			{
				converted |= InstanceConverterHelper.ConvertControlInfoProperties(document);
			}

			if (fromVersion < new Version(14, 5) && toVersion >= new Version(14, 5))
			{
				converted |= InstanceConverterHelper.ConvertVariableDefinitionIsCollectionProperty(document);
			}

			if (fromVersion < V14_6 && toVersion >= V14_6)
			{
				converted |= ConvertItemDescriptionDefault(settings.Model, document, settings.ParentObject as Transaction);
			}

			if (fromVersion < V14_7 && toVersion >= V14_7)
			{
				converted |= VersionAdapters.SetSecurityProperty(settings.Model, document);
			}

			return converted;
		}

		/// <summary>
		/// Returns false at once when there is no transaction. Otherwise it hands every
		/// filterAttribute element to the shared helper and ORs each result, so one changed node is
		/// enough to report a change.
		/// </summary>
		private bool ConvertItemDescriptionDefault(KBModel model, XmlDocument document, Transaction transaction)
		{
			bool changed = false;

			if (transaction == null)
				return changed;

			XmlNodeList nodes = document.SelectNodes("//filterAttribute");
			foreach (XmlNode node in nodes)
			{
				changed |= VersionAdapters.ConvertNodeItemDescriptionDefault(node, model, transaction, "basedOn", "description", true);
			}

			return changed;
		}

		/// <summary>
		/// Picks one of three layout helpers for every element that carries noSkip. "false",
		/// compared case-insensitively, means a new row. For any other value, an empty description
		/// means the same cell: either no description attribute together with an empty model
		/// default, or a description attribute with value "". Everything else means a new cell.
		/// Example: noSkip="True" description="" goes to SetNoSkipToSameCell. changed is true as
		/// soon as any such element exists.
		/// </summary>
		private bool ConvertNoSkipProperty(KBModel model, XmlDocument document)
		{
			bool changed = false;
			XmlNodeList nodes = document.SelectNodes("//*[@noSkip]");
			foreach (XmlNode node in nodes)
			{
				if (node.Attributes["noSkip"].Value.ToLower() == "false")
				{
					InstanceConverterHelper.SetNoSkipToNewRow(node);
				}
				else if ((node.Attributes["description"] == null && InstanceConverterHelper.DefaultDescriptionIsEmpty(model, node, false)) ||
						(node.Attributes["description"] != null && node.Attributes["description"].Value == ""))
				{
					InstanceConverterHelper.SetNoSkipToSameCell(node);
				}
				else
				{
					InstanceConverterHelper.SetNoSkipToNewCell(node);
				}
				changed = true;
			}
			return changed;
		}

		/// <summary>
		/// Moves each legacy controlInfo attribute into the custom property of the same meaning.
		/// Only a missing attribute is skipped, so even an empty value is copied and counts as a
		/// change.
		/// </summary>
		private bool ConvertControlInfoDatasourceProperties(KBModel model, XmlDocument document)
		{
			bool changed = false;
			XmlNodeList nodes = document.SelectNodes("//controlInfo");
			foreach (XmlNode node in nodes)
			{
				string dataProviderParameters = node.Attributes["parameters"]?.Value;

				if (dataProviderParameters != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, ControlInfo.DatasourceDataproviderParametersProperty.PropertyName, dataProviderParameters);
					changed = true;
				}

				string instantiatedAttributes = node.Attributes["instantiatedAttributes"]?.Value;
				if (instantiatedAttributes != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, PropertyDefinitions.ControlInfo.InstantiatedAttributesProperty.PropertyName, instantiatedAttributes);
					changed = true;
				}

				string conditions = node.Attributes["conditions"]?.Value;
				if (conditions != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, PropertyDefinitions.ControlInfo.ConditionsProperty.PropertyName, conditions);
					changed = true;
				}

				string sortDescriptions = node.Attributes["sortDescriptions"]?.Value;
				if (sortDescriptions != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, PropertyDefinitions.ControlInfo.SortDescriptionsProperty.PropertyName, sortDescriptions);
					changed = true;
				}

				string dataProviderItemValues = node.Attributes["dataProviderItemValue"]?.Value;
				if (dataProviderItemValues != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, PropertyDefinitions.ControlInfo.DataProviderItemValuesProperty.PropertyName, dataProviderItemValues);
					changed = true;
				}

				string dataProviderItemDescriptions = node.Attributes["dataProviderItemDescription"]?.Value;
				if (dataProviderItemDescriptions != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, PropertyDefinitions.ControlInfo.DataProviderItemDescriptionsProperty.PropertyName, dataProviderItemDescriptions);
					changed = true;
				}

				string dataProvider = node.Attributes["dataProvider"]?.Value;
				if (dataProvider != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, "DataProvider", dataProvider);
					changed = true;
				}

				string itemValues = node.Attributes["itemValue"]?.Value;
				if (itemValues != null)
				{
					// Item values and descriptions hold attribute references, so they go through a
					// helper that resolves them against the model and reports its own change flag.
					changed |= InstanceConverterHelper.ConvertAttributeReferenceToCustomProperty(model, node, itemValues, ControlInfo.ItemValuesProperty.PropertyName);
				}

				string itemDescriptions = node.Attributes["itemDescription"]?.Value;
				if (itemDescriptions != null)
				{
					changed |= InstanceConverterHelper.ConvertAttributeReferenceToCustomProperty(model, node, itemDescriptions, "ItemDescriptions");
				}
			}

			return changed;
		}

		/// <summary>
		/// Copies dataSourceFrom into the DatasourceFrom custom property on every controlInfo that
		/// has it. Only a missing attribute is skipped.
		/// </summary>
		private bool ConvertDatasourceFromProperty(XmlDocument document)
		{
			bool changed = false;
			XmlNodeList nodes = document.SelectNodes("//controlInfo");
			foreach (XmlNode node in nodes)
			{
				string datasourceFromProperty = node.Attributes["dataSourceFrom"]?.Value;
				if(datasourceFromProperty != null)
				{
					XmlHelpers.SetCustomXmlProperty(node, ControlInfo.DatasourceFromProperty.PropertyName, datasourceFromProperty);
					changed = true;
				}
			}

			return changed;
		}

		/// <summary>
		/// Inside each actions element, every actionInCombo becomes an action and every comboAction
		/// becomes an actionGroup. Each new element gets cloned attributes and deep-cloned
		/// children. The node lists are copied with ToList first so that replacing nodes during the
		/// loop does not disturb enumeration. The actionInCombo loop runs first, so
		/// oldNode.ParentNode is still the original comboAction when its name is read for
		/// prefixing.
		/// </summary>
		private bool ConvertComboActions(XmlDocument document)
		{
			bool changed = false;

			foreach (XmlNode actions in document.SelectNodes("//actions").Cast<XmlNode>().ToList())
			{
				foreach (XmlNode oldNode in actions.SelectNodes(".//actionInCombo").Cast<XmlNode>().ToList())
				{
					XmlNode newnode = document.CreateNode(XmlNodeType.Element, "action", "");
					foreach (XmlAttribute attribute in oldNode.Attributes)
					{
						// Clone gives an unattached copy; an attribute already owned by oldNode
						// cannot be appended to a second element.
						newnode.Attributes.Append((XmlAttribute)attribute.Clone());
					}
					foreach (XmlNode node in oldNode.ChildNodes)
					{
						newnode.AppendChild(node.CloneNode(true));
					}

					// Esto es necesario por si al convertir el combo accion quedan repetidos los nombres de las
					// action con ActionGroup y action en el mismo nivel.
					if (actions.SelectNodes(".//action").Cast<XmlNode>().Any(a => a.Attributes["name"].Value == newnode.Attributes["name"].Value))
                    {
						if (String.IsNullOrEmpty(newnode.Attributes["caption"]?.Value))
						{
							newnode.SetXmlProperty("caption", newnode.Attributes["name"].Value);
						}

						newnode.Attributes["name"].Value = oldNode.ParentNode.Attributes["name"].Value + "_" + newnode.Attributes["name"].Value;
                    }

					// ReplaceChild keeps the new element in the same position among its siblings.
					oldNode.ParentNode.ReplaceChild(newnode, oldNode);
					changed = true;
				}

				foreach (XmlNode oldNode in actions.SelectNodes(".//comboAction").Cast<XmlNode>().ToList())
				{
					XmlNode newnode = document.CreateNode(XmlNodeType.Element, "actionGroup", "");
					foreach (XmlAttribute attribute in oldNode.Attributes)
					{
						newnode.Attributes.Append((XmlAttribute)attribute.Clone());
					}
					foreach (XmlNode node in oldNode.ChildNodes)
					{
						newnode.AppendChild(node.CloneNode(true));
					}
					oldNode.ParentNode.ReplaceChild(newnode, oldNode);
					changed = true;
				}
			}
			return changed;
		}

        /// <summary>
        /// Every filterAttribute whose filterType is DateRange gets dateRangeManualInputType set to
        /// TwoFields.
        /// </summary>
        private void UpdateDateRangeInputTypeProperty(XmlDocument document)
        {
            XmlNodeList nodes = document.SelectNodes("//filterAttribute[@filterType='DateRange']");
            foreach (XmlNode node in nodes)
            {
                node.SetXmlProperty("dateRangeManualInputType", "TwoFields");
            }
        }

        /// <summary>
        /// Only the exact value Fields is renamed to TwoFields; any other value is left as it is.
        /// </summary>
        private void UpdateNumericManualInputTypeProperty(XmlDocument tmpDocument)
        {
            XmlNodeList attributes = tmpDocument.SelectNodes("//filterAttribute[@numericRangeManualInputType='Fields']");
            foreach (XmlNode attribute in attributes)
            {
                attribute.Attributes["numericRangeManualInputType"].Value = "TwoFields";
            }
        }

        /// <summary>
        /// The custom properties of filter and filterAttribute elements are stored as an XML string
        /// in an attribute. The string is parsed, and the first Property named
        /// genericFilterConditionAttributes or conditionAttributes has its list separators changed
        /// from semicolons to commas, e.g. "A;B;C" becomes "A,B,C". The string is written back even
        /// when no property matched. LoadXml throws if the stored value is not well-formed XML.
        /// </summary>
        private void ConvertAttributeListProperties(XmlDocument document)
        {
            XmlNodeList nodesToConvert = document.SelectNodes("//filter | //filterAttribute");
            foreach (XmlNode node in nodesToConvert)
            {
                XmlAttribute attrCustomProps = node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                if (attrCustomProps != null)
                {
                    string customProps = attrCustomProps.Value;
                    XmlDocument customPropsDoc = new XmlDocument();
                    customPropsDoc.LoadXml(customProps);
                    XmlNode conditionAttributesNode = customPropsDoc.SelectSingleNode("//Property/Name[text()='genericFilterConditionAttributes'] | //Property/Name[text()='conditionAttributes']");
                    if (conditionAttributesNode != null)
                    {
                        // Expects the matched Property to have a Value child alongside its Name.
                        XmlNode valueNode = conditionAttributesNode.ParentNode.SelectSingleNode("./Value");
                        valueNode.InnerText = valueNode.InnerText.Replace(";", ",");
                    }
                    attrCustomProps.Value = customPropsDoc.OuterXml;
                }
            }
        }

        /// <summary>
        /// For each attributes element directly under a prompt, the helper is given the prompt and
        /// that element with the same attribute name for each of the four grid settings.
        /// </summary>
        private void ConvertGridColumnProperties(XmlDocument document)
        {
            XmlNodeList attributesNodes = document.SelectNodes("//prompt/attributes");
            foreach (XmlNode attributesNode in attributesNodes)
            {
                XmlNode promptNode = attributesNode.ParentNode; // They are both in the same <prompt> node.
                InstanceConverterHelper.CopyAttributeValueIfExists(promptNode, "conditions", attributesNode, "conditions");
                InstanceConverterHelper.CopyAttributeValueIfExists(promptNode, "pageCount", attributesNode, "pageCount");
                InstanceConverterHelper.CopyAttributeValueIfExists(promptNode, "hidePagingBarIfOnePage", attributesNode, "hidePagingBarIfOnePage");
                InstanceConverterHelper.CopyAttributeValueIfExists(promptNode, "useBaseTrn", attributesNode, "useBaseTrn");
            }
        }

        /// <summary>
        /// Wrapping the stored text in double quotes turns it into a string-literal expression,
        /// e.g. Are you sure? becomes "Are you sure?". The step is not idempotent, so it relies on
        /// the version gate to run only once per document. It runs after the 10.88 reset of
        /// deprecated default messages.
        /// </summary>
        private void ConvertConfirmMessagePropertyToExpression(XmlDocument document)
        {
            XmlNodeList confirmMessages = document.SelectNodes("//action");
            foreach (XmlNode actionNode in confirmMessages)
            {
                if (actionNode.Attributes["confirmMessage"] != null)
                {
                    //Surround confirm message with quotes
                    actionNode.Attributes["confirmMessage"].Value = "\"" + actionNode.Attributes["confirmMessage"].Value + "\"";
                }
            }
        }

		/// <summary>
		/// For each action or comboAction that has a layout attribute, builds a one-property bag
		/// with a string layout property. It serializes the bag into
		/// PATTERN_ELEMENT_CUSTOM_PROPERTIES. The layout attribute itself is not removed here.
		/// </summary>
		private void ConvertActionLayoutProperty(XmlDocument document)
		{
			var actions = document.SelectNodes("//action  | //comboAction");
			foreach (XmlNode actionNode in actions)
			{
				if (actionNode.Attributes["layout"] != null)
				{
					string layout = actionNode.Attributes["layout"].Value;
					PropDefinitionCollection propDefCollecion = new PropDefinitionCollection();
					PropDefinition propDef = new PropDefinition("layout", typeof(string));
					propDefCollecion.Add(propDef);
					PropertiesObject actionProps = new PropertiesObject(propDefCollecion);
					actionProps.SetPropertyValue("layout", layout);
					actionNode.SetXmlProperty("PATTERN_ELEMENT_CUSTOM_PROPERTIES", actionProps.SerializeToXml());
				}
			}
		}

		/// <summary>
		/// Only actions with a non-empty activityName get the transaction name and the entity
		/// security name. Nothing happens when the instance does not belong to a transaction.
		/// actionInCombo is included because this step runs before those elements are renamed at
		/// 13.2.
		/// </summary>
		private void ConvertSecurityNameActions(XmlDocument document, Transaction transaction)
		{
			if (transaction != null)
			{
				XmlNodeList actions = document.SelectNodes("//action | //actionInCombo");
				foreach (XmlNode actionNode in actions)
				{
					if (actionNode.Attributes["activityName"] != null && actionNode.Attributes["activityName"].Value != String.Empty)
					{
						actionNode.SetPropertyAndAddAttribute("transactionName", transaction.Name);
						actionNode.SetPropertyAndAddAttribute("entityName", EntitySecurityNameTrnProperty.Instance.GetValue(transaction));
					}
				}
			}
		}

		/// <summary>
		/// For every attributes element, the deprecated defaults for pageCount and page are reset
		/// first. The page attribute is read only after that reset, so it reflects the helper's
		/// result.
		/// </summary>
		private void ConvertPageAndDisplayPageCount(XmlDocument document)
        {
            XmlNodeList grids = document.SelectNodes("//attributes");
            foreach (XmlNode gridNode in grids)
            {
                InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(gridNode, "pageCount");
                InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(gridNode, "page");

                XmlAttribute pageAtrribute = gridNode.Attributes["page"];
                // "<unlimited>" is mapped to "0". Any other page value that does not parse as an
                // int is removed, e.g. "20" is kept and "abc" is dropped.
                if (pageAtrribute != null && pageAtrribute.Value == "<unlimited>")
                {
                    gridNode.Attributes["page"].Value = "0";
                }
                else
                {
                    int pageValue = 0;
                    if (pageAtrribute != null && !int.TryParse(pageAtrribute.Value, out pageValue))
                    {
                        gridNode.Attributes.Remove(pageAtrribute);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the deprecated-default reset on the confirmMessage attribute of every action
        /// element.
        /// </summary>
        private void ConvertConfirmMessageProperty(XmlDocument document)
        {
			XmlNodeList confirmMessages = document.SelectNodes("//action");
            foreach (XmlNode actionNode in confirmMessages)
            {
                InstanceConverterHelper.ResetPropertyIfDeprecatedDefault(actionNode, "confirmMessage");
            }
        }

        private void ConvertMasterPageProperty(XmlDocument document, KBModel model)
        {
            XmlNodeList nodesPrompt = document.SelectNodes("//prompt");
            foreach (XmlNode node in nodesPrompt)
            {
                ConvertMasterPageProperty(node, model);
            }
        }

        private void ConvertMasterPageProperty(XmlNode masterPageNode, KBModel model)
        {
            if (masterPageNode.Attributes["masterPage"] != null && masterPageNode.Attributes["masterPage"].Value != "<default>" && masterPageNode.Attributes["masterPage"].Value != "GetFromLayoutObject")
            {
                XmlAttribute customPropsAtt = masterPageNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
                PropDefinitionCollection propDefCollecion = new PropDefinitionCollection();
                PropDefinition masterPagePropDef = new PropDefinition("MasterPageObject", typeof(WebPanelReference));
                propDefCollecion.Add(masterPagePropDef);
                PropertiesObject actionProps = new PropertiesObject(propDefCollecion);

                if (customPropsAtt == null)
                {
                    customPropsAtt = masterPageNode.OwnerDocument.CreateAttribute("PATTERN_ELEMENT_CUSTOM_PROPERTIES");
                    masterPageNode.Attributes.Append(customPropsAtt);
                }

                if (masterPageNode.Attributes["masterPage"].Value == "<none>")
                {
                    actionProps.SetPropertyValue("MasterPageObject", new WebPanelReference());
                    customPropsAtt.Value = actionProps.SerializeToXml();
                    return;
                }

                WebPanel masterPageObject = WebPanel.Get(model, new QualifiedName("", masterPageNode.Attributes["masterPage"].Value));
                if (masterPageObject != null)
                {
                    WebPanelReference reference = new WebPanelReference(masterPageObject);
                    actionProps.SetPropertyValue("MasterPageObject", reference);
                    customPropsAtt.Value = actionProps.SerializeToXml();
                }
            }
        }

        /// <summary>
        /// SelectSingleNode("instance") finds the root element named instance. If it is missing,
        /// instanceNode is null and the call below throws.
        /// </summary>
        private void ConvertLayoutProperties(XmlDocument document)
        {
            XmlNode instanceNode = document.SelectSingleNode("instance");
            ConvertTopLayoutPropertyToObject(instanceNode, "PromptLayout", "//prompt", "LayoutObject");
            ConvertTopLayoutPropertyToObject(instanceNode, "ResponsivePromptLayout", "//prompt", "ResponsiveLayoutObject");
        }

        /// <summary>
        /// When the instance element has a non-empty oldProperty, its value is copied into
        /// newProperty on every node matching the XPath. That attribute is created where missing
        /// and overwritten where present. Because the XPath starts with //, it searches the whole
        /// document. The old attribute on the instance is kept.
        /// </summary>
        private void ConvertTopLayoutPropertyToObject(XmlNode instanceNode, string oldProperty, string newNodeXPath, string newProperty)
        {
            if (instanceNode.Attributes[oldProperty] != null && !string.IsNullOrEmpty(instanceNode.Attributes[oldProperty].Value))
            {
                XmlNodeList promptNodes = instanceNode.SelectNodes(newNodeXPath);
                foreach(XmlNode promptNode in promptNodes)
                {
                    XmlAttribute attribute = promptNode.Attributes[newProperty];
                    if (attribute == null)
                    {
                        attribute = promptNode.OwnerDocument.CreateAttribute(newProperty);
                        promptNode.Attributes.Append(attribute);
                    }

                    attribute.Value = instanceNode.Attributes[oldProperty].Value;
                }
            }
        }

		/// <summary>
		/// Hands each prompt element to the shared grid-conditions converter, which receives the
		/// model.
		/// </summary>
		private void ConvertConditions(XmlDocument document, KBModel model)
		{
			XmlNodeList nodesPrompt = document.SelectNodes("//prompt");
			foreach (XmlNode node in nodesPrompt)
			{
				ConditionsHelper.ConvertGridConditions(node, model);
			}
		}

		/// <summary>
		/// Flattens each filter by taking out its first attributes child. Its responsiveSizes and
		/// descriptionsLayout values are lifted onto the filter, and its children are moved to the
		/// end of the filter. Appending an attribute whose name already exists replaces the
		/// existing one in the collection.
		/// </summary>
		private void ConvertFiltersStructure(XmlDocument document)
		{
			XmlNodeList nodes = document.SelectNodes("//filter");
			foreach(XmlNode node in nodes)
			{
				XmlNode attributesNode = node.SelectSingleNode("./attributes");
				if (attributesNode != null)
				{
					node.RemoveChild(attributesNode);

					if (attributesNode.Attributes["responsiveSizes"] != null)
					{
						node.Attributes.Append(document.CreateAttribute("responsiveSizes"));
						node.Attributes["responsiveSizes"].Value = attributesNode.Attributes["responsiveSizes"].Value;
					}

					if (attributesNode.Attributes["descriptionsLayout"] != null)
					{
						node.Attributes.Append(document.CreateAttribute("descriptionsLayout"));
						node.Attributes["descriptionsLayout"].Value = attributesNode.Attributes["descriptionsLayout"].Value;
					}

					// AppendChild moves the node out of attributesNode, so FirstChild advances
					// each pass. A foreach over ChildNodes would skip nodes as the list shrinks.
					while(attributesNode.FirstChild != null)
					{
						node.AppendChild(attributesNode.FirstChild);
					}
				}
			}
		}

		/// <summary>
		/// Element names treated as layout items that may share a row; any other child always forms
		/// a row of its own.
		/// </summary>
		static string[] iitemNodes = new string[] { "attribute", "variable", "filterAttribute" };

		/// <summary>
		/// Groups the parent's children into table rows. An item starts a new row unless it has a
		/// noSkip attribute whose value is not exactly "False"; this comparison is case-sensitive.
		/// Any other child, including comment nodes, gets its own row and ends the current one.
		/// Example: A (no noSkip), B (noSkip="True"), C (no noSkip), group G gives [[A,B],[C],[G]].
		/// The empty list left after G is not added at the end.
		/// </summary>
		public static List<List<XmlNode>> GetTableRows(XmlNode parent)
		{
			List<List<XmlNode>> rows = new List<List<XmlNode>>();
			bool isNewRow = true;
			List<XmlNode> childs = new List<XmlNode>();

			foreach (XmlNode child in parent.ChildNodes)
			{
				if (iitemNodes.Contains(child.Name))
				{
					if (child.Attributes["noSkip"] == null || child.Attributes["noSkip"].Value == "False")
					{
						if (!isNewRow)
						{
							if (childs != null)
							{
								rows.Add(childs);
							}
							childs = new List<XmlNode>();
						}
					}
					childs.Add(child);
					isNewRow = false;
				}
				else
				{
					if (!isNewRow && childs != null)
					{
						rows.Add(childs);
					}
					childs = new List<XmlNode>();
					childs.Add(child);
					rows.Add(childs);
					childs = new List<XmlNode>();
					isNewRow = true;
				}
			}

			if (childs != null && childs.Count > 0)
			{
				rows.Add(childs);
			}

			return rows;
		}

		/// <summary>
		/// For every element with a labelSize, the digits before % are taken as the percentage,
		/// e.g. "25%" gives 25. A value with no such match makes Matches()[0] throw. Elements that
		/// share a parent are handled one after another. Each pass re-reads the responsiveSizes
		/// written by the previous pass, so their label widths accumulate in one value.
		/// </summary>
		private bool FixLabelSizes(XmlDocument document)
		{
			var regex = new System.Text.RegularExpressions.Regex(@"(\d+)%");

			foreach (XmlNode n in document.SelectNodes("//*[@labelSize]"))
			{
				// 1. Extract the value from the attribute
				var value = n.Attributes["labelSize"].Value;

				// should check if the attr is a number percentage but anyway..
				uint percentage = uint.Parse(regex.Matches(value)[0].Groups[1].Value);

				// 2. Apply the old value to the control (that it is the parent)
				var parent = n.ParentNode;

				var rows = GetTableRows(parent);
				// Each row's column count, e.g. [[A,B],[C]] gives [2,1]; PropagateDefaults is
				// given these counts.
				var rowColumns = rows.Select(list => list.Count).ToArray();

				LanviRaResponsiveSizes sizes = null;
				if (parent.Attributes["responsiveSizes"] != null)
				{
					sizes = (LanviRaResponsiveSizes)new LanviRaResponsiveSizesConverter().ConvertFrom(parent.Attributes["responsiveSizes"].Value);
				}
				else
				{
					sizes = new LanviRaResponsiveSizes();
				}

				sizes.PropagateDefaults(rowColumns);

				int row, col;
				GetItemPositionInParent(n, rows, out row, out col);

				// Only scales other than None receive the width. For B in [[A,B],[C]], each such
				// scale's Rows[0].Cells[1] gets LabelWidthPercentage 25 and LabelWidthIsDefault
				// false, if that cell exists.
				var notDefaultValues = sizes.Values.Where(sv => sv.Scale != ResponsiveScale.None);

				foreach (ResponsiveScaleValues sv in notDefaultValues)
				{
					if (row < sv.Rows.Count && col < sv.Rows[row].Cells.Count)
					{
						ResponsiveCellValues rc = sv.Rows[row].Cells[col];
						rc.LabelWidthIsDefault = false;
						rc.LabelWidthPercentage = percentage;
					}
				}

				if (parent.Attributes["responsiveSizes"] == null)
					parent.Attributes.Append(document.CreateAttribute("responsiveSizes"));

				parent.Attributes["responsiveSizes"].Value = new LanviRaResponsiveSizesConverter().ConvertToString(sizes);
			}

			return true;
		}

		/// <summary>
		/// Finds the node by reference identity. If it is not found, row ends equal to rows.Count
		/// and column equals the last row's length, so the bounds check in FixLabelSizes is the
		/// caller's guard.
		/// </summary>
		private void GetItemPositionInParent(XmlNode dataNode, List<List<XmlNode>> rows, out int row, out int column)
		{
			row = 0;
			column = 0;

			foreach (var rowNodesList in rows)
			{
				column = 0;
				foreach (var node in rowNodesList)
				{
					if (node == dataNode)
						return;

					column++;
				}

				row++;
			}
		}

		/// <summary>
		/// These steps work on the loaded PatternInstance rather than raw XML, and report their
		/// changes the same way as ConvertBeforeRead.
		/// </summary>
		protected override bool ConvertAfterRead(PatternInstance instance, XmlDocument rawData, Version fromVersion, Version toVersion)
		{
			bool converted = false;
			if (fromVersion < new Version(10, 93) && toVersion >= new Version(10, 93))
			{
				ConvertOldOrders(instance);
				converted = true;
			}

			if (fromVersion < new Version(13, 0) && toVersion >= new Version(13, 0))
            {
                VersionAdapterDescriptionResolver.ConvertDefaultDescriptions(instance);
                converted = true;
            }

			if (fromVersion < new Version(13, 1) && toVersion >= new Version(13, 1))
			{
				converted |= ConvertPropertiesToGenerateGridSettings(instance);
			}

			return converted;
		}

		/// <summary>
		/// Applies only when the root element's webFormDefaults is "Responsive Web Design". Then
		/// every prompt that the helper says is not generating grid settings, judged from the
		/// listed property names, gets generateGridSettings set to false.
		/// </summary>
		private bool ConvertPropertiesToGenerateGridSettings(PatternInstance instance)
		{
			bool converted = false;

			if(instance.PatternPart.RootElement.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design")
			{
				var promptElements = instance.PatternPart.SelectElements("//prompt");

				foreach(var promptElement in promptElements)
				{					
					if (!InstanceConverterHelper.IsGeneratingGridSettings(promptElement, "allowGridViewPersistence", "pageOptions", "pagingMode", "page", "attributes",
						"", "orders", "order", "simpleOrder", "AllowRuntimeColumnSelection"))
					{
						promptElement.Attributes.SetPropertyValue("generateGridSettings", false);
						converted = true;
					}
				}
			}

			return converted;
		}

		/// <summary>
		/// Within each orders element, orders with exactly one child are grouped by that child's
		/// attribute entity key. A group of one or two orders is collapsed into one simpleOrder.
		/// Example: two orders on attribute X, one ascending named "Name (A-Z)" and one descending
		/// named "Name (Z-A)", give direction Both with those two captions. Two orders that are
		/// both ascending match no case and are left in place.
		/// </summary>
		private void ConvertOldOrders(PatternInstance instance)
		{
			var ordersElements = instance.PatternPart.SelectElements("//orders");
			foreach (PatternInstanceElement orders in ordersElements)
			{
				var oldOrdersByAttribute = new Dictionary<EntityKey, List<PatternInstanceElement>>();

				foreach (PatternInstanceElement order in orders.Children)
				{
					if(order.Children.Count == 1)
					{
						var attReference = order.Children.First().Attributes.GetPropertyValue<KBObjectReference>("attributeReference").EntityKey;
						if (!oldOrdersByAttribute.ContainsKey(attReference))
						{
							oldOrdersByAttribute[attReference] = new List<PatternInstanceElement>();
						}

						oldOrdersByAttribute[attReference].Add(order);
					}
				}

				foreach (var key in oldOrdersByAttribute.Keys)
				{
					var simpleOrders = oldOrdersByAttribute[key];

					if(simpleOrders.Count <= 2)
					{
						var simpleOrder = orders.Children.CreateChildElement("simpleOrder");
						simpleOrder.Attributes.SetPropertyValue("attributeReference", new KBObjectReference(key));
						var ascending = simpleOrders.FirstOrDefault(order => order.Children.First().Attributes.GetPropertyValue<bool>("ascending"));
						var descending = simpleOrders.FirstOrDefault(order => !order.Children.First().Attributes.GetPropertyValue<bool>("ascending"));

						bool converted = false;
						if (ascending != null && descending != null && simpleOrders.Count == 2)
						{
							simpleOrder.Attributes.SetPropertyValue("direction", "Both");
							simpleOrder.Attributes.SetPropertyValue("ascendingCaption", ascending.Attributes.GetPropertyValue<string>("name"));
							simpleOrder.Attributes.SetPropertyValue("descendingCaption", descending.Attributes.GetPropertyValue<string>("name"));
							converted = true;
						}
						else if (ascending != null && simpleOrders.Count == 1)
						{
							simpleOrder.Attributes.SetPropertyValue("direction", "Ascending");
							simpleOrder.Attributes.SetPropertyValue("ascendingCaption", ascending.Attributes.GetPropertyValue<string>("name"));
							converted = true;
						}
						else if (descending != null && simpleOrders.Count == 1)
						{
							simpleOrder.Attributes.SetPropertyValue("direction", "Descending");
							simpleOrder.Attributes.SetPropertyValue("descendingCaption", descending.Attributes.GetPropertyValue<string>("name"));
							converted = true;
						}

						if (converted)
						{
							// The first grouped order is the earliest of its group in Children.
							// Removing it and the later ones does not shift that index, so
							// simpleOrder takes the original position.
							var index = orders.Children.IndexOf(simpleOrders.First());
							orders.Children.RemoveAll(simpleOrders);
							orders.Children.Insert(index, simpleOrder);
						}
					}
				}
			}
		}
	}
}
