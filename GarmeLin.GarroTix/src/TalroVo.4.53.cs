/*
 * Rewrites an imported pattern instance's XML in place so it fits the new pattern layout. Print
 * and Excel actions become attributes on a modes element. Links, parameters, attributes,
 * variables, order attributes and filters are reshaped through helpers inherited from
 * PatternImportHelper, each aimed at an XPath selection. Within each method the calls run in a set
 * order: one call names a target attribute (often "basedOn" or "attribute"), and the next call
 * reads that same attribute. PostConversionConvertLink is separate. It checks each link's web
 * panel against the current model and points any missing target at a dummy object.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Wrappers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Helpers;
using Artech.Common.Framework.Services;
using Artech.Architecture.Common.DataTypes;
using Artech.Architecture.Common;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Uses inherited state and services, such as currentModel, _dummyWebPanelObject, ConvertName
	/// and the logging calls, which are not declared here.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = null;
			bool hasExport = false;
			bool hasReport = false;
			string excelCondition = string.Empty;
			string printCondition = string.Empty;

			if (isTabular == true)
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

			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				// Matching on the name is exact and case-sensitive, so an action named "excel"
				// sets nothing.
				if (actionNode.Attributes["name"].Value == "Excel")
				{
					hasExport = true;

					if (actionNode.Attributes["condition"] != null)
					{
						excelCondition = actionNode.Attributes["condition"].Value;
					}
				}

				if (actionNode.Attributes["name"].Value == "Print")
				{
					hasReport = true;

					if (actionNode.Attributes["condition"] != null)
					{
						printCondition = actionNode.Attributes["condition"].Value;
					}
				}
			}

			// Report is appended before Export. Appending an attribute whose name is already on
			// modes replaces the old one, so a second call leaves no duplicates.
			AddStandardMode(modesNode, "Report", hasReport, printCondition);
			AddStandardMode(modesNode, "Export", hasExport, excelCondition);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
			XmlAttribute modeAttribute;
			XmlAttribute conditionAttribute;

			modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);

			if (hasMode == false)
            {
				modeAttribute.Value = "False";
			}
            else
            {
				modeAttribute.Value = "<default>";
			}

			modesNode.Attributes.Append(modeAttribute);

            if (condition != string.Empty)
            {
				conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.Value = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
        {
			FixRedundantParameter(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			GetSecondLevelProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			GetThirdLevelProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			GetThirdLevelProperty(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string errorMessage;

			foreach (XmlElement linkElement in instanceFile.SelectNodes("//link"))
            {
				if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName("H" + ConvertName(linkElement.Attributes["webpanel"].Value.ToString()))) == null)
				{
					errorMessage = "Link to web panel " + linkElement.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(errorMessage);
					// The error is attached to the element three levels above the link, not to the
					// link itself.
					LogInstanceError((XmlNode)linkElement.ParentNode.ParentNode.ParentNode, errorMessage);
					// The name is replaced before FixObjectProperty runs, so that call resolves
					// the dummy web panel instead of the missing one.
					linkElement.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}

				FixObjectProperty(linkElement, "webpanel", Jalnora.Genexus.Common.ObjClass.WebPanel);
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
			GetSecondLevelProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			FixAttributeReferences(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixRedundantParameter(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			GetSecondLevelProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			FixAttributeReferences(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixRedundantParameter(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			GetSecondLevelProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			FixAttributeReferences(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixRedundantParameter(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
			XmlAttribute onLoadValueAttribute;

			GetSecondLevelProperty(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			FixAttributeReferences(instanceFile.DocumentElement, "//attribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			GetThirdLevelProperty(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode attributeNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
				if (attributeNode.Attributes["name"].Value.StartsWith("&"))
				{
					// A variable named "&Count" becomes "Count". Names without the prefix are left
					// unchanged.
					attributeNode.Attributes["name"].Value = attributeNode.Attributes["name"].Value.Substring(1);
				}

				if (attributeNode.Attributes["value"] != null)
				{
					// An empty value only skips creating onLoadValue. The name was already
					// stripped above.
					if (string.IsNullOrEmpty(attributeNode.Attributes["value"].Value))
					{
						continue;
					}

					// For example, value="0" adds onLoadValue="0" and keeps the original value
					// attribute.
					onLoadValueAttribute = attributeNode.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadValueAttribute.Value = attributeNode.Attributes["value"].Value;
					attributeNode.Attributes.Append(onLoadValueAttribute);
				}
			}

			// Runs after the variable loop, so "attribute" is filled from each attribute's name
			// before it is resolved as an Attribute object.
			GetSecondLevelProperty(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			FixAttributeReferences(instanceFile.DocumentElement, "//attribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
			// The name is copied into "attribute" and resolved before the order-level
			// restructuring on the next lines.
			GetSecondLevelProperty(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			FixAttributeReferences(instanceFile.DocumentElement, "//orderAttribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
			GetThirdLevelProperty(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
        {
			XmlAttribute readOnlyAttribute;

			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// A "<default>" saveState becomes an explicit "True". Any other value is kept.
				if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				else if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}

				filterAttributeNode.Attributes["name"].Value = ConvertName(filterAttributeNode.Attributes["name"].Value);

				// The check ignores case: Enable="False" or "false" adds readOnly="True". The
				// Enable attribute itself is kept.
				if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					readOnlyAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					readOnlyAttribute.Value = "True";
					filterAttributeNode.Attributes.Append(readOnlyAttribute);
				}

				// Control info is converted for each filter before the domain and variable passes
				// below run over all filters.
				ConvertFilterControlInfo(filterAttributeNode);
			}

			GetSecondLevelProperty(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			FixAttributeReferences(instanceFile.DocumentElement, "//filterAttribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			GetThirdLevelProperty(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
				XmlElement controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				SetGenericProperty(controlInfoNode, "itemValues", "itemValue");
				FixObjectProperty(controlInfoNode, "itemValue", Jalnora.Genexus.Common.ObjClass.Attribute);
				FixObjectProperty(controlInfoNode, "itemDescription", Jalnora.Genexus.Common.ObjClass.Attribute);
			}
		}
	}
}
