/*
 * Rewrites an imported pattern-instance XML document in place into a newer layout. Standard Excel
 * and Print actions become Export and Report attributes on a modes element, and link parameters
 * become arguments. Domain references become basedOn references, and attributes named with a
 * leading "&" become variables. Each public method converts one part of the document by chaining
 * inherited helpers, and its renames run before the XPath lookups that depend on the new names.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// The absolute paths reach only selections and view tabs directly under a top-level
			// level element.
			foreach (XmlNode selectionNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(selectionNode, false);
			}
			foreach (XmlNode tabNode in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// A tab without a type attribute throws here.
				if (tabNode.Attributes["type"].Value == "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(tabNode, true);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(tabNode, false);
				}
			}
		}

		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = null;
			if (isTabular)
			{
				// An existing modes element is reused, so the new attributes join any that are
				// already there.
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
			bool hasExport = false;
			bool hasReport = false;
			string reportCondition = string.Empty;
			string exportCondition = string.Empty;
			// Only direct actions/action children are read. With several Excel or Print actions,
			// the last one that carries a condition attribute sets the condition.
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value == "Excel")
				{
					hasExport = true;
					if (actionNode.Attributes["condition"] != null)
					{
						exportCondition = actionNode.Attributes["condition"].Value;
					}
				}
				else if (actionNode.Attributes["name"].Value == "Print")
				{
					hasReport = true;
					if (actionNode.Attributes["condition"] != null)
					{
						reportCondition = actionNode.Attributes["condition"].Value;
					}
				}
			}
			// Both modes are always written. For example, a single Print action with condition
			// "X>0" gives Report="<default>", ReportCondition="X>0" and Export="False".
			this.AddStandardMode(modesNode, "Report", hasReport, reportCondition);
			this.AddStandardMode(modesNode, "Export", hasExport, exportCondition);
		}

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
			// XmlAttributeCollection.Append replaces an attribute that has the same name, so a
			// repeated run overwrites the values instead of duplicating them.
			modesNode.Attributes.Append(modeAttribute);
			// A missing condition and an empty one both leave out the Condition attribute.
			if (condition != string.Empty)
			{
				XmlAttribute conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.Value = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
		}

		public void ConvertLink(XmlDocument instanceFile)
		{
			this.ConvertElementToAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			// The name child must first be moved into an attribute before it can be renamed to
			// value.
			this.RenameAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			// Parameter elements are renamed before their parent. After the parent becomes
			// arguments, the "//link/parameters/parameter" path would no longer match.
			this.RenameNodes(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			this.RenameNodes(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach (XmlElement linkElement in instanceFile.SelectNodes("//link"))
			{
				// The web panel is looked up in the current model under "H" plus the result of
				// GetObjectName.
				if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + this.GetObjectName(linkElement.Attributes["webpanel"].Value.ToString()))) == null)
				{
					string message = "Link to web panel " + linkElement.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					this.LogWarning(message);
					this.LogInstanceError(linkElement.ParentNode.ParentNode.ParentNode, message);
					// The dummy web panel's name replaces the missing target, so the reference
					// resolution below still finds an object.
					linkElement.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				this.PostConversionReference(linkElement, "webpanel", ObjClass.WebPanel);
			}
		}

		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// In each section, domain must become basedOn before basedOn is resolved as a domain
			// reference.
			this.RenameAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			this.PostConversionReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			this.ConvertElementToAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			this.RenameAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			this.PostConversionReference(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			this.ConvertElementToAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			this.RenameAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			this.PostConversionReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			this.ConvertElementToAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			this.RenameAttributes(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			this.PostConversionReference(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Only attributes whose names start with "&" become variable elements. The rest stay
			// attribute elements.
			this.RenameNodes(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
				{
					// For example, "&Count" becomes "Count".
					variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
				}
				// A non-empty value is copied to onLoadValue, and the value attribute itself is
				// left in place.
				if (variableNode.Attributes["value"] != null && !string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
				{
					XmlAttribute onLoadValueAtrib = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadValueAtrib.Value = variableNode.Attributes["value"].Value;
					variableNode.Attributes.Append(onLoadValueAtrib);
				}
			}
			// By this point //attribute matches only non-variable elements, so variables keep
			// their name attribute.
			this.RenameAttributes(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			this.PostConversionReference(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			// Variables are handled through their name and basedOn attributes rather than through
			// an attribute reference.
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			this.RenameAttributes(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			this.PostConversionReference(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			this.RenameNodes(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}
	}
}
