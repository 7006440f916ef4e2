/*
 * Rewrites pattern instance XML into a newer layout. Most methods pass XPath expressions to
 * inherited helpers that rename attributes and elements, set base properties and format variable
 * names, working on the document in place. The others move Print and Excel actions onto a "modes"
 * element and process filter attributes one by one. PostConversionConvertLink reads the renamed
 * link structure, so it must run after ConvertLink. It checks each link's target against the
 * inherited currentModel and falls back to the inherited _dummyWebPanelObject when the target is
 * missing.
 */
using System;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Reuses the first "modes" child of objectNode, or creates and appends one, so both mode
		/// attributes always land on a single element.
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = null;

			if (!isTabular)
			{
				modesNode = objectNode.SelectSingleNode("modes");
				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}
			else
			{
				modesNode = objectNode.SelectSingleNode("modes");
				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}
			}

			bool excelEnabled = false;
			bool printEnabled = false;
			string printConditionProperty = string.Empty, excelConditionProperty = String.Empty;

			XmlNodeList actions = objectNode.SelectNodes("actions/action");

			// Each action must have a name attribute, or reading it throws. If several actions
			// share a name, the last one with a condition sets that condition, and an action
			// without one keeps the earlier value.
			foreach (XmlNode action in actions)
			{
				if (action.Attributes["name"].Value == "Excel")
				{
					excelEnabled = true;
					if (action.Attributes["condition"] != null)
						excelConditionProperty = action.Attributes["condition"].Value;
				}
				if (action.Attributes["name"].Value == "Print")
				{
					printEnabled = true;
					if (action.Attributes["condition"] != null)
						printConditionProperty = action.Attributes["condition"].Value;
				}
			}

			// Both modes are written even when no matching action exists, so a missing Print
			// action still yields Report="False".
			AddStandardMode(modesNode, "Report", printEnabled, printConditionProperty);
			AddStandardMode(modesNode, "Export", excelEnabled, excelConditionProperty);
		}

		/// <summary>
		/// Example: mode "Export", hasMode true, condition "C" gives Export="&lt;default&gt;" and
		/// ExportCondition="C". XmlAttributeCollection.Append replaces an attribute of the same
		/// name, so a repeated call overwrites the earlier one.
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);

			if (hasMode)
			{
				modeAttribute.Value = "<default>";
			}
			else
			{
				modeAttribute.Value = "False";
			}
			modesNode.Attributes.Append(modeAttribute);

			// An empty condition adds no Condition attribute at all.
			if (condition != string.Empty)
			{
				XmlAttribute conditionModeAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionModeAttribute.Value = condition;
				modesNode.Attributes.Append(conditionModeAttribute);
			}
		}

		/// <summary>
		/// The order matters because each XPath still uses the old element names. Names are
		/// formatted and renamed to value while the path still reads parameters/parameter. Child
		/// parameter nodes are renamed before their parent, since the parent rename would break the
		/// "parameters" step in the earlier path.
		/// </summary>
		public void ConvertLink(XmlDocument instanceFile)
		{
			FormatVariableNames(instanceFile.DocumentElement, "//link/parameters/parameter", "name");

			// Rename name to value - property name changed
			RenameCaseInsensitiveAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");

			// Rename parameter to argument - node name changed
			RenameCaseInsensitiveNodes(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");

			// Rename parameters to arguments - node name changed
			RenameCaseInsensitiveNodes(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}


		/// <summary>
		/// Example: webpanel "Orders" is looked up as a web panel named "H" plus
		/// FormatName("Orders"). If none exists, the warning is logged twice and the attribute is
		/// replaced with the dummy panel's name. SetBaseProperty then runs for every link, whether
		/// replaced or not.
		/// </summary>
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string warningString;

			foreach (XmlElement linkElement in instanceFile.SelectNodes("//link"))
			{
				if (currentModel.GetByName(ObjClass.WebPanel, new QualifiedName("H" + FormatName(linkElement.Attributes["webpanel"].Value.ToString()))) == null)
				{
					warningString = "Link to web panel " + linkElement.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(warningString);
					LogInstanceError(linkElement.FirstChild.FirstChild.FirstChild, warningString);
					linkElement.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				SetBaseProperty(linkElement, "webpanel", ObjClass.WebPanel);
			}
		}

		/// <summary>
		/// For each of the three parameter kinds, domain is renamed to basedOn before
		/// SetBaseProperty, which looks for the new name.
		/// </summary>
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// Rename domain to basedOn - property name changed
			RenameCaseInsensitiveAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			SetBaseProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			FormatVariableNames(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			RenameCaseInsensitiveAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			SetBaseProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			FormatVariableNames(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			RenameCaseInsensitiveAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			SetBaseProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			FormatVariableNames(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}


		/// <summary>
		/// Attribute elements whose name starts with "&amp;" become variable elements. Only
		/// variables under an attributes parent are then processed. Example: name "&amp;Total",
		/// value "5" gives name "Total" and onLoadValue "5". An absent or empty value adds nothing.
		/// </summary>
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			RenameCaseInsensitiveAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			SetBaseProperty(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);

			RenameCaseInsensitiveNodes(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode attribute in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (attribute.Attributes["name"].Value.StartsWith("&"))
				{
					attribute.Attributes["name"].Value = attribute.Attributes["name"].Value.Substring(1);
				}

				if (attribute.Attributes["value"] == null)
					continue;

				if (string.IsNullOrEmpty(attribute.Attributes["value"].Value))
					continue;

				XmlAttribute onLoadValueAttr = attribute.OwnerDocument.CreateAttribute("onLoadValue");
				onLoadValueAttr.Value = attribute.Attributes["value"].Value;
				attribute.Attributes.Append(onLoadValueAttr);
			}

			// Runs after the variable rename, so only elements still named attribute get the
			// name-to-attribute change.
			RenameCaseInsensitiveAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			SetBaseProperty(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			// The name attribute is renamed while the element is still called orderAttribute. The
			// node rename only touches orderAttribute elements directly under order.
			RenameCaseInsensitiveAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			SetBaseProperty(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			RenameCaseInsensitiveNodes(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		public void ConvertFilters(XmlDocument instanceFile)
		{
			// Every filterAttribute must carry saveState, name and Enable attributes, or reading
			// them throws. Enable is lowercased before comparing, so "False" also adds
			// readOnly="True".
			foreach (XmlNode filterAttribute in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				if (filterAttribute.Attributes["saveState"].Value == "<default>")
					filterAttribute.Attributes["saveState"].Value = "True";

				if (filterAttribute.Attributes["saveState"].Value == "<defautl>")
					filterAttribute.Attributes["saveState"].Value = "True";

				filterAttribute.Attributes["name"].Value = FormatName(filterAttribute.Attributes["name"].Value);

				string enableProperty = filterAttribute.Attributes["Enable"].Value.ToLower();
				if (enableProperty == "false")
				{
					XmlAttribute readOnly = filterAttribute.OwnerDocument.CreateAttribute("readOnly");
					readOnly.Value = "True";
					filterAttribute.Attributes.Append(readOnly);
				}

				ConvertFilterControlInfo(filterAttribute);
			}

			// Set base attribute property to filter attributes with Domain configured
			RenameCaseInsensitiveAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");

			SetBaseProperty(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);

			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");

			// The container is renamed last because FixVariableBasedOnProperty's path still goes
			// through filterAttributes.
			RenameCaseInsensitiveNodes(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		/// <summary>
		/// Returns without changes when there is no controlInfo child. Otherwise only the first
		/// controlInfo child is converted.
		/// </summary>
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfoElement;

			if (filterAttributeNode.SelectSingleNode("controlInfo") == null)
			{
				return;
			}
			else
			{
				controlInfoElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");

			}

			// <parameters name='itemValue'> becomes itemValue[]
			ParameterValuesToCollectionValues(controlInfoElement, "itemValues", "itemValue");
			SetBaseProperty(controlInfoElement, "itemValue", ObjClass.Attribute);
			SetBaseProperty(controlInfoElement, "itemDescription", ObjClass.Attribute);
		}
	}
}
