/*
 * Rewrites a pattern instance XML document into a new layout. Print and Excel actions become
 * Report and Export attributes on a modes element. Link, selection, view, tab, attribute, order
 * and filter nodes get renamed elements and attributes, and object prefix rules are applied to the
 * names they reference. Within each method the steps run in a fixed order: attributes are renamed
 * before the prefix rule reads them, and elements are renamed last because the earlier XPath
 * expressions match the old element names. PostConversionConvertLink runs on the already converted
 * document and checks link targets against the Knowledge Base.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Xml;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo: PatternImportHelper
	{
		/// <summary>
		/// Reuses the object's first modes child or appends a new one. It records whether an Excel
		/// or a Print action exists, with the condition of the last such action, and writes both as
		/// attributes. Example: a single Print action with condition "X" gives
		/// Report="&lt;default&gt;", ReportCondition="X" and Export="False".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = null;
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

			bool hasExport = false;
			bool hasReport = false;
			string reportCondition = string.Empty;
			string exportCondition = string.Empty;

			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				// The name attribute is read without a null check, so every action must carry one.
				if (actionNode.Attributes["name"].Value == "Excel")
				{
					hasExport = true;
					if (actionNode.Attributes["condition"] != null)
					{
						exportCondition = actionNode.Attributes["condition"].Value;
					}
				}
				// Excel actions also stop here, so only Print actions reach the report flags.
				if (actionNode.Attributes["name"].Value != "Print")
				{
					continue;
				}
				hasReport = true;
				if (actionNode.Attributes["condition"] != null)
				{
					reportCondition = actionNode.Attributes["condition"].Value;
				}
			}

			// Both modes are always written, even when the action was absent.
			this.AddStandardMode(modesNode, "Report", hasReport, reportCondition);
			this.AddStandardMode(modesNode, "Export", hasExport, exportCondition);
		}

		/// <summary>
		/// A mode attribute is set to "&lt;default&gt;" when the mode is present and to "False"
		/// otherwise. The "&lt;mode&gt;Condition" attribute is added only for a non-empty
		/// condition. Appending replaces any existing attribute of the same name, so repeated calls
		/// do not duplicate attributes.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
				XmlAttribute conditionAttribute = modesNode.OwnerDocument.CreateAttribute(String.Concat(mode, "Condition"));
				conditionAttribute.Value = condition;
				modesNode.Attributes.Append(conditionAttribute);
			}
		}

		/// <summary>
		/// The parameter attributes are handled while the elements still have their old names,
		/// because the later renames would make the "//link/parameters/parameter" paths match
		/// nothing.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			this.RenameAttributeValue(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			this.RenameAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			this.RenameNode(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			this.RenameNode(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		/// <summary>
		/// The lookup uses "H" plus the webpanel value after
		/// RemoveLeadingCharInAbsoluteDotNotation. When no such web panel exists, a warning is
		/// logged, an error is attached to the link's great-grandparent, and the link is pointed at
		/// the dummy web panel, so the prefix rule still sees a valid name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string message;
			foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
				if (KbObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + this.RemoveLeadingCharInAbsoluteDotNotation(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
				{
					message = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					this.LogWarning(message);
					this.LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, message);
					linkNode.Attributes["webpanel"].Value = this._dummyWebPanelObject.Name;
				}
				this.ApplyObjectPrefixRuleOfIdentity(linkNode, "webpanel", ObjClass.WebPanel);
			}
		}

		/// <summary>
		/// The same three steps run for selection, view and tab parameters. Domain must become
		/// basedOn first because the prefix rule reads basedOn.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			this.RenameAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			this.ApplyObjectPrefixRuleOfIdentity(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			this.RenameAttributeValue(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			this.RenameAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			this.ApplyObjectPrefixRuleOfIdentity(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			this.RenameAttributeValue(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			this.RenameAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			this.ApplyObjectPrefixRuleOfIdentity(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			this.RenameAttributeValue(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			this.RenameAttribute(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			this.ApplyObjectPrefixRuleOfIdentity(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			// Only after basedOn is fixed on every attribute do "&"-named elements become variable
			// elements, so variables keep their converted basedOn.
			this.RenameNode(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			// The "&" is stripped, and a non-empty value is copied into onLoadValue. Example:
			// name="&Mode" value="1" becomes name="Mode" with onLoadValue="1"; a missing or empty
			// value adds nothing.
			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
				{
					variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
				}
				if (variableNode.Attributes["value"] == null)
				{
					continue;
				}
				if (String.IsNullOrEmpty(variableNode.Attributes["value"].Value))
				{
					continue;
				}
				XmlAttribute onLoadValue = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
				onLoadValue.Value = variableNode.Attributes["value"].Value;
				variableNode.Attributes.Append(onLoadValue);
			}

			// Variables were renamed above, so "//attribute" now matches only real attribute
			// elements.
			this.RenameAttribute(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			this.ApplyObjectPrefixRuleOfIdentity(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			// The rename and prefix rule apply to every orderAttribute, but only those directly
			// under order are renamed to attribute.
			this.RenameAttribute(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			this.ApplyObjectPrefixRuleOfIdentity(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			this.RenameNode(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			// Each filterAttribute must carry saveState, name and Enable attributes, since all
			// three are dereferenced directly.
			foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
				{
					filterAttributeNode.Attributes["saveState"].Value = "True";
				}
				filterAttributeNode.Attributes["name"].Value = this.RemoveLeadingCharInAbsoluteDotNotation(filterAttributeNode.Attributes["name"].Value);
				// The comparison is case-sensitive, so only the exact value "false" adds
				// readOnly="True".
				if (DefaultIfNull(filterAttributeNode.Attributes["Enable"].Value) == "false")
				{
					XmlAttribute readOnly = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
					readOnly.Value = "True";
					filterAttributeNode.Attributes.Append(readOnly);
				}
				// Control info is converted per node inside the loop, before the element renames
				// below.
				this.ConvertFilterControlInfo(filterAttributeNode);
			}

			this.RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			this.ApplyObjectPrefixRuleOfIdentity(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			// This rename runs last because the FixVariableBasedOnProperty path still uses
			// filterAttributes.
			this.RenameNode(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				XmlElement controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				this.RenameAttribute(controlInfo, "itemValues", "itemValue");
				this.ApplyObjectPrefixRuleOfIdentity(controlInfo, "itemValue", ObjClass.Attribute);
				this.ApplyObjectPrefixRuleOfIdentity(controlInfo, "itemDescription", ObjClass.Attribute);
			}
		}

	}
}
