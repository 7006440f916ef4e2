/*
 * Rewrites pattern instance XML in place during import, using XPath to find nodes and then editing
 * their attributes. Print and Excel actions become Report and Export attributes on a modes
 * element. Links, selection, view and tab parameters, attributes, variables, order attributes and
 * filters are passed through the base class's dependency and key-parameter helpers. Link targets
 * are checked against the current model, and a missing web panel is logged and replaced.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.Xml.XPath;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Both modes are always written, so a missing action gives "False". If several actions
		/// share a name, the last condition found wins. Example: a single Print with condition "X"
		/// gives Report="&lt;default&gt;", ReportCondition="X" and Export="False".
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = objectNode.SelectSingleNode("modes");
			bool hasReport = false;
			bool hasExport = false;
			string reportCondition = string.Empty;
			string exportCondition = string.Empty;
			// Creates and appends an empty modes element when the node has none, so
			// AddStandardMode always has a target.
			if (modesNode == null)
			{
				modesNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(modesNode);
			}
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				// Each action must carry a name attribute, and the match is case-sensitive.
				if (actionNode.Attributes["name"].Value == "Excel")
				{
					hasExport = true;
					if (actionNode.Attributes["condition"] != null)
						exportCondition=(string)actionNode.Attributes["condition"].Value;
				}
				else if (actionNode.Attributes["name"].Value == "Print")
				{
					hasReport = true;
					if (actionNode.Attributes["condition"] != null)
						reportCondition=(string)actionNode.Attributes["condition"].Value;
				}
			}
			 AddStandardMode(modesNode, "Report", hasReport, reportCondition);
			 AddStandardMode(modesNode, "Export", hasExport, exportCondition);
		}

		/// <summary>
		/// XmlAttributeCollection.Append replaces an existing attribute of the same name, so
		/// calling this again for one mode overwrites its value rather than duplicating it.
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
				modeAttribute.Value = "<default>";
			else 
				modeAttribute.Value = "False";
			modesNode.Attributes.Append(modeAttribute);
			// An empty condition adds no condition attribute at all, rather than an empty one.
			if (condition != string.Empty)
			{
				XmlAttribute conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.Value = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
		}

		/// <summary>
		/// Runs the same base helpers over link parameters: their name attributes first, then name
		/// into value, then argument keys on each parameter and on the parameters node.
		/// </summary>
		public void ConvertLink(XmlDocument instanceFile)
		{
			ConvertDependenciesInParameters(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			ConvertDependencies(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			ConvertKeyParameters(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			ConvertKeyParameters(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
				string errorMessage;
				// Looks up a web panel whose qualified name is "H" followed by GetObjectName of
				// the webpanel attribute; only a null result counts as missing.
				if (KBObject.Get(this.currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName("H" + GetObjectName(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
				{
					errorMessage = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(errorMessage);
					// The instance error is attached three levels above the link element, not to
					// the link itself.
					XmlNode linkType = linkNode.ParentNode.ParentNode.ParentNode;
					LogInstanceError(linkType,errorMessage);
					// This is replaced after logging, so the message keeps the original name.
					// Dependencies are then extracted for every link, replaced or not.
					linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
				}
				ExtractDependenciesFromNode(linkNode, "webpanel", Jalnora.Genexus.Common.ObjClass.WebPanel);
			}
		}

		/// <summary>
		/// Selection, view and tab parameters each get the same three steps: domain into basedOn,
		/// basedOn resolved as Domain, then name.
		/// </summary>
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			ConvertDependencies(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ConvertDependenciesInParameters(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			ConvertDependenciesInParameters(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			ConvertDependencies(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ConvertDependenciesInParameters(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			ConvertDependenciesInParameters(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			ConvertDependencies(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ConvertDependenciesInParameters(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			ConvertDependenciesInParameters(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			ConvertDependencies(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ConvertDependenciesInParameters(instanceFile.DocumentElement, "//attribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			// Only attributes whose name starts with "&" get variable key conversion.
			ConvertKeyParameters(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Strips a single leading "&", so "&Count" becomes "Count" and "&&X" becomes "&X".
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
				{
					variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
				}
				// Copies a non-empty value into onLoadValue and leaves value in place; a missing
				// or empty value adds nothing.
				if ((variableNode.Attributes["value"] != null) && (!string.IsNullOrEmpty(variableNode.Attributes["value"].Value)))
				{
					XmlAttribute onLoadValueNode = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadValueNode.Value = variableNode.Attributes["value"].Value;
					variableNode.Attributes.Append(onLoadValueNode);
				}
			}
			// Runs after the variable names have been stripped, then resolves attribute as
			// Attribute before fixing the variables' basedOn.
			ConvertDependencies(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ConvertDependenciesInParameters(instanceFile.DocumentElement, "//attribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            // Order attributes get name into attribute, resolution as Attribute, then attribute
            // key conversion under order.
            ConvertDependencies(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            ConvertDependenciesInParameters(instanceFile.DocumentElement, "//orderAttribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
            ConvertKeyParameters(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

		public void ConvertFilters(XmlDocument instanceFile)
		{
			// Every filterAttribute must have saveState, name and Enable attributes.
			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// Only the listed literals become "True"; any other saveState value is kept as is.
				if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				else if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
                }
				filterAttributeNode.Attributes["name"].Value = GetObjectName(filterAttributeNode.Attributes["name"].Value);
				// Enable is compared case-insensitively and left unchanged; "false" only adds
				// readOnly="True".
				if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
				{
                    XmlAttribute readOnlyNode = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                    readOnlyNode.Value = "True";
                    filterAttributeNode.Attributes.Append(readOnlyNode);
				}
				ConvertFilterControlInfo(filterAttributeNode);
			}
			ConvertDependencies(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			ConvertDependenciesInParameters(instanceFile.DocumentElement, "//filterAttribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			ConvertKeyParameters(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

        /// <summary>
        /// Only the first controlInfo child is used, and a filter without one is left untouched.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                XmlElement controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                // Item values and descriptions are resolved as Attribute dependencies.
                ConvertDependencies(controlInfoNode, "itemValues", "itemValue");
                ExtractDependenciesFromNode(controlInfoNode, "itemValue", Jalnora.Genexus.Common.ObjClass.Attribute);
                ExtractDependenciesFromNode(controlInfoNode, "itemDescription", Jalnora.Genexus.Common.ObjClass.Attribute);
            }
        }
	}
}
