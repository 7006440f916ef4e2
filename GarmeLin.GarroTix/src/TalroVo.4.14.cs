/*
 * Rewrites the XML of pattern instances into a new layout, with one method per element kind:
 * links, selection, view and tab parameters, attributes and variables, order attributes, filters,
 * and Print or Excel actions. Most methods pass the document root, an XPath and attribute names to
 * inherited helpers (RenameAttributes, ChangeDependency, ObjectsOrder,
 * FixVariableBasedOnProperty), so the order of those calls inside a method matters.
 * ConvertStandardActionPrintAndExcelToModes uses AddStandardMode to turn actions into attributes
 * on a modes element. PostConversionConvertLink checks each link against the knowledge base model
 * in currentModel and logs any link whose web panel is not found.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Holds no fields of its own and uses currentModel, _dummyWebPanelObject and the logging and
	/// dependency helpers from PatternImportHelper.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = null;
			bool hasExport = false;
			bool hasReport = false;
			string reportMode = string.Empty;
			string exportMode = string.Empty;

			// Reuses an existing modes child, or creates and appends one, so both mode attributes
			// end up on a single element.
			modesNode = objectNode.SelectSingleNode("modes");

			if (modesNode == null)
			{
				modesNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(modesNode);
			}

			// Every action must carry a name attribute, or reading its Value throws. If several
			// Excel or Print actions exist, the last condition read wins.
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				if (string.Equals(actionNode.Attributes["name"].Value, "Excel"))
				{
					hasExport = true;
					if (actionNode.Attributes["condition"] != null)
						exportMode = actionNode.Attributes["condition"].Value;
				}
				else if (string.Equals(actionNode.Attributes["name"].Value, "Print"))
				{
					hasReport = true;
					if (actionNode.Attributes["condition"] != null)
						reportMode = actionNode.Attributes["condition"].Value;
				}
			}

			// Report is written before Export, which sets the attribute order on modes.
			AddStandardMode(modesNode, "Report", hasReport, reportMode);
			AddStandardMode(modesNode, "Export", hasExport, exportMode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			// Example: mode "Report", hasMode true, condition "X" gives Report="<default>" and
			// ReportCondition="X". With no Print action it gives Report="False" and no condition
			// attribute. XmlAttributeCollection.Append replaces an existing attribute of the same
			// name.
			XmlAttribute modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);

			if (hasMode)
				modeAttribute.Value = "<default>";
			else
				modeAttribute.Value = "False";

			modesNode.Attributes.Append(modeAttribute);

			// An empty condition, the default the caller starts with, adds no Condition attribute.
			if (condition != string.Empty)
			{
				XmlAttribute modeConditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");

				modeConditionAttribute.Value = condition;

				modesNode.Attributes.Append(modeConditionAttribute);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			// Two RenameAttributes overloads run on the same parameter nodes, followed by two
			// ObjectsOrder passes, first on the parameters and then on their container.
			RenameAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			RenameAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			ObjectsOrder(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			ObjectsOrder(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		#region Post-conversion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string logWarning;
			// Every link reaches ChangeDependency, including links whose web panel is missing,
			// because those are first repointed to the dummy panel. The lookup key is "H" followed
			// by the generated id of the web panel name.
			foreach (XmlElement linkElement in instanceFile.SelectNodes("//link"))
			{
				if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + GenerateNetKBObjectId(linkElement.Attributes["webpanel"].Value.ToString()))) == null)
				{
					logWarning = "Link to web panel " + linkElement.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(logWarning);
					// Attaches the error to the node three levels above the link, so links must
					// sit at least that deep.
					LogInstanceError(linkElement.ParentNode.ParentNode.ParentNode, logWarning);
					linkElement.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
				}
				ChangeDependency(linkElement, "webpanel", ObjClass.WebPanel);
			}
		}

		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// The same three steps run for selection, view and tab. domain is renamed to basedOn
			// before ChangeDependency, which reads basedOn.
			RenameAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ChangeDependency(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			RenameAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			RenameAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ChangeDependency(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			RenameAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			RenameAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ChangeDependency(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			RenameAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			XmlAttribute onLoadValueAttribute;
			RenameAttributes(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ChangeDependency(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Names starting with "&" select the variables among the attribute nodes.
			ObjectsOrder(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode attributeNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Example: "&Count" becomes "Count".
				if (attributeNode.Attributes["name"].Value.StartsWith("&"))
				{
					attributeNode.Attributes["name"].Value = attributeNode.Attributes["name"].Value.Substring(1);
				}

				if (attributeNode.Attributes["value"] != null)
				{
					// An empty value skips only the onLoadValue copy, because the name has already
					// been stripped.
					if (string.IsNullOrEmpty(attributeNode.Attributes["value"].Value))
						continue;
					onLoadValueAttribute = attributeNode.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadValueAttribute.Value = attributeNode.Attributes["value"].Value;
					attributeNode.Attributes.Append(onLoadValueAttribute);
				}
			}
			// This rename comes after the "&" selection above, which still relies on the name
			// attribute.
			RenameAttributes(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ChangeDependency(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);

			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			RenameAttributes(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			ChangeDependency(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			ObjectsOrder(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			XmlAttribute readOnlyAttribute;
			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// Either token becomes "True" and any other saveState value stays as it is.
				// saveState, name and Enable must all be present.
				if (string.Equals(filterAttributeNode.Attributes["saveState"].Value, "<default>"))
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				if (string.Equals(filterAttributeNode.Attributes["saveState"].Value, "<defautl>"))
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}

				filterAttributeNode.Attributes["name"].Value = GenerateNetKBObjectId(filterAttributeNode.Attributes["name"].Value);

				// ToLower makes the check case-insensitive, so "False" or "FALSE" both add
				// readOnly="True".
				if (string.Equals(filterAttributeNode.Attributes["Enable"].Value.ToLower(), "false"))
				{
					readOnlyAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					readOnlyAttribute.Value = "True";
					filterAttributeNode.Attributes.Append(readOnlyAttribute);
				}

				ConvertFilterControlInfo(filterAttributeNode);
			}
			// domain is renamed only after the loop, so the loop still sees the old attribute
			// names.
			RenameAttributes(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			ChangeDependency(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);

			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			ObjectsOrder(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfoElement;
			// controlInfo is optional, and the method does nothing when it is absent.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				controlInfoElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");

				ChangeDependency(controlInfoElement, "itemValues", "itemValue");
				ChangeDependency(controlInfoElement, "itemValue", ObjClass.Attribute);
				ChangeDependency(controlInfoElement, "itemDescription", ObjClass.Attribute);
			}
		}
	}
}
