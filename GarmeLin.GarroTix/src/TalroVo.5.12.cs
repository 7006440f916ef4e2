/*
 * Rewrites pattern instance XML into a different layout, editing the passed document or node in
 * place. It renames nodes and attributes, turns Print and Excel actions into mode flags, and
 * splits variables from attributes. It also converts domain and attribute references and checks
 * that each link target exists as a web panel in the current model. Most methods chain rename,
 * move and reference helpers from the PatternImportHelper base class. Their order matters, because
 * later XPath queries depend on element and attribute names that earlier steps have not yet
 * changed.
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
		/// <summary>
		/// Scans actions named "Excel" and "Print" and records each as a mode on a "modes" child,
		/// creating that child if absent. If several actions share a name, the last one's condition
		/// wins. For example, one Print action with condition "X" yields Report="&lt;default&gt;",
		/// ReportCondition="X" and Export="False". Every action must carry a "name" attribute, or a
		/// NullReferenceException is thrown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = objectNode.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(modesNode);
			}

			bool hasExport = false;
			bool hasReport = false;
			string reportCondition = string.Empty;
			string exportCondition = string.Empty;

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
				if (actionNode.Attributes["name"].Value == "Print")
				{
					hasReport = true;
					if (actionNode.Attributes["condition"] != null)
					{
						reportCondition = actionNode.Attributes["condition"].Value;
					}
				}
			}

			AddStandardMode(modesNode, "Report", hasReport, reportCondition);
			AddStandardMode(modesNode, "Export", hasExport, exportCondition);
		}

		/// <summary>
		/// Appending an attribute whose name already exists on the node replaces the old one, so a
		/// second call for the same mode overwrites the earlier value. A condition attribute is
		/// written only when the condition is non-empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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

			if (condition != string.Empty)
			{
				XmlAttribute conditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttribute.Value = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
		}

		/// <summary>
		/// Parameter nodes are renamed to "argument" before their parent is renamed. Otherwise the
		/// path "//link/parameters/parameter" would no longer match.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			MoveAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			RenameAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			RenameNodes(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			RenameNodes(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		/// <summary>
		/// When a link names a web panel that the model lacks under "H" plus its converted name,
		/// the code logs the problem and points the link at the dummy web panel. Reference
		/// conversion then runs for every link, whether or not it was replaced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string msg = null;
			foreach (XmlElement xmlElement in instanceFile.SelectNodes("//link"))
			{
				string webPanelName = xmlElement.Attributes["webpanel"].Value.ToString();
				if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + ConvertObjectName(webPanelName))) == null)
				{
					msg = "Link to web panel " + webPanelName + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(msg);
					// The instance error is attached to the link's great-grandparent node.
					LogInstanceError(xmlElement.ParentNode.ParentNode.ParentNode, msg);
					xmlElement.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				ConvertAttributeReference(xmlElement, "webpanel", ObjClass.WebPanel);
			}
		}

		/// <summary>
		/// For each of selection, view and tab parameters, "domain" is renamed before "basedOn"
		/// references are converted, since the conversion reads the new name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			RenameAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ConvertAttributeReferences(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			MoveAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			RenameAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ConvertAttributeReferences(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			MoveAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			RenameAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ConvertAttributeReferences(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			MoveAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		/// <summary>
		/// Attributes whose name starts with "&amp;" become "variable" nodes before the loop and
		/// before the "name" to "attribute" rename at the end. Variables therefore keep their
		/// "name", and only real attributes are renamed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			RenameAttributes(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ConvertAttributeReferences(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			RenameNodes(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode xmlNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// For example, "&Count" with value "5" becomes name "Count" and gains
				// onLoadValue="5", while keeping its "value" attribute.
				if (xmlNode.Attributes["name"].Value.StartsWith("&"))
				{
					xmlNode.Attributes["name"].Value = xmlNode.Attributes["name"].Value.Substring(1);
				}
				if (xmlNode.Attributes["value"] == null)
				{
					continue;
				}
				if (string.IsNullOrEmpty(xmlNode.Attributes["value"].Value))
				{
					continue;
				}
				XmlAttribute onLoadValueAttribute = xmlNode.OwnerDocument.CreateAttribute("onLoadValue");
				onLoadValueAttribute.Value = xmlNode.Attributes["value"].Value;
				xmlNode.Attributes.Append(onLoadValueAttribute);
			}

			RenameAttributes(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ConvertAttributeReferences(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		/// <summary>
		/// The node rename runs last, because the first two steps select "//orderAttribute".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			RenameAttributes(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			ConvertAttributeReferences(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			RenameNodes(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		/// <summary>
		/// Each filterAttribute must have "saveState", "name" and "Enable" attributes, or a
		/// NullReferenceException is thrown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode xmlNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				if (xmlNode.Attributes["saveState"].Value == "<default>")
				{
					xmlNode.Attributes["saveState"].Value = "True";
				}
				if (xmlNode.Attributes["saveState"].Value == "<defautl>")
				{
					xmlNode.Attributes["saveState"].Value = "True";
				}
				xmlNode.Attributes["name"].Value = ConvertObjectName(xmlNode.Attributes["name"].Value);
				// The comparison ignores case, so "FALSE" also adds readOnly="True".
				if (xmlNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute readOnlyAttribute = xmlNode.OwnerDocument.CreateAttribute("readOnly");
					readOnlyAttribute.Value = "True";
					xmlNode.Attributes.Append(readOnlyAttribute);
				}
				ConvertFilterControlInfo(xmlNode);
			}

			// These steps run after the loop, and the parent rename comes last. The path on the
			// following FixVariableBasedOnProperty call still needs "filterAttributes".
			RenameAttributes(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			ConvertAttributeReferences(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			RenameNodes(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		/// <summary>
		/// Only the first controlInfo child is converted. "itemValues" is renamed before the
		/// reference on "itemValue" is converted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			if (filterAttributeNode.SelectSingleNode("controlInfo") == null)
			{
				return;
			}
			XmlElement xmlElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
			RenameAttribute(xmlElement, "itemValues", "itemValue");
			ConvertAttributeReference(xmlElement, "itemValue", ObjClass.Attribute);
			ConvertAttributeReference(xmlElement, "itemDescription", ObjClass.Attribute);
		}
	}

}
