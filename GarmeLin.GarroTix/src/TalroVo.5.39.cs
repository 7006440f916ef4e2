/*
 * Converts pattern instance XML from an older layout to a newer one by rewriting nodes and
 * attributes in place. Print and Excel actions become Report and Export mode attributes on a modes
 * element. Link, selection, view, tab, attribute, order and filter entries are renamed and
 * referenced through inherited helpers. PostConversionConvertLink checks each linked web panel in
 * currentModel and swaps in _dummyWebPanelObject when the panel is missing. Within each method an
 * attribute is usually renamed before it is referenced by its new name, and child nodes are
 * renamed before their parents, so the order of calls matters.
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
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			// The existing modes element is reused, or a new one is created and appended, so the
			// mode attributes added below always have a target.
			XmlNode modesNode = null;

			if (!isTabular)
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

			// If several actions share a name, the last one's condition wins. An action without a
			// condition leaves the string empty, and AddStandardMode then adds no condition
			// attribute.
			bool exportModeHasMode = false;
			bool reportModeHasMode = false;
			string reportModeCondition = string.Empty;
			string exportModeCondition = string.Empty;

			foreach (XmlNode action in objectNode.SelectNodes("actions/action"))
			{
				// Every action must carry a name attribute, because its Value is read directly.
				if (string.Equals(action.Attributes["name"].Value, "Excel"))
				{
					exportModeHasMode = true;
					if (action.Attributes["condition"] != null)
					{
						exportModeCondition = action.Attributes["condition"].Value;
					}
				}
				if (string.Equals(action.Attributes["name"].Value, "Print"))
				{
					reportModeHasMode = true;
					if (action.Attributes["condition"] != null)
					{
						reportModeCondition = action.Attributes["condition"].Value;
					}
				}
			}

			// Report comes from the Print action and Export from the Excel action.
			AddStandardMode(modesNode, "Report", reportModeHasMode, reportModeCondition);
			AddStandardMode(modesNode, "Export", exportModeHasMode, exportModeCondition);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			// Example: mode "Report" with hasMode true and condition "x" yields Report="<default>"
			// and ReportCondition="x". With hasMode false it yields Report="False".
			XmlAttribute modeNode = modesNode.OwnerDocument.CreateAttribute(mode);
			XmlAttribute modeConditionNode = null;
			if (!hasMode)
				modeNode.Value = "False";
			else
				modeNode.Value = "<default>";
			modesNode.Attributes.Append(modeNode);
			if (condition != string.Empty)
			{
				modeConditionNode = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				modeConditionNode.Value = condition;
				modesNode.Attributes.Append(modeConditionNode);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			// The parameter name is referenced as a variable before it is moved to value.
			// Parameter nodes are renamed before their parents, because the XPath for parameter no
			// longer matches once parameters becomes arguments.
			ReferenceVariableInAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			RenameNode(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			RenameNode(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
				// The lookup name is "H" followed by the normalized webpanel value. A null result
				// means the panel is not in the model.
				if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + NormalizeName(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
				{
					string message = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(message);
					// The error is logged against the link node's great-grandparent.
					LogInstanceError((XmlNode)linkNode.ParentNode.ParentNode.ParentNode, message);
					// The dummy name is set before AddReference, so the reference below always
					// points at the substituted object.
					linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
				}
				AddReference(linkNode, "webpanel", ObjClass.WebPanel);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// The same three steps run for selection, view and tab parameters: domain becomes
			// basedOn, basedOn is referenced as a Domain, and name is referenced as a variable.
			RenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			AddReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			ReferenceVariableInAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			RenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			AddReference(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			ReferenceVariableInAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			RenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			AddReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			ReferenceVariableInAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			// This runs before the rename on the next steps, so entries that become variables also
			// keep a basedOn reference.
			RenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			AddReference(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Attributes whose name starts with "&" become variable elements, so the later
			// "//attribute" steps touch only real attributes.
			RenameNode(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode attNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (attNode.Attributes["name"].Value.StartsWith("&"))
				{
					// Example: "&Total" becomes "Total".
					attNode.Attributes["name"].Value = attNode.Attributes["name"].Value.Substring(1);
				}
				// A missing or empty value gets no onLoadValue.
				if (attNode.Attributes["value"] == null || string.IsNullOrEmpty(attNode.Attributes["value"].Value))
				{
					continue;
				}
				// The value is copied into onLoadValue, and the original value attribute is left
				// in place.
				XmlAttribute attOnLoad = attNode.OwnerDocument.CreateAttribute("onLoadValue");
				attOnLoad.Value = attNode.Attributes["value"].Value;
				attNode.Attributes.Append(attOnLoad);
			}

			RenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			AddReference(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			AddReference(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			// Only orderAttribute nodes directly under order are renamed. This happens after
			// referencing, because the earlier XPaths use the old name.
			RenameNode(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// Both listed spellings become "True". Any other saveState value is kept.
				if (string.Equals(filterAttributeNode.Attributes["saveState"].Value, "<default>"))
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				else if (string.Equals(filterAttributeNode.Attributes["saveState"].Value, "<defautl>"))
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}

				filterAttributeNode.Attributes["name"].Value = NormalizeName(filterAttributeNode.Attributes["name"].Value);

				// Enable is compared in lower case, so "False" or "FALSE" adds readOnly="True".
				// Each filterAttribute must have saveState, name and Enable attributes.
				if (string.Equals(filterAttributeNode.Attributes["Enable"].Value.ToLower(), "false"))
				{
					XmlAttribute readOnlyAttribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					readOnlyAttribute.Value = "True";
					filterAttributeNode.Attributes.Append(readOnlyAttribute);
				}

				ConvertFilterControlInfo(filterAttributeNode);
			}

			RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			AddReference(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			// filterAttributes is renamed last, because the XPath on the line above still relies
			// on it.
			RenameNode(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		#region ConvertFilters
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			// Only the first controlInfo child is converted. itemValues is renamed to itemValue,
			// then itemValue and itemDescription are both referenced as attributes.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				XmlElement controlInfo = null;
				controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				RenameAttribute(controlInfo, "itemValues", "itemValue");
				AddReference(controlInfo, "itemValue", ObjClass.Attribute);
				AddReference(controlInfo, "itemDescription", ObjClass.Attribute);
			}
		}
		#endregion ConvertFilters
	}
}
