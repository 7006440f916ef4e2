/*
 * Rewrites pattern instance XML in place into a newer layout, using helpers inherited from
 * PatternImportHelper to rename attributes, tag attribute values with an object class and replace
 * element roots. Each Convert method handles one area: print/Excel actions become attributes on a
 * modes element, and separate methods handle links, selection/view/tab parameters, attributes and
 * variables, order attributes and filters. Within each method, attribute-level helper calls on a
 * path come before the ReplaceObjectRoot call that changes that path. PostConversionConvertLink
 * checks link targets against the knowledge base in currentModel and logs any that are missing.
 */
using Jalnora.Genexus.Common;
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = null;
			bool isModeExport = false;
			bool isModeReport = false;
			string reportCondition = String.Empty;
			string exportCondition = String.Empty;

			// Reuses an existing modes child so that both mode attributes end up on one element; a
			// new one is created only when none exists.
			modesNode = objectNode.SelectSingleNode("modes");
			if (modesNode == null)
			{
				modesNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(modesNode);
			}

			// When several Excel or Print actions exist, a later action's condition overwrites an
			// earlier one. An earlier condition is kept if the later action has no condition
			// attribute.
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value == "Excel")
				{
					isModeExport = true;
					if (actionNode.Attributes["condition"] != null)
					{
						exportCondition = actionNode.Attributes["condition"].Value;
					}
				}
				if (actionNode.Attributes["name"].Value == "Print")
				{
					isModeReport = true;
					if (actionNode.Attributes["condition"] != null)
					{
						reportCondition = actionNode.Attributes["condition"].Value;
					}
				}
			}

			// Example: a Print action with condition X and no Excel action gives
			// Report="<default>", ReportCondition="X" and Export="False".
			AddStandardMode(modesNode, "Report", isModeReport, reportCondition);
			AddStandardMode(modesNode, "Export", isModeExport, exportCondition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute attr = null;
			XmlAttribute attrCondition = null;

			// XmlAttributeCollection.Append replaces an existing attribute of the same name, so
			// calling this again for a mode does not duplicate it.
			attr = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				attr.Value = "<default>";
			}
			else
			{
				attr.Value = "False";
			}
			modesNode.Attributes.Append(attr);

			// The condition attribute is named after the mode, as in ExportCondition, and is added
			// only for a non-empty condition.
			if (condition != String.Empty)
			{
				attrCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				attrCondition.Value = condition;
				modesNode.Attributes.Append(attrCondition);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			// The parameter-level calls run while the path still reads
			// //link/parameters/parameter, before the parameters element itself is handed to
			// ReplaceObjectRoot.
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			this.ReplaceObjectAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			this.ReplaceObjectRoot(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			this.ReplaceObjectRoot(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string warning = null;
			foreach (XmlElement linkElement in instanceFile.SelectNodes("//link"))
			{
				// The lookup uses the converted name with an H prefix as a WebPanel in
				// currentModel. A missing panel is logged both as a warning and as an instance
				// error on the link's great-grandparent, then pointed at the dummy web panel so
				// the later call has a real object name.
				if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + this.ConvertObjectName(linkElement.Attributes["webpanel"].Value.ToString()))) == null)
				{
					warning = "Link to web panel " + linkElement.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					this.LogWarning(warning);
					this.LogInstanceError(linkElement.ParentNode.ParentNode.ParentNode, warning);
					linkElement.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				// Runs for every link, including ones just redirected to the dummy panel.
				this.SetObjectAttributeValue(linkElement, "webpanel", ObjClass.WebPanel);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// The same three steps repeat for selection, view and tab parameters: domain is
			// renamed to basedOn before basedOn is given the Domain class.
			this.ReplaceObjectAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			this.ReplaceObjectAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			this.ReplaceObjectAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			XmlAttribute attrValue = null;

			this.ReplaceObjectAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Only attributes whose name starts with & are passed to ReplaceObjectRoot; the loop
			// below then works on //attributes/variable nodes.
			this.ReplaceObjectRoot(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Strips a single leading &, so &Count becomes Count.
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
				{
					variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
				}
				// Variables with no value or an empty value get no onLoadValue; otherwise value is
				// copied into onLoadValue and the original value stays in place.
				if (variableNode.Attributes["value"] == null)
				{
					continue;
				}
				if (String.IsNullOrEmpty(variableNode.Attributes["value"].Value))
				{
					continue;
				}
				attrValue = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
				attrValue.Value = variableNode.Attributes["value"].Value;
				variableNode.Attributes.Append(attrValue);
			}

			// The name-to-attribute rename runs after the variable loop and only on //attribute
			// nodes.
			this.ReplaceObjectAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			this.ReplaceObjectAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			// The rename of name to attribute is done before orderAttribute elements under order
			// are passed to ReplaceObjectRoot.
			this.ReplaceObjectRoot(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			XmlAttribute attrReadOnly = null;

			// Every filterAttribute must carry saveState, name and Enable attributes; if one is
			// missing, its Value access throws NullReferenceException.
			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// A saveState of <default> becomes the explicit value True.
				if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				filterAttributeNode.Attributes["name"].Value = this.ConvertObjectName(filterAttributeNode.Attributes["name"].Value);
				// The ToLower comparison makes Enable values False and FALSE both add
				// readOnly="True".
				if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					attrReadOnly = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					attrReadOnly.Value = "True";
					filterAttributeNode.Attributes.Append(attrReadOnly);
				}
				ConvertFilterControlInfo(filterAttributeNode);
			}

			this.ReplaceObjectAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			this.SetObjectAttributeValue(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			// Each filter attribute is fully processed, including its controlInfo, before
			// filterAttributes is passed to ReplaceObjectRoot.
			this.ReplaceObjectRoot(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfo = null;
			// Filters without a controlInfo child are left unchanged.
			if (filterAttributeNode.SelectSingleNode("controlInfo") == null)
			{
				return;
			}
			controlInfo = (XmlElement) filterAttributeNode.SelectSingleNode("controlInfo");
			// itemValues is renamed to itemValue before itemValue and itemDescription are given
			// the Attribute class.
			this.ReplaceObjectAttribute(controlInfo, "itemValues", "itemValue");
			this.SetObjectAttributeValue(controlInfo, "itemValue", ObjClass.Attribute);
			this.SetObjectAttributeValue(controlInfo, "itemDescription", ObjClass.Attribute);
		}
	}
}
