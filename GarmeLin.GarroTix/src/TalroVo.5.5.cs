/*
 * Rewrites a pattern instance XML document into a newer layout. It renames elements and attributes
 * and turns Print and Excel actions into attributes on a modes element. It also strips the leading
 * ampersand from variables, adjusts filter flags, and re-points unresolved web panel links at a
 * placeholder object. Most steps call inherited helpers with an XPath, an old name and a new name,
 * so the order of calls inside each method decides what the later XPaths still match. Only
 * PostConversionConvertLink reads the model (currentModel) to check that referenced objects exist.
 */
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Declares no fields of its own; currentModel, _dummyWebPanelObject and the rename and link
	/// helpers it calls are all inherited from PatternImportHelper.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode node = null;
			if (isTabular)
			{
				// Reuses an existing modes child or creates one, so both standard modes land on
				// the same element.
				node = objectNode.SelectSingleNode("modes");
				if (node == null)
				{
					node = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(node);
				}
			}
			else
			{
				node = objectNode.SelectSingleNode("modes");
				if (node == null)
				{
					node = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(node);
				}
			}

			bool supportsExcel = false;
			bool supportsReport = false;
			string printCondition = string.Empty;
			string excelCondition = string.Empty;
			// If several actions share a name, the last one's condition wins. For example, a Print
			// action with condition "X>1" and no Excel action yields Report="<default>",
			// ReportCondition="X>1" and Export="False".
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value == "Excel")
				{
					supportsExcel = true;
					if (actionNode.Attributes["condition"] != null)
					{
						excelCondition = actionNode.Attributes["condition"].Value;
					}
				}
				if (actionNode.Attributes["name"].Value == "Print")
				{
					supportsReport = true;
					if (actionNode.Attributes["condition"] != null)
					{
						printCondition = actionNode.Attributes["condition"].Value;
					}
				}
			}

			AddStandardMode(node, "Report", supportsReport, printCondition);
			AddStandardMode(node, "Export", supportsExcel, excelCondition);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			// XmlAttributeCollection.Append replaces an attribute of the same name, so calling
			// this twice for one mode keeps only the latest value.
			XmlAttribute modeAttr = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				modeAttr.Value = "<default>";
			}
			else
			{
				modeAttr.Value = "False";
			}
			modesNode.Attributes.Append(modeAttr);
			// An empty condition adds no Condition attribute, leaving only the mode flag.
			if (condition != string.Empty)
			{
				XmlAttribute conditionAttr = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttr.Value = condition;
				modesNode.Attributes.Append(conditionAttr);
			}
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			// The parameter name is fixed before it is renamed to value. Parameter is renamed to
			// argument before parameters becomes arguments, because once the parent is renamed the
			// "//link/parameters/parameter" path no longer matches.
			FixVariableName(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach (XmlElement link in instanceFile.SelectNodes("//link"))
			{
				string warning;
				// The lookup prefixes "H" to the aliased web panel name. When no such web panel
				// exists, the warning is logged globally and against the instance node three
				// levels up, and the link is re-pointed at the placeholder web panel.
				if (KBObject.Get(this.currentModel, ObjClass.WebPanel,
					new QualifiedName("H" + this.GetAliasedValue(link.Attributes["webpanel"].Value.ToString()))) == null)
				{
					warning = "Link to web panel " + link.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(warning);
					this.LogInstanceError(link.ParentNode.ParentNode.ParentNode, warning);
					link.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				// Runs for every link, whether or not it was replaced above.
				this.ConvertObjectLinkToDummy(link, "webpanel", ObjClass.WebPanel);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// For selection, view and tab parameters alike, domain is renamed to basedOn before
			// ConvertObjectLink, which reads the new basedOn name.
			RenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ConvertObjectLink(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			FixVariableName(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ConvertObjectLink(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			FixVariableName(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ConvertObjectLink(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			FixVariableName(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ConvertObjectLink(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Turns attribute elements whose name starts with "&" into variable elements, which
			// the loop below then picks up under attributes.
			RenameNode(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
				{
					// Strips only the first character, so "&Count" becomes "Count".
					variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
				}
				// Copies a non-empty value into onLoadValue and keeps the original value
				// attribute.
				if ((variableNode.Attributes["value"] != null) && (!string.IsNullOrEmpty(variableNode.Attributes["value"].Value)))
				{
					XmlAttribute onLoadValue = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadValue.Value = variableNode.Attributes["value"].Value;
					variableNode.Attributes.Append(onLoadValue);
				}
			}
			// Runs after the variable rename, so "//attribute" now matches only real attributes.
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ConvertObjectLink(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			ConvertObjectLink(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			RenameNode(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// Both "<default>" and "<defautl>" become "True". A saveState already holding
				// another value is left unchanged.
				if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				string element = filterAttributeNode.Attributes["name"].Value;
				filterAttributeNode.Attributes["name"].Value = GetAliasedValue(element);
				// Enable is compared case-insensitively. A false value adds readOnly="True" and
				// leaves the Enable attribute in place.
				if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute readOnly = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					readOnly.Value = "True";
					filterAttributeNode.Attributes.Append(readOnly);
				}
				ConvertFilterControlInfo(filterAttributeNode);
			}
			// These steps run after the loop over all filterAttribute nodes. The filterAttributes
			// container is renamed last, so the path used by FixVariableBasedOnProperty still
			// matches.
			RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			ConvertObjectLink(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			RenameNode(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfoNode = null;
			// A filter attribute without a controlInfo child is left untouched.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				ConvertVariableBasedOnProperty(controlInfoNode, "itemValues", "itemValue");
				ConvertObjectLinkToDummy(controlInfoNode, "itemValue", ObjClass.Attribute);
				ConvertObjectLinkToDummy(controlInfoNode, "itemDescription", ObjClass.Attribute);
			}
		}

	}
}
