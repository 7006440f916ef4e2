/*
 * Rewrites a pattern instance XML document in place during import. Each public method selects
 * elements by XPath, such as link and view parameters, attributes, variables, order and filter
 * attributes, and passes them to conversion helpers inherited from PatternImportHelper. Print and
 * Excel actions are folded into Report and Export attributes on a modes element. Link targets are
 * checked against base.currentModel, and any missing web panel is logged and replaced by
 * base._dummyWebPanelObject. The class has no fields of its own, so its methods share only the XML
 * they are given and the state of the base helper.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Turns the presence of Print and Excel actions into Report and Export mode attributes.
		/// For example, one Print action with condition "X" and no Excel action gives
		/// Report="&lt;default&gt;", ReportCondition="X" and Export="False".
		/// </summary>
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			// Reuses an existing modes child or creates and appends one, so later appends always
			// have a target.
			XmlNode xmlNode = objectNode.SelectSingleNode("modes");
			if (xmlNode == null)
			{
				xmlNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(xmlNode);
			}
			string text = string.Empty;
			string text2 = string.Empty;
			bool hasMode = false;
			bool hasMode2 = false;
			// When several actions share a name, the last one that has a condition sets the stored
			// condition; a later action without a condition leaves the earlier value in place.
			foreach (XmlNode xmlNode3 in objectNode.SelectNodes("actions/action"))
			{
				if (xmlNode3.Attributes["name"].Value == "Excel")
				{
					hasMode2 = true;
					if (xmlNode3.Attributes["condition"] != null)
					{
						text2 = xmlNode3.Attributes["condition"].Value;
					}
				}
				if (xmlNode3.Attributes["name"].Value == "Print")
				{
					hasMode = true;
					if (xmlNode3.Attributes["condition"] != null)
					{
						text = xmlNode3.Attributes["condition"].Value;
					}
				}
			}
			this.AddStandardMode(xmlNode, "Report", hasMode, text);
			this.AddStandardMode(xmlNode, "Export", hasMode2, text2);
		}

		/// <summary>
		/// Writes "False" when the action was absent and "&lt;default&gt;" when it was present. It
		/// adds the &lt;mode&gt;Condition attribute only for a non-empty condition.
		/// </summary>
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute xmlAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
			if (!hasMode)
			{
				xmlAttribute.Value = "False";
			}
			else
			{
				xmlAttribute.Value = "<default>";
			}
			// XmlAttributeCollection.Append replaces an attribute of the same name, so calling
			// this twice for the same mode overwrites the attribute rather than duplicating it.
			modesNode.Attributes.Append(xmlAttribute);
			if (condition != string.Empty)
			{
				XmlAttribute xmlAttribute2 = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				xmlAttribute2.Value = condition;
				modesNode.Attributes.Append(xmlAttribute2);
			}
		}

		/// <summary>
		/// Applies the inherited conversions to the name, value and argument attributes of each
		/// link parameter, then to the arguments attribute of each parameters element.
		/// </summary>
		public void ConvertLink(XmlDocument instanceFile)
		{
			base.ChangeStringNodesValueAddingParenthesis(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			base.ChangeStringAttributesValueWithGuidForQualifiedAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			base.ConvertStringAttributesValueToLegacyQualifiedAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			base.ConvertStringAttributesValueToLegacyQualifiedAttribute(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach (XmlElement xmlElement in instanceFile.SelectNodes("//link"))
			{
				// Builds the lookup key by passing the webpanel value through
				// ConvertToLegapelveRioationKey and prepending "H". A null result from Objects.Get
				// means the model has no such web panel.
				if (base.currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + base.ConvertToLegapelveRioationKey(xmlElement.Attributes["webpanel"].Value.ToString()))) == null)
				{
					string text = "Link to web panel " + xmlElement.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					base.LogWarning(text);
					// The error is recorded on the link element's great-grandparent, not on the
					// link itself.
					base.LogInstanceError((XmlNode)xmlElement.ParentNode.ParentNode.ParentNode, text);
					xmlElement.Attributes["webpanel"].Value = base._dummyWebPanelObject.ToString();
				}
				base.ChangeStringAttributeValueToQualifiedObject(xmlElement, "webpanel", ObjClass.WebPanel);
			}
		}

		/// <summary>
		/// Runs the same three conversions, on domain/basedOn and on parameter names, for the
		/// selection, view and tab parameter lists in turn.
		/// </summary>
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			base.ChangeStringAttributesValueWithGuidForQualifiedAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			base.ChangeStringAttributesValueToQualifiedObject(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			base.ChangeStringNodesValueAddingParenthesis(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			base.ChangeStringAttributesValueWithGuidForQualifiedAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			base.ChangeStringAttributesValueToQualifiedObject(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			base.ChangeStringNodesValueAddingParenthesis(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			base.ChangeStringAttributesValueWithGuidForQualifiedAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			base.ChangeStringAttributesValueToQualifiedObject(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			base.ChangeStringNodesValueAddingParenthesis(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			base.ChangeStringAttributesValueWithGuidForQualifiedAttributes(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			base.ChangeStringAttributesValueToQualifiedObject(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Only attribute elements whose name starts with "&" get the variable conversion.
			base.ConvertStringAttributesValueToLegacyQualifiedAttribute(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			foreach (object obj in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				XmlNode xmlNode3 = (XmlNode)obj;
				// Strips one leading ampersand, so "&Count" becomes "Count".
				if (xmlNode3.Attributes["name"].Value.StartsWith("&"))
				{
					xmlNode3.Attributes["name"].Value = xmlNode3.Attributes["name"].Value.Substring(1);
				}
				// Copies a non-empty value into onLoadValue, so value="0" adds onLoadValue="0".
				// The original value attribute is kept.
				if (xmlNode3.Attributes["value"] != null && !string.IsNullOrEmpty(xmlNode3.Attributes["value"].Value))
				{
					XmlAttribute xmlAttribute = xmlNode3.OwnerDocument.CreateAttribute("onLoadValue");
					xmlAttribute.Value = xmlNode3.Attributes["value"].Value;
					xmlNode3.Attributes.Append(xmlAttribute);
				}
			}
			// Runs after the variable loop and maps each attribute element's name onto its
			// attribute reference.
			base.ChangeStringAttributesValueWithGuidForQualifiedAttributes(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			base.ChangeStringAttributesValueToQualifiedObject(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			base.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			base.ChangeStringAttributesValueWithGuidForQualifiedAttributes(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			base.ChangeStringAttributesValueToQualifiedObject(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			base.ConvertStringAttributesValueToLegacyQualifiedAttribute(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		public void ConvertFilters(XmlDocument instanceFile)
		{
			// For each filter attribute, sets saveState "<default>" to "True", converts the name
			// through ConvertToLegapelveRioationKey and processes any controlInfo child. The
			// domain and basedOn conversions run afterwards on the whole document.
			foreach (object obj in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				XmlNode xmlNode = (XmlNode)obj;
				if (xmlNode.Attributes["saveState"].Value == "<default>")
				{
					xmlNode.Attributes["saveState"].Value = "True";
				}
				if (xmlNode.Attributes["saveState"].Value == "<defautl>")
				{
					xmlNode.Attributes["saveState"].Value = "True";
				}
				xmlNode.Attributes["name"].Value = base.ConvertToLegapelveRioationKey(xmlNode.Attributes["name"].Value);
				// The comparison ignores case, so Enable="False" also adds readOnly="True".
				if (xmlNode.Attributes["Enable"].Value.ToLowerInvariant() == "false")
				{
					XmlAttribute xmlAttribute = xmlNode.OwnerDocument.CreateAttribute("readOnly");
					xmlAttribute.Value = "True";
					xmlNode.Attributes.Append(xmlAttribute);
				}
				this.ConvertFilterControlInfo(xmlNode);
			}
			base.ChangeStringAttributesValueWithGuidForQualifiedAttributes(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			base.ChangeStringAttributesValueToQualifiedObject(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			base.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			base.ConvertStringAttributesValueToLegacyQualifiedAttribute(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		/// <summary>
		/// Does nothing when the filter attribute has no controlInfo child. Otherwise it converts
		/// the item values and qualifies itemValue and itemDescription as attribute references.
		/// </summary>
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				XmlElement xmlElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				base.ConvertItemValues(xmlElement, "itemValues", "itemValue");
				base.ChangeStringAttributeValueToQualifiedObject(xmlElement, "itemValue", ObjClass.Attribute);
				base.ChangeStringAttributeValueToQualifiedObject(xmlElement, "itemDescription", ObjClass.Attribute);
			}
		}
	}
}
