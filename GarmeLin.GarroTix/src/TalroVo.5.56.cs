/*
 * Converts pattern instance XML from an older layout into a newer one, working in place on
 * XmlDocument and XmlNode trees. Each Convert method targets one kind of element (links,
 * selection/view/tab parameters, attributes and variables, order attributes, filters, print and
 * Excel actions). These methods mostly hand XPath selections to inherited helpers, often several
 * in a row on the same nodes, and sometimes rewrite attributes directly. PostConversionConvertLink
 * checks link targets against the current model's web panels, logs a warning and an instance error
 * for any that are missing, and points them at a placeholder.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using System;
using System.Xml;
using System.Xml.XPath;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common;
using Artech.Architecture.Language.Services;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.SourceCode;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Stateless apart from what it inherits from PatternImportHelper, such as currentModel and
	/// _dummyWebPanelObject used for link checks.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Sums up the object's Excel and Print actions as Report and Export settings on its modes
		/// child.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode = null;

			// Both branches do the same thing: reuse the first existing modes child, or create one
			// and append it, so the later attributes always have a node to go on.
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

			// Every action must carry a name attribute, or reading its Value throws. If an action
			// kind appears more than once, the last condition seen wins, and an action without a
			// condition leaves any earlier condition in place.
			foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value == "Excel")
				{
					hasExport = true;

					if (actionNode.Attributes["condition"] != null)
					{
						exportCondition = actionNode.Attributes["condition"].Value;
					}

					continue;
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

			// Report is written before Export, so the attributes appear on modes in that order.
			AddStandardMode(modesNode, "Report", hasReport, reportCondition);
			AddStandardMode(modesNode, "Export", hasExport, exportCondition);
		}

		/// <summary>
		/// Always appends the mode attribute: "&lt;default&gt;" when the action was present,
		/// "False" when it was not. The condition goes into a second attribute named after the
		/// mode, for example "ReportCondition", and only when it is not empty.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute modeAttr = modesNode.OwnerDocument.CreateAttribute(mode);
			modeAttr.Value = "<default>";

			if (!hasMode)
			{
				modeAttr.Value = "False";
			}

			modesNode.Attributes.Append(modeAttr);

			if (condition != string.Empty)
			{
				XmlAttribute conditionAttr = modesNode.OwnerDocument.CreateAttribute($"{mode}Condition");
				conditionAttr.Value = condition;
				modesNode.Attributes.Append(conditionAttr);
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			FixParameterObjectCase(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			FixParameterName(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		/// <summary>
		/// Must run after the model is available, because it looks up each link target among the
		/// web panels of currentModel.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string name;

			foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
				// The web panel name is looked up with an "H" prefix on the case-fixed name. For
				// example, webpanel="Orders" looks up "H" followed by the result of
				// FixVariableNameForCase("Orders").
				if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H" + FixVariableNameForCase(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
				{
					name = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(name);
					// The error is attached to the link's great-grandparent node, so every link
					// must sit at least three levels deep in the document.
					LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, name);

					linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject;
				}

				// Runs for every link, including those just pointed at the placeholder.
				ApplyCase(linkNode, "webpanel", ObjClass.WebPanel);
			}
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			// For each of selection, view and tab, the parameter's domain attribute is passed to
			// FixParameterName with the target basedOn, and the next call then passes that same
			// basedOn name as a Domain reference.
			FixParameterName(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			this.FixParameterBasedOnKBObject(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			FixParameterObjectCase(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			FixParameterName(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			this.FixParameterBasedOnKBObject(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			FixParameterObjectCase(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			FixParameterName(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			this.FixParameterBasedOnKBObject(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			FixParameterObjectCase(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			FixParameterName(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			this.FixParameterBasedOnKBObject(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			// Strips a single leading "&" from each variable name, so "&CustomerId" becomes
			// "CustomerId". A non-empty value is copied into a new onLoadValue attribute, and the
			// value attribute itself is kept.
			foreach (XmlNode var in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				if (var.Attributes["name"].Value.StartsWith("&"))
				{
					var.Attributes["name"].Value = var.Attributes["name"].Value.Substring(1);
				}

				if (var.Attributes["value"] != null && !string.IsNullOrEmpty(var.Attributes["value"].Value))
				{
					XmlAttribute onLoadValue = var.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadValue.Value = var.Attributes["value"].Value;
					var.Attributes.Append(onLoadValue);
				}
			}

			// Done after the variable loop, which reads and rewrites name on //attributes/variable
			// nodes.
			FixParameterName(instanceFile.DocumentElement, "//attribute", "name", "attribute");
			FixParameterBasedOnKBObject(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}


		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			FixParameterName(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			FixParameterBasedOnKBObject(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);

			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			// Each filterAttribute must carry saveState, name and Enable attributes, or the
			// lookups throw. Enable is compared without regard to case, so "FALSE" also adds
			// readOnly="True".
			foreach (XmlNode filterAttr in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				if (filterAttr.Attributes["saveState"].Value == "<default>")
				{
					filterAttr.Attributes["saveState"].Value = "True";
				}

				if (filterAttr.Attributes["saveState"].Value == "<defautl>")
				{
					filterAttr.Attributes["saveState"].Value = "True";
				}

				filterAttr.Attributes["name"].Value = this.FixVariableNameForCase(filterAttr.Attributes["name"].Value);

				if (filterAttr.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute readOnlyFilterAttr = filterAttr.OwnerDocument.CreateAttribute("readOnly");
					readOnlyFilterAttr.Value = "True";
					filterAttr.Attributes.Append(readOnlyFilterAttr);
				}

				this.ConvertFilterControlInfo(filterAttr);
			}

			// The domain fixes run after the loop, once names have been case-fixed and control
			// info converted.
			FixParameterName(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			this.FixParameterBasedOnKBObject(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		/// <summary>
		/// Only the first controlInfo child is handled. Its itemValue and itemDescription are then
		/// cased as attribute references.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				XmlElement controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
				this.FixVariableBasedOnProperty(controlInfo, "itemValues", "itemValue");
				ApplyCase(controlInfo, "itemValue", ObjClass.Attribute);
				ApplyCase(controlInfo, "itemDescription", ObjClass.Attribute);
			}
		}
	}
}
