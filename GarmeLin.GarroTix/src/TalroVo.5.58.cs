/*
 * Rewrites pattern instance XML into a newer layout, changing the nodes in place. Print and Excel
 * actions become attributes on a modes element. Link, selection, view and tab parameters,
 * attributes, variables, order attributes and filters get renamed elements and attributes, and
 * their name or domain values are turned into object references by inherited helpers. Within each
 * method the steps are ordered so that XPath selections still match element names that have not
 * yet been renamed. PostConversionConvertLink checks link targets against the current model and
 * falls back to a placeholder web panel.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal class TalroVo: PatternImportHelper
	{		
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
            // An existing modes child is reused, so the new attributes are added to it rather than
            // to a second element.
            XmlNode modesNode = objectNode.SelectSingleNode("modes");
            if (modesNode == null)
            {
                modesNode = objectNode.OwnerDocument.CreateElement("modes");
                objectNode.AppendChild(modesNode);
            }

            bool hasPrint = false;
            bool hasExcel = false;
            string printCondition = string.Empty;
            string excelCondition = string.Empty;
            // If several actions share a name, the last one with a condition sets that condition.
            // For example, a single Print action with condition "X" and no Excel action gives
            // Report="<default>", ReportCondition="X" and Export="False".
            foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
            {
                if (actionNode.Attributes["name"].Value == "Excel")
                {
                    hasExcel = true;
                    if (actionNode.Attributes["condition"] != null)
                    {
                        excelCondition = actionNode.Attributes["condition"].Value;
                    }
                }
                if (actionNode.Attributes["name"].Value == "Print")
                {
                    hasPrint = true;
                    if (actionNode.Attributes["condition"] != null)
                    {
                        printCondition = actionNode.Attributes["condition"].Value;
                    }
                }
            }

            AddStandardMode(modesNode, "Report", hasPrint, printCondition);
            AddStandardMode(modesNode, "Export", hasExcel, excelCondition);
		}

		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute attribute;

			// XmlAttributeCollection.Append replaces an attribute that already has the same name,
			// so calling this again for a mode overwrites the earlier value.
			attribute = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				attribute.Value = "<default>";
			}
			else
			{
				attribute.Value = "False";
			}
			modesNode.Attributes.Append(attribute);

            // An empty condition means no condition attribute is written at all.
            if (condition != string.Empty) 
            {
                XmlAttribute conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.Value = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
        }

        public void ConvertLink(XmlDocument instanceFile)
		{
			// These steps select by the old names "parameters" and "parameter", so the child-level
			// steps must run before the parent elements are renamed.
			SelectNodesAndRemoveAmpersand(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			SelectNodesAndRenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			SelectNodesAndRenameElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			SelectNodesAndRenameElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach (XmlElement link in instanceFile.SelectNodes("//link"))
			{
				// The web panel is looked up by its name with any ampersand removed and "H" put in
				// front.
				if (currentModel.GetObject(ObjClass.WebPanel, new QualifiedName("H" + RemoveAmpersand(link.Attributes["webpanel"].Value))) == null)
				{
					string linkErrorDescription = "Link to web panel " + link.Attributes["webpanel"].Value + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(linkErrorDescription);
					// The error is recorded against the link's great-grandparent node, not against
					// the link itself.
					LogInstanceError(link.ParentNode.ParentNode.ParentNode, linkErrorDescription);
					// The target is replaced by the placeholder panel's name, so the reference
					// conversion below still finds an existing object.
					link.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				ConvertToObjectReference(link, "webpanel", ObjClass.WebPanel);
			}
		}

		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// For each of the three containers, domain is renamed to basedOn before basedOn is
			// converted, because the conversion reads the renamed attribute.
			SelectNodesAndRenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			SelectNodesAndConvertToObjectReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			SelectNodesAndRemoveAmpersand(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			SelectNodesAndRenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			SelectNodesAndConvertToObjectReference(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			SelectNodesAndRemoveAmpersand(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			SelectNodesAndRenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			SelectNodesAndConvertToObjectReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			SelectNodesAndRemoveAmpersand(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			SelectNodesAndRenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			// This runs before the ampersand-named nodes become variables, so variables also get
			// their basedOn converted.
			SelectNodesAndConvertToObjectReference(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);

			// Once ampersand-named nodes become variable elements, the later "//attribute"
			// selections touch only real attributes.
			SelectNodesAndRenameElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
				{
					variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
				}

				// The value attribute stays in place, and a non-empty copy of it is added as
				// onLoadValue.
				if (variableNode.Attributes["value"] != null && !string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
				{
					XmlAttribute onLoadValueAttribute = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadValueAttribute.Value = variableNode.Attributes["value"].Value;
					variableNode.Attributes.Append(onLoadValueAttribute);
				}
			}

			// At this point the remaining name values are attribute names without an ampersand, so
			// they can be resolved as Attribute objects.
			SelectNodesAndRenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			SelectNodesAndConvertToObjectReference(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);

			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			SelectNodesAndRenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			SelectNodesAndConvertToObjectReference(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			// The element rename comes last because the two steps above select by
			// "orderAttribute". Only order attributes directly under an order element change their
			// element name.
			SelectNodesAndRenameElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//filterAttribute")) 
			{
				if (node.Attributes["saveState"].Value == "<default>")
				{
					node.Attributes["saveState"].Value = "True";
				}
				if (node.Attributes["saveState"].Value == "<defautl>")
				{
					node.Attributes["saveState"].Value = "True";
				}

				node.Attributes["name"].Value = RemoveAmpersand(node.Attributes["name"].Value);

				// The comparison ignores case, so "False" and "FALSE" also add readOnly="True".
				if (node.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute readOnlyAttribute = node.OwnerDocument.CreateAttribute("readOnly");
					readOnlyAttribute.Value = "True";
					node.Attributes.Append(readOnlyAttribute);
				}

				ConvertFilterControlInfo(node);
			}

			// Domain conversion runs after the loop, once names have lost their ampersands.
			SelectNodesAndRenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			SelectNodesAndConvertToObjectReference(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);

			FixVariableBasedOnProperty(instanceFile.DocumentElement, @"//filter/filterAttributes/filterAttribute", "name", "basedOn");

			// The container is renamed last because the basedOn fix above selects through
			// "filterAttributes".
			SelectNodesAndRenameElement(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfoElement;

			// A filter attribute without controlInfo is left unchanged.
			if (filterAttributeNode.SelectSingleNode("controlInfo") == null) 
			{
				return;
			}

			controlInfoElement = (XmlElement)(filterAttributeNode.SelectSingleNode("controlInfo"));
			// The itemValues rename runs before the two reference conversions, which read the
			// itemValue and itemDescription attributes as Attribute objects.
			SelectNodesAndRenameOccurrencesInChildNodes(controlInfoElement, "itemValues", "itemValue");
			ConvertToObjectReference(controlInfoElement, "itemValue", ObjClass.Attribute);
			ConvertToObjectReference(controlInfoElement, "itemDescription", ObjClass.Attribute);
		}
	}
}
