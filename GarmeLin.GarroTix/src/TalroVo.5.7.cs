/*
 * Rewrites pattern-instance XML in place during an import, converting old-style nodes into the
 * shape the target pattern expects. Each public Convert method takes the whole document, or a
 * single node, and runs a fixed sequence of the shared helpers FixVariableBasedOnProperty,
 * CreateDummiesParameters and UpdateLinkParameterName over one family of elements: links,
 * selection/view/tab parameters, attributes and variables, order attributes and filters. Print and
 * Excel actions become Report and Export attributes on a modes element. PostConversionConvertLink
 * checks each link target against currentModel and points missing targets at _dummyWebPanelObject.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Common.Helpers.Types;
using Artech.Common.Transactions;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.WebPanels;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Administration;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common;
using GarmeLin.WorkWithDevices.Common.Interop.ExtensionBusinessComponents;
using Artech.UI.VisualCustomization2.Core.WebPanelsIntegration;
using SELDAZO.Packages.UI.VisualCustomization2.Core;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region  Conversion Methods

		#region  Object Specific

		/// <summary>
		/// Scans every actions/action child of objectNode and records whether a Print or Excel
		/// action exists, plus its condition. If several actions share a name, the last condition
		/// seen wins. Every action must carry a name attribute, or reading it throws. Example: one
		/// Print action with condition "&amp;x&gt;1" and no Excel action gives
		/// Report="&lt;default&gt;", ReportCondition="&amp;x&gt;1" and Export="False", with no
		/// ExportCondition.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode;
			bool hasExport, hasReport;
			string exportCondition, reportCondition;

			if (isTabular)
			{
				// An existing modes child is reused; otherwise a new one is created and appended
				// as the last child, so the later attribute writes always have a target.
				modesNode = objectNode.TrySelectSingleNode("modes");

				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}

				hasExport = false;
				hasReport = false;
				exportCondition = String.Empty;
				reportCondition = String.Empty;

				foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
				{
					if (actionNode.Attributes["name"].Value == "Print")
					{
						hasReport = true;
						if (actionNode.Attributes["condition"] != null)
						{
							reportCondition = actionNode.Attributes["condition"].Value;
						}
					}

					if (actionNode.Attributes["name"].Value == "Excel")
					{
						hasExport = true;
						if (actionNode.Attributes["condition"] != null)
						{
							exportCondition = actionNode.Attributes["condition"].Value;
						}
					}
				}
			}
			else
			{
				modesNode = objectNode.TrySelectSingleNode("modes");

				if (modesNode == null)
				{
					modesNode = objectNode.OwnerDocument.CreateElement("modes");
					objectNode.AppendChild(modesNode);
				}

				hasExport = false;
				hasReport = false;
				exportCondition = string.Empty;
				reportCondition = string.Empty;

				foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
				{
					if (actionNode.Attributes["name"].Value == "Print")
					{
						hasReport = true;
						if (actionNode.Attributes["condition"] != null)
						{
							reportCondition = actionNode.Attributes["condition"].Value;
						}
					}

					if (actionNode.Attributes["name"].Value == "Excel")
					{
						hasExport = true;
						if (actionNode.Attributes["condition"] != null)
						{
							exportCondition = actionNode.Attributes["condition"].Value;
						}
					}
				}
			}

			AddStandardMode(modesNode, "Report", hasReport, reportCondition);
			AddStandardMode(modesNode, "Export", hasExport, exportCondition);
		}

		/// <summary>
		/// Writes one attribute named after mode: "&lt;default&gt;" when the action was found,
		/// "False" when it was not. Attributes.Append replaces an existing attribute of the same
		/// name, so calling this twice does not duplicate Report or Export.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute modesNodeAttribute;
			XmlAttribute condtionAttribute;

			modesNodeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);

			if (hasMode)
			{
				modesNodeAttribute.Value = "<default>";
			}
			else
			{
				modesNodeAttribute.Value = "False";
			}

			modesNode.Attributes.Append(modesNodeAttribute);
			// An empty condition adds no Condition attribute, so one left over from an earlier
			// call stays in place.
			if (condition != String.Empty) // this avoids empty modes stereotypes when original Grid don't have conditions
			{
				condtionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				condtionAttribute.Value = condition;
				modesNode.Attributes.Append(condtionAttribute);
			}
		}

		/// <summary>
		/// Runs four helper passes over link parameters in this order: parameter names first, then
		/// the name/value pairing, then dummies for each parameter's argument, then for the whole
		/// arguments list. RemoveNs is called again for every pass rather than once.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			UpdateLinkParameterName(instanceFile.RemoveNs(), "//link/parameters/parameter", "name");
			FixVariableBasedOnProperty(instanceFile.RemoveNs(), "//link/parameters/parameter", "name", "value");
			CreateDummiesParameters(instanceFile.RemoveNs(), "//link/parameters/parameter", "argument");
			CreateDummiesParameters(instanceFile.RemoveNs(), "//link/parameters", "arguments");
		}

		/// <summary>
		/// Looks each link's target up as a web panel whose name is "H" plus the long form of the
		/// webpanel attribute. When the lookup returns null, the link is logged against its
		/// great-grandparent element. The attribute is then overwritten with the dummy web panel's
		/// name, so the CreateDummiesParameters call below works on the dummy. A link without a
		/// webpanel attribute throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string errorMessage;

			foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
			{
				if (this.currentModel.GetAirObject(ObjClass.WebPanel, new QualifiedName("H" + this.ConvertShortToLongNames(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
				{
					errorMessage = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(errorMessage);
					LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, errorMessage);
					linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
				}

				CreateDummiesParameters(linkNode, "webpanel", ObjClass.WebPanel);
			}
		}

		/// <summary>
		/// Applies the same three steps to selection, view and tab parameters: domain is paired
		/// with basedOn, dummies are made for basedOn as domains, then parameter names are updated.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.RemoveNs(), "//selection/parameters/parameter", "domain", "basedOn");
			CreateDummiesParameters(instanceFile.RemoveNs(), "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			UpdateLinkParameterName(instanceFile.RemoveNs(), "//selection/parameters/parameter", "name");

			FixVariableBasedOnProperty(instanceFile.RemoveNs(), "//view/parameters/parameter", "domain", "basedOn");
			CreateDummiesParameters(instanceFile.RemoveNs(), "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			UpdateLinkParameterName(instanceFile.RemoveNs(), "//view/parameters/parameter", "name");

			FixVariableBasedOnProperty(instanceFile.RemoveNs(), "//tab/parameters/parameter", "domain", "basedOn");
			CreateDummiesParameters(instanceFile.RemoveNs(), "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			UpdateLinkParameterName(instanceFile.RemoveNs(), "//tab/parameters/parameter", "name");
		}

		/// <summary>
		/// Converts attribute and variable elements in a fixed order. Domains and attribute-side
		/// passes run first, then variables are rewritten, and the basedOn pass on variables runs
		/// last, so it sees the names already stripped of "&amp;".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			XmlAttribute dynamicAttributeName;

			FixVariableBasedOnProperty(instanceFile.RemoveNs(), "//attribute", "domain", "basedOn");
			CreateDummiesParameters(instanceFile.RemoveNs(), "//attribute", "basedOn", ObjClass.Domain);
			CreateDummiesParameters(instanceFile.RemoveNs(), "//attribute[starts-with(@name, \"&\")]", "variable");

			foreach (XmlNode variableNode in instanceFile.RemoveNs().SelectNodes("//attributes/variable"))
			{
				// Only a single leading "&" is removed; for example, "&Total" becomes "Total".
				if (variableNode.Attributes["name"].Value.StartsWith("&"))
				{
					variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
				}

				// A non-blank value is copied into a new onLoadValue attribute, and the original
				// value attribute is kept. A value that is absent, empty or only spaces adds
				// nothing.
				if (variableNode.Attributes["value"] != null)
				{
					if (!variableNode.Attributes["value"].Value.IsNullOrEmptyOrSpaces())
					{
						dynamicAttributeName = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
						dynamicAttributeName.Value = variableNode.Attributes["value"].Value;
						variableNode.Attributes.Append(dynamicAttributeName);
					}
				}
			}

			FixVariableBasedOnProperty(instanceFile.RemoveNs(), "//attribute", "name", "attribute");
			CreateDummiesParameters(instanceFile.RemoveNs(), "//attribute", "attribute", ObjClass.Attribute);
			FixVariableBasedOnProperty(instanceFile.RemoveNs(), "//attributes/variable", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.RemoveNs(), "//orderAttribute", "name", "attribute");
			CreateDummiesParameters(instanceFile.RemoveNs(), "//orderAttribute", "attribute", ObjClass.Attribute);
			CreateDummiesParameters(instanceFile.RemoveNs(), "//order/orderAttribute", "attribute");
		}

		/// <summary>
		/// Each filterAttribute must carry saveState, name and Enable attributes, or the loop
		/// throws. Names are converted to their long form before the helper passes below read them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			foreach (XmlNode filterNode in instanceFile.RemoveNs().SelectNodes("//filterAttribute"))
			{
				// Both "<default>" and the spelling "<defautl>" are mapped to "True"; any other
				// saveState value is left as it is.
				if (filterNode.Attributes["saveState"].Value == "<default>")
				{
					filterNode.Attributes["saveState"].Value = "True";
				}

				if (filterNode.Attributes["saveState"].Value == "<defautl>")
				{
					filterNode.Attributes["saveState"].Value = "True";
				}

				filterNode.Attributes["name"].Value = this.ConvertShortToLongNames(filterNode.Attributes["name"].Value);

				// Enable is compared ignoring case, so "False" or "FALSE" also adds
				// readOnly="True". Enable itself is not removed.
				if (filterNode.Attributes["Enable"].Value.ToLower() == "false")
				{
					XmlAttribute saveStateAttribute = filterNode.OwnerDocument.CreateAttribute("readOnly");
					saveStateAttribute.Value = "True";
					filterNode.Attributes.Append(saveStateAttribute);
				}

				ConvertFilterControlInfo(filterNode);
			}

			FixVariableBasedOnProperty(instanceFile.RemoveNs(), "//filterAttribute", "domain", "basedOn");
			CreateDummiesParameters(instanceFile.RemoveNs(), "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.RemoveNs(), "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			CreateDummiesParameters(instanceFile.RemoveNs(), "//filter/filterAttributes", "attributes");
		}

		/// <summary>
		/// Does nothing when there is no controlInfo child. Otherwise it makes dummies for the
		/// itemValues list and for itemValue and itemDescription as attributes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			if (filterAttributeNode.TrySelectSingleNode("controlInfo") != null)
			{
				XmlElement controlInfoNode = (XmlElement)filterAttributeNode.TrySelectSingleNode("controlInfo");

				CreateDummiesParameters(controlInfoNode, "itemValues", "itemValue");
				CreateDummiesParameters(controlInfoNode, "itemValue", ObjClass.Attribute);
				CreateDummiesParameters(controlInfoNode, "itemDescription", ObjClass.Attribute);
			}
		}

		#endregion

		#endregion

	}
}
