/*
 * Rewrites pattern instance XML from one layout into another, editing XmlDocument nodes in place.
 * Each public method handles one part of an instance: actions become a modes element, link
 * parameters become arguments, domain references become basedOn, names starting with & become
 * variables, and order and filter attributes are reshaped. Most steps pass XPath paths and
 * attribute names to inherited helpers. Within a method, steps that select by an old element name
 * come before the step that renames that element, because the path would stop matching afterwards.
 * PostConversionConvertLink also reads the inherited currentModel and _dummyWebPanelObject.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = null;
			bool printCheckAdded = false, printReportAdded = false;
			string printCondition = string.Empty, excelCondition = string.Empty;
			// Both branches reuse an existing modes child or append a new empty one, so later
			// attributes always have a target.
			if (isTabular)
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
			// If several Print or Excel actions exist, the last condition found wins. An action
			// without a condition keeps any condition read earlier.
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value == "Print")
				{
					printReportAdded = true;
					if (actionNode.Attributes["condition"] != null)
					{
						printCondition = actionNode.Attributes["condition"].Value;
					}
				}
				else if (actionNode.Attributes["name"].Value == "Excel")
				{
					printCheckAdded = true;
					if (actionNode.Attributes["condition"] != null)
					{
						excelCondition = actionNode.Attributes["condition"].Value;
					}
				}
			}

			// Report comes from Print actions and Export from Excel actions. Both are always
			// written, set to False when no matching action was found.
			AddStandardMode(modesNode, "Report", printReportAdded, printCondition);
			AddStandardMode(modesNode, "Export", printCheckAdded, excelCondition);
		}
		
		/// <summary>
		/// Example: mode "Report", hasMode true, condition "X&gt;1" gives Report="&lt;default&gt;"
		/// and ReportCondition="X&gt;1". An empty condition adds only the Report attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute attrMode;
			XmlAttribute attrCondition;
			attrMode = modesNode.OwnerDocument.CreateAttribute(mode);
			if (hasMode)
			{
				attrMode.InnerText = "<default>";
			}
			else
			{
				attrMode.InnerText = "False";
			}
			modesNode.Attributes.Append(attrMode);
			if (condition != string.Empty)
			{
				attrCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				attrCondition.InnerText = condition;
				modesNode.Attributes.Append(attrCondition);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			// The first three calls select "//link/parameters/parameter", so they must run before
			// the parameter and parameters elements are renamed.
			RemoveWhiteSpacesFromElementsAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			SetAttributeFromAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			RenameElements(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			// Parents are renamed after their children, because the child path still names
			// "parameters".
			RenameElements(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string message;
			foreach(XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
				// The lookup name is "H" plus the webpanel value with whitespace removed. For
				// example, "My Panel" is looked up as "HMyPanel".
				if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + RemoveWhiteSpaces(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
				{
					message = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(message);
					// The error is attached to the link's great-grandparent node.
					LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, message);
					// A missing panel is replaced by the dummy object's name, so the move below
					// gets a name that exists.
					linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}
				MovePropertyValuesToObject(linkNode, "webpanel", ObjClass.WebPanel);
			}
		}
	
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// Selection, view and tab parameters each get the same three steps: copy domain to
			// basedOn, move basedOn, then strip whitespace from name.
			SetAttributeFromAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			MovePropertyValuesToObject(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			RemoveWhiteSpacesFromElementsAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
			SetAttributeFromAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			MovePropertyValuesToObject(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			RemoveWhiteSpacesFromElementsAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
			SetAttributeFromAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			MovePropertyValuesToObject(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			RemoveWhiteSpacesFromElementsAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			// These run before the rename at 128, so elements that will become variables still
			// match "//attribute" and also get basedOn.
			SetAttributeFromAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			MovePropertyValuesToObject(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			RenameElements(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
			XmlAttribute onLoadValueAttr;
			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// The leading & is dropped, so "&Count" becomes "Count". A missing name attribute
				// would throw here.
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
				{
					variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
				}
				// A non-empty value is copied to onLoadValue. The value attribute itself is left
				// in place.
				if (variableNode.Attributes["value"] != null && !string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
				{
					onLoadValueAttr = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadValueAttr.Value = variableNode.Attributes["value"].Value;
					variableNode.Attributes.Append(onLoadValueAttr);
				}
			}
			// By now the &-prefixed elements are no longer named attribute, so only real
			// attributes get the attribute property.
			SetAttributeFromAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			MovePropertyValuesToObject(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			// Both steps use "//orderAttribute" and must come before the rename at 153.
			SetAttributeFromAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			MovePropertyValuesToObject(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			RenameElements(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			XmlAttribute readOnlyAttr;
			foreach (XmlNode filter in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// A saveState of "<default>" becomes "True". Any other value is kept as it is.
				if (filter.Attributes["saveState"].Value == "<default>")
				{
					filter.Attributes["saveState"].Value = "True";
				}
				if (filter.Attributes["saveState"].Value == "<defautl>")
				{
					filter.Attributes["saveState"].Value = "True";
				}
				filter.Attributes["name"].Value = RemoveWhiteSpaces(filter.Attributes["name"].Value);
				// The comparison ignores case, so "False" also adds readOnly="True".
				if (filter.Attributes["Enable"].Value.ToLower() == "false")
				{
					readOnlyAttr = filter.OwnerDocument.CreateAttribute("readOnly");
					readOnlyAttr.Value = "True";
					filter.Attributes.Append(readOnlyAttr);
				}
				ConvertFilterControlInfo(filter);
			}
			SetAttributeFromAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			MovePropertyValuesToObject(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			// This rename comes last, because the path at 181 still names filterAttributes.
			RenameElements(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfoNode;
			// Only the first controlInfo child is converted. Filters without one are left
			// unchanged.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				ConvertCollectionElements(controlInfoNode, "itemValues", "itemValue");
				MovePropertyValuesToObject(controlInfoNode, "itemValue", ObjClass.Attribute);
				MovePropertyValuesToObject(controlInfoNode, "itemDescription", ObjClass.Attribute);
			}
		}
	}
}
