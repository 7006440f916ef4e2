/*
 * Rewrites the XML of pattern instances in place into a newer layout. Each Convert method handles
 * one group of elements: links, selection/view/tab parameters, attributes and variables, order
 * attributes, filters, and the Print/Excel actions. Most of them chain base-class rename,
 * object-reference and name-conversion helpers in a fixed order, so that later XPath queries find
 * the names that earlier steps wrote. PostConversionConvertLink uses currentModel to check that
 * each linked web panel exists, and points links that don't resolve at _dummyWebPanelObject.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Every action needs a name attribute, or the lookup throws. If several actions share a
		/// name, the last condition read wins. Print sets the Report mode and Excel sets the Export
		/// mode. For example, a Print action with condition C and no Excel action gives
		/// Report="&lt;default&gt;", ReportCondition=C and Export="False".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void ConvertStandardActionPrintAndExcelToModes(System.Xml.XmlNode objectNode,Boolean isTabular)
		{
			XmlNode modes = objectNode.SelectSingleNode("modes");
			// Reuses an existing modes child so modes are not duplicated; otherwise creates one
			// and appends it.
			if (modes == null)
			{
				modes = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(modes);
			}
			Boolean excelMode = false;
			Boolean reportMode = false;
			String reportCondition = String.Empty;
			String excelCondition = String.Empty;
			foreach (XmlNode action in objectNode.SelectNodes("actions/action"))
			{
				if (action.Attributes["name"].Value == "Excel")
				{
					excelMode = true;
					if (action.Attributes["condition"] != null)
					{
						excelCondition = action.Attributes["condition"].Value;
					}
				}
				if (action.Attributes["name"].Value == "Print")
				{
					reportMode = true;
					if (action.Attributes["condition"] != null)
					{
						reportCondition = action.Attributes["condition"].Value;
					}
				}
			}
			AddStandardMode(modes, "Report", reportMode, reportCondition);
			AddStandardMode(modes, "Export", excelMode, excelCondition);
		}
		/// <summary>
		/// Writes an attribute named after the mode, with the value "&lt;default&gt;" if the action
		/// existed or "False" if not. A &lt;mode&gt;Condition attribute is added only for a
		/// non-empty condition. XmlAttributeCollection.Append replaces an attribute of the same
		/// name, so a repeated call overwrites the earlier value instead of duplicating it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void AddStandardMode(System.Xml.XmlNode modesNode,String mode,Boolean hasMode,String condition)
		{
			XmlAttribute modeNode = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				modeNode.Value = "<default>";
			}
			else
			{
				modeNode.Value = "False";
			}
			modesNode.Attributes.Append(modeNode);
			if (condition != String.Empty)
			{
				XmlAttribute conditionAttr = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttr.Value = condition;
				modesNode.Attributes.Append(conditionAttr);
			}
		}
		/// <summary>
		/// The order matters. The name is resolved while it is still called name, then renamed to
		/// value. The parameter elements are renamed before their parameters container, because the
		/// earlier XPaths still spell the old element names.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] public void ConvertLink(System.Xml.XmlDocument instanceFile)
		{
			ConvertNameToAttributeOrVariable(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			RenameElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			RenameElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}
		[MethodImpl(MethodImplOptions.NoInlining)] public void PostConversionConvertLink(System.Xml.XmlDocument instanceFile)
		{
			foreach (XmlElement link in instanceFile.SelectNodes("//link"))
			{
				// The lookup adds an "H" prefix to the converted web panel name. A miss is logged
				// globally and against the link's great-grandparent node. The placeholder's name
				// is written in before ConvertObjectReference, so the reference can resolve.
				if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + ConvertObjectName(link.Attributes["webpanel"].Value.ToString()))) == null)
				{
					String warnMessage = "Link to web panel " + link.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(warnMessage);
					LogInstanceError(link.ParentNode.ParentNode.ParentNode, warnMessage);
					link.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				ConvertObjectReference(link, "webpanel", ObjClass.WebPanel);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)] public void ConvertSelectionViewAndTabsParameters(System.Xml.XmlDocument instanceFile)
		{
			// For each of selection, view and tab, domain must become basedOn first, because the
			// Domain reference conversion reads basedOn.
			RenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ConvertObjectReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertNameToAttributeOrVariable(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			RenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ConvertObjectReference(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertNameToAttributeOrVariable(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			RenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ConvertObjectReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertNameToAttributeOrVariable(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}
		[MethodImpl(MethodImplOptions.NoInlining)] public void ConvertAttributesAndVariables(System.Xml.XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ConvertObjectReference(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Attribute elements whose name starts with & become variable elements here. This
			// leaves later //attribute queries matching only real attributes.
			RenameElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			// For example, name "&Count" with value "0" becomes name "Count" with onLoadValue "0".
			// The original value attribute is kept.
			foreach (XmlNode variable in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (variable.Attributes["name"].Value.StartsWith("&"))
				{
					variable.Attributes["name"].Value = variable.Attributes["name"].Value.Substring(1);
				}
				if (variable.Attributes["value"] == null)
				{
					continue;
				}
				if (String.IsNullOrEmpty(variable.Attributes["value"].Value))
				{
					continue;
				}
				XmlAttribute onLoadValue = variable.OwnerDocument.CreateAttribute("onLoadValue");
				onLoadValue.Value = variable.Attributes["value"].Value;
				variable.Attributes.Append(onLoadValue);
			}
			// Only real attributes remain under //attribute, so only they get name renamed to
			// attribute and resolved.
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			ConvertObjectReference(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}
		[MethodImpl(MethodImplOptions.NoInlining)] public void ConvertOrderAttributes(System.Xml.XmlDocument instanceFile)
		{
			// The rename and resolve apply to every orderAttribute, but only those directly under
			// order become attribute elements.
			RenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			ConvertObjectReference(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			RenameElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}
		[MethodImpl(MethodImplOptions.NoInlining)] public void ConvertFilters(System.Xml.XmlDocument instanceFile)
		{
			// Each filterAttribute must carry saveState, name and Enable attributes, or the loop
			// throws. An Enable value of "false" in any letter case adds readOnly="True".
			foreach (XmlNode filterAttribute in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				if (filterAttribute.Attributes["saveState"].Value == "<default>")
				{
					filterAttribute.Attributes["saveState"].Value = "True";
				}
				if (filterAttribute.Attributes["saveState"].Value == "<defautl>")
				{
					filterAttribute.Attributes["saveState"].Value = "True";
				}
				filterAttribute.Attributes["name"].Value = ConvertObjectName(filterAttribute.Attributes["name"].Value);
				if (filterAttribute.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute readOnlyNode = filterAttribute.OwnerDocument.CreateAttribute("readOnly");
					readOnlyNode.Value = "True";
					filterAttribute.Attributes.Append(readOnlyNode);
				}
				ConvertFilterControlInfo(filterAttribute);
			}
			RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			ConvertObjectReference(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			// The container is renamed last because the XPath in the line above still uses
			// filterAttributes.
			RenameElement(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}
		[MethodImpl(MethodImplOptions.NoInlining)] public void ConvertFilterControlInfo(System.Xml.XmlNode filterAttributeNode)
		{
			// Filters without a controlInfo child are left unchanged. Otherwise itemValues is
			// renamed to itemValue, and both itemValue and itemDescription are resolved as
			// attribute references.
			if (filterAttributeNode.SelectSingleNode("controlInfo") == null)
			{
				return;
			}
			XmlElement controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
			RenameAttribute(controlInfoNode, "itemValues", "itemValue");
			ConvertObjectReference(controlInfoNode, "itemValue", ObjClass.Attribute);
			ConvertObjectReference(controlInfoNode, "itemDescription", ObjClass.Attribute);
		}
	}
}
