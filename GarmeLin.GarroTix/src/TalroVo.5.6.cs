/*
 * Rewrites pattern instance XML during import. Each public method takes an instance document or
 * node and changes it in place: it renames attributes and elements, turns object names into
 * references and adjusts values, mostly through inherited helpers. Print and Excel actions become
 * Report and Export attributes on a modes element. Link parameters become arguments, and links to
 * web panels missing from the model are pointed at a dummy web panel. In several methods an
 * attribute is first renamed to basedOn and then converted, so each rename must run before any
 * step whose XPath or attribute name expects the new name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			// Reuses an existing modes child, or creates and appends one, so the attributes below
			// always have a host.
			XmlNode xmlNode = objectNode.SelectSingleNode("modes");
			if (xmlNode == null)
			{
				xmlNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(xmlNode);
			}
			bool val = false;
			bool val2 = false;
			string text = string.Empty;
			string text2 = string.Empty;
			// When several actions share a name, the last one that has a condition supplies it. A
			// later action without a condition leaves the earlier value in place.
			foreach (XmlNode item in objectNode.SelectNodes("actions/action"))
			{
				if (item.Attributes["name"].Value == "Excel")
				{
					val2 = true;
					if (item.Attributes["condition"] != null)
					{
						text2 = item.Attributes["condition"].Value;
					}
				}
				if (item.Attributes["name"].Value == "Print")
				{
					val = true;
					if (item.Attributes["condition"] != null)
					{
						text = item.Attributes["condition"].Value;
					}
				}
			}
			// Print maps to Report and Excel maps to Export. An empty condition string adds no
			// Condition attribute.
			AddStandardMode(xmlNode, "Report", val, text);
			AddStandardMode(xmlNode, "Export", val2, text2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			// For example, hasMode true with condition "X" gives Report="<default>" and
			// ReportCondition="X". With hasMode false and an empty condition it gives only
			// Report="False". Appending an attribute whose name is already present replaces the
			// existing one.
			XmlAttribute xmlAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				xmlAttribute.Value = "<default>";
			}
			else
			{
				xmlAttribute.Value = "False";
			}
			modesNode.Attributes.Append(xmlAttribute);
			if (condition != string.Empty)
			{
				XmlAttribute xmlAttribute2 = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				xmlAttribute2.Value = condition;
				modesNode.Attributes.Append(xmlAttribute2);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			// Variable names are converted while the attribute is still called name. The parent
			// parameters element is renamed last, because renaming it first would leave the
			// earlier XPaths matching nothing.
			ConvertVariableNames(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach (XmlElement item in instanceFile.SelectNodes("//link"))
			{
				// Looks up a web panel in currentModel whose name is "H" followed by the
				// normalized webpanel value.
				if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + NormalizeName(item.Attributes["webpanel"].Value.ToString()))) == null)
				{
					string text = "Link to web panel " + item.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(text);
					// Logs the error against the link's great-grandparent node.
					LogInstanceError(item.ParentNode.ParentNode.ParentNode, text);
					// Switches the link to the dummy web panel's name so that the reference
					// conversion below still finds an existing object.
					item.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				ConvertNameToReference(item, "webpanel", ObjClass.WebPanel);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// Each of the selection, view and tab parameters goes through the same three steps.
			// The rename comes before the reference conversion because that conversion reads
			// basedOn.
			RenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ConvertNameToReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertVariableNames(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ConvertNameToReference(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertVariableNames(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ConvertNameToReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertVariableNames(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ConvertNameToReference(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			RenameNode(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			foreach (XmlNode xmlNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (xmlNode.Attributes["name"].Value.StartsWith("&"))
				{
					// Strips the single leading "&", so "&Count" becomes "Count".
					xmlNode.Attributes["name"].Value = xmlNode.Attributes["name"].Value.Substring(1);
				}
				// A non-empty value is copied into onLoadValue, and the value attribute is kept.
				if (xmlNode.Attributes["value"] != null && !string.IsNullOrEmpty(xmlNode.Attributes["value"].Value))
				{
					XmlAttribute xmlAttribute = xmlNode.OwnerDocument.CreateAttribute("onLoadValue");
					xmlAttribute.Value = xmlNode.Attributes["value"].Value;
					xmlNode.Attributes.Append(xmlAttribute);
				}
			}
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ConvertNameToReference(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			// Runs after the "&" has been stripped, so it sees plain variable names.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			ConvertNameToReference(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			// The element rename runs last because the two steps before it select orderAttribute.
			RenameNode(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode xmlNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// Both of these values are treated as default and become True.
				if (xmlNode.Attributes["saveState"].Value == "<default>" || xmlNode.Attributes["saveState"].Value == "<defautl>")
				{
					xmlNode.Attributes["saveState"].Value = "True";
				}
				xmlNode.Attributes["name"].Value = NormalizeName(xmlNode.Attributes["name"].Value);
				// The comparison ignores case, so "False" or "FALSE" also adds readOnly="True".
				if (xmlNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute xmlAttribute = xmlNode.OwnerDocument.CreateAttribute("readOnly");
					xmlAttribute.Value = "True";
					xmlNode.Attributes.Append(xmlAttribute);
				}
				ConvertFilterControlInfo(xmlNode);
			}
			RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			ConvertNameToReference(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			RenameNode(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			// Does nothing when there is no controlInfo child. Otherwise itemValues is renamed
			// before itemValue and itemDescription are turned into attribute references.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				XmlElement xmlElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				RenameAttribute(xmlElement, "itemValues", "itemValue");
				ConvertNameToReference(xmlElement, "itemValue", ObjClass.Attribute);
				ConvertNameToReference(xmlElement, "itemDescription", ObjClass.Attribute);
			}
		}
	}
}
