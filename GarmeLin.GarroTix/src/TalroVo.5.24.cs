/*
 * Converts pattern instance XML from an older layout to a newer one in place. Most steps call base
 * helpers with an XPath selector to rename attributes, replace elements or resolve referenced
 * object names, and Excel and Print actions become mode attributes. Within a method, order
 * matters: an attribute is renamed before FixAttributeNodeName resolves it under its new name, and
 * container elements are replaced last so earlier selectors still match. PostConversionConvertLink
 * checks links against the current model and logs a warning and an instance error for each missing
 * web panel.
 */
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Finds or creates the modes child, then scans the actions for Excel (mapped to Export)
		/// and Print (mapped to Report). If an action name repeats, the last condition found wins.
		/// Example: one Print action with condition "x" and no Excel yields
		/// Report="&lt;default&gt;", ReportCondition="x", Export="False".
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode xmlNode = null;
			if (isTabular)
			{
				xmlNode = objectNode.SelectSingleNode("modes");
				if (xmlNode == null)
				{
					xmlNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(xmlNode);
				}
			}
			else
			{
				xmlNode = objectNode.SelectSingleNode("modes");
				if (xmlNode == null)
				{
					xmlNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(xmlNode);
				}
			}
			bool flag = false;
			bool flag2 = false;
			string value2 = string.Empty;
			string value = string.Empty;
			foreach (XmlNode item in objectNode.SelectNodes("actions/action"))
			{
				// An action without a name attribute throws a NullReferenceException here; names
				// other than Excel and Print are ignored.
				switch (item.Attributes["name"].InnerText)
				{
				case "Excel":
					flag = true;
					if (item.Attributes["condition"] != null)
					{
						value = item.Attributes["condition"].InnerText;
					}
					break;
				case "Print":
					flag2 = true;
					if (item.Attributes["condition"] != null)
					{
						value2 = item.Attributes["condition"].InnerText;
					}
					break;
				}
			}
			AddStandardMode(xmlNode, "Report", flag2, value2);
			AddStandardMode(xmlNode, "Export", flag, value);
		}

		/// <summary>
		/// Attributes.Append replaces any existing attribute of the same name, so calling this
		/// twice for one mode overwrites the earlier value rather than adding a duplicate.
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute xmlAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				xmlAttribute.InnerText = "<default>";
			}
			else
			{
				xmlAttribute.InnerText = "False";
			}
			modesNode.Attributes.Append(xmlAttribute);
			// An empty condition adds no condition attribute, so only actions that carried a
			// condition produce one.
			if (condition == string.Empty)
			{
				return;
			}
			XmlAttribute xmlAttribute2 = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
			xmlAttribute2.InnerText = condition;
			modesNode.Attributes.Append(xmlAttribute2);
		}

		public void ConvertLink(XmlDocument instanceFile)
		{
			// The name is processed by RenameKBParmAttribute before being renamed to value, and
			// parameter is replaced before its parent parameters, since the later steps select by
			// the earlier names.
			base.RenameKBParmAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			base.RenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			base.ReplaceAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			base.ReplaceAttribute(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string message = null;
			// FixAttributeNodeName runs for every link, including those just redirected to the
			// dummy web panel.
			foreach (XmlElement item in instanceFile.SelectNodes("//link"))
			{
				// The lookup uses "H" followed by the converted web panel name, and a missing
				// WebPanel triggers the warning branch.
				if (KBObject.Get(base.currentModel, Genexus.Common.ObjClass.WebPanel, new QualifiedName("H" + GetNewObjectName(item.Attributes["webpanel"].InnerText))) == null)
				{
					message = "Link to web panel " + item.Attributes["webpanel"].InnerText + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(message);
					// This assumes the link has three levels of first children; a shallower link
					// throws here.
					LogInstanceError(item.FirstChild.FirstChild.FirstChild, message);
					item.Attributes["webpanel"].InnerText = _dummyWebPanelObject.ToString();
				}
				FixAttributeNodeName(item, "webpanel", Genexus.Common.ObjClass.WebPanel);
			}
		}

		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// The same three steps repeat for selection, view and tab parameters: domain becomes
			// basedOn, is resolved as a Domain, then the parameter name is processed.
			RenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			FixAttributeNodeName(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", Genexus.Common.ObjClass.Domain);
			RenameKBParmAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			FixAttributeNodeName(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", Genexus.Common.ObjClass.Domain);
			RenameKBParmAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			FixAttributeNodeName(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", Genexus.Common.ObjClass.Domain);
			RenameKBParmAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			FixAttributeNodeName(instanceFile.DocumentElement, "//attribute", "basedOn", Genexus.Common.ObjClass.Domain);
			ReplaceAttribute(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Strips a single leading ampersand, e.g. "&Count" becomes "Count", before
				// FixVariableBasedOnProperty reads the name.
				if (parameterNode.Attributes["name"].InnerText.StartsWith("&"))
				{
					parameterNode.Attributes["name"].InnerText = parameterNode.Attributes["name"].InnerText.Substring(1);
				}
				// A non-empty value is copied to a new onLoadValue attribute; the value attribute
				// itself is left in place.
				if (parameterNode.Attributes["value"] == null || string.IsNullOrEmpty(parameterNode.Attributes["value"].InnerText))
				{
					continue;
				}
				XmlAttribute xmlAttribute = parameterNode.OwnerDocument.CreateAttribute("onLoadValue");
				xmlAttribute.InnerText = parameterNode.Attributes["value"].InnerText;
				parameterNode.Attributes.Append(xmlAttribute);
			}
			// Runs after the ampersand-named elements were replaced with variable, so this rename
			// and Attribute lookup apply to the elements //attribute still selects.
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			FixAttributeNodeName(instanceFile.DocumentElement, "//attribute", "attribute", Genexus.Common.ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			base.RenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			FixAttributeNodeName(instanceFile.DocumentElement, "//orderAttribute", "attribute", Genexus.Common.ObjClass.Attribute);
			ReplaceAttribute(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode filterAttribute in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// saveState, name and Enable must all exist on every filterAttribute, or a
				// NullReferenceException stops the conversion.
				if (filterAttribute.Attributes["saveState"].InnerText == "<default>")
				{
					filterAttribute.Attributes["saveState"].InnerText = "True";
				}
				if (filterAttribute.Attributes["saveState"].InnerText == "<defautl>")
				{
					filterAttribute.Attributes["saveState"].InnerText = "True";
				}
				filterAttribute.Attributes["name"].InnerText = GetNewObjectName(filterAttribute.Attributes["name"].InnerText);
				// Comparing the lowered text makes "False" and "FALSE" both add readOnly="True";
				// any other value adds nothing.
				if (filterAttribute.Attributes["Enable"].InnerText.ToLower() == "false")
				{
					XmlAttribute newAttribute = filterAttribute.OwnerDocument.CreateAttribute("readOnly");
					newAttribute.InnerText = "True";
					filterAttribute.Attributes.Append(newAttribute);
				}
				ConvertFilterControlInfo(filterAttribute);
			}
			base.RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			FixAttributeNodeName(instanceFile.DocumentElement, "//filterAttribute", "basedOn", Genexus.Common.ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			// The container is replaced last because the selector just before it still uses
			// filterAttributes.
			ReplaceAttribute(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			// Only the first controlInfo child is handled, and nothing happens without one;
			// itemValues is renamed to itemValue before both item properties are resolved as
			// Attribute names.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				XmlElement xmlElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				base.RenameAttribute(xmlElement, "itemValues", "itemValue");
				base.FixAttributeNodeName(xmlElement, "itemValue", Genexus.Common.ObjClass.Attribute);
				base.FixAttributeNodeName(xmlElement, "itemDescription", Genexus.Common.ObjClass.Attribute);
			}
		}
	}
}
