/*
 * Rewrites an imported pattern-instance XML document in place so that it matches the current
 * pattern format. Most methods pass XPath selections over the whole instance document to shared
 * helpers such as ChangeNodeTag, ResolveNameReference and ConvertNodeToChildAttribute, and the
 * order of those calls within each method matters. ConvertStandardActionPrintAndExcelToModes reads
 * the Excel and Print actions and passes what it finds to AddStandardMode, which writes the modes
 * element. PostConversionConvertLink checks linked web panels against currentModel and replaces
 * any that are missing with _dummyWebPanelObject. ConvertFilters hands each filter attribute to
 * ConvertFilterControlInfo.
 */
using System;
using System.Linq;
using System.Xml;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

using Jalnora.Common.Framework.Build;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Organizer;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Udm.Framework;
using Jalnora.Packages.Patterns;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects.OrganizationalInformation;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Common.ODInterface;
using GarmeLin.SELDAZO.Common;
using Jalnora.Genexus.Common.CoreTypes;
using Jalnora.Architecture.Language.Service;
using GarmeLin.SELDAZO.Common.Marker;
using Jalnora.SELDAZO.Common;

using static LanviRa.Utils.ObjectExportHelper;
using static LanviRa.Utils.XmlNodeHelper;
using static LanviRa.Resources.GeneratedSimpleKeys;
using static LanviRa.Resources.GeneratedKeys;
using static LanviRa.Utils.ObjectCreation;
using static LanviRa.Utils.WebFormHelpers;
using static LanviRa.Resources.GeneratedDynamicKeys;
using static LanviRa.Resources.GeneratedComplexKeys;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Helper class to define how to treat certain aspects in importing an object from an
	/// .NET Uploader XML
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Scans every actions/action child: an action named Excel or Print sets its flag, and
		/// takes its condition if it has one. If several actions share a name, the last condition
		/// read wins. For example, a Print action with condition "X&gt;1" and no Excel action yield
		/// Report="&lt;default&gt;", ReportCondition="X&gt;1" and Export="False".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
		{
			XmlNode modesNode;
			bool hasExcel;
			bool hasPrint;
			string excelCondition;
			string printCondition;

			// Only a direct child named modes is reused; otherwise a new one is appended to the
			// object node.
			modesNode = objectNode.SelectSingleNode("modes");

			if (modesNode == null)
			{
				modesNode = objectNode.OwnerDocument.CreateElement("modes");
				objectNode.AppendChild(modesNode);
			}

			// Condition between Export and Report modes didn't exist in old Uploader version. 
			// Do not write an empty Condition to not to overwrite Condition defined in .Net Uploader with the default value
			hasExcel = false;
			hasPrint = false;
			// An action with no condition attribute leaves this empty, which AddStandardMode
			// treats as "write nothing".
			excelCondition = string.Empty;
			printCondition = string.Empty;
			foreach (XmlNode standardAction in objectNode.SelectNodes("actions/action"))
			{
				if (standardAction.Attributes["name"].Value.Equals("Excel"))
				{
					hasExcel = true;
					if (standardAction.Attributes["condition"] != null)
					{
						excelCondition = standardAction.Attributes["condition"].Value;
					}
				}

				if (standardAction.Attributes["name"].Value.Equals("Print"))
				{
					hasPrint = true;
					if (standardAction.Attributes["condition"] != null)
					{
						printCondition = standardAction.Attributes["condition"].Value;
					}
				}
			}
			AddStandardMode(modesNode, "Report", hasPrint, printCondition);
			AddStandardMode(modesNode, "Export", hasExcel, excelCondition);
		}

		/// <summary>
		/// Writes an attribute named after the mode, set to "&lt;default&gt;" when the action was
		/// present and "False" otherwise. It adds the mode plus "Condition" attribute only for a
		/// non-empty condition. XmlAttributeCollection.Append replaces an attribute of the same
		/// name, so running this again on a reused modes node overwrites the earlier values. For
		/// example, Export with hasMode false and an empty condition yields only Export="False".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
		{
			XmlAttribute modeAttr, conditionAttr;

			modeAttr = modesNode.OwnerDocument.CreateAttribute(mode);

			if (hasMode)
			{
				modeAttr.Value = "<default>";
			}
			else
			{
				modeAttr.Value = "False";
			}
			modesNode.Attributes.Append(modeAttr);

			if (condition != String.Empty)
			{
				conditionAttr = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
				conditionAttr.Value = condition;
				modesNode.Attributes.Append(conditionAttr);
			}
		}

		/// <summary>
		/// The three calls on parameters reach their nodes through //link/parameters, so they must
		/// stay ahead of the last call, which is given that path and the new name arguments.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLink(XmlDocument instanceFile)
		{
			ConvertNodeToChildAttribute(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
			ChangeNodeTag(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
			ChangeNodeTag(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
			ChangeNodeTag(instanceFile.DocumentElement, "//link/parameters", "arguments");
		}

		/// <summary>
		/// Verifies linked WebPanels names and fixes object name and parameter in case WebPanel does not exist into KB
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionConvertLink(XmlDocument instanceFile)
		{
			string errorMessage = null;

			// Each link builds a QualifiedName from "H" plus the
			// GetXPatternComponentGUIDEquivalents result for its webpanel value, and looks it up
			// among the web panels of currentModel.
			foreach (XmlElement linkElem in instanceFile.SelectNodes("//link"))
			{
				QualifiedName wpQN = new QualifiedName("H" + GetXPatternComponentGUIDEquivalents(linkElem.Attributes["webpanel"].Value.ToString()));
				if (currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.WebPanel, wpQN) == null)
				{
					errorMessage = "Link to web panel " + linkElem.Attributes["webpanel"].Value.ToString() +
						" doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(errorMessage);

					// The error is recorded on the node three levels above the link, so changing
					// how deeply links are nested changes where the error lands.
					LogInstanceError(linkElem.ParentNode.ParentNode.ParentNode, errorMessage);

					// Because the value is overwritten first, ResolveNameReference on the next
					// line resolves the substitute name rather than the missing one.
					linkElem.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
				}

				ResolveNameReference(linkElem, "webpanel", ObjClass.WebPanel);
			}
		}

		/// <summary>
		/// The same three calls run for selection, view and tab parameters. In each group,
		/// ResolveNameReference uses the basedOn name that the preceding ChangeNodeTag call was
		/// given, so the two must stay in this order.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
		{
			ChangeNodeTag(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
			ResolveNameReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertNodeToChildAttribute(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

			ChangeNodeTag(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
			ResolveNameReference(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertNodeToChildAttribute(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

			ChangeNodeTag(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
			ResolveNameReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
			ConvertNodeToChildAttribute(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertAttributesAndVariables(XmlDocument instanceFile)
		{
			ChangeNodeTag(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
			ResolveNameReference(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);

			// Only attribute elements whose name starts with & are passed here with "variable";
			// the loop below then reads attributes/variable nodes.
			ChangeNodeTag(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

			XmlAttribute onLoadAttr;
			foreach(XmlNode attribute in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
			{
				// Strips a single leading &, so "&Count" becomes "Count".
				if(attribute.Attributes["name"].Value.StartsWith("&"))
				{
					attribute.Attributes["name"].Value = attribute.Attributes["name"].Value.Substring(1);
				}
				
				// A missing or empty value adds no onLoadValue; a non-empty one is copied across
				// unchanged.
				if((attribute.Attributes["value"] != null) && (!string.IsNullOrEmpty(attribute.Attributes["value"].Value)))
				{
					onLoadAttr = attribute.OwnerDocument.CreateAttribute("onLoadValue");
					onLoadAttr.Value = attribute.Attributes["value"].Value;
					attribute.Attributes.Append(onLoadAttr);
				}
			}
			// This runs after the loop because the loop still reads each node's "name" attribute,
			// which this call is given.
			ChangeNodeTag(instanceFile.DocumentElement, "//attribute", "name", "attribute");

			// after "ChangeNodeTag" to avoid errors finding attribute
			ResolveNameReference(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
			// This runs last, after the variable names have lost their & prefix.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertOrderAttributes(XmlDocument instanceFile)
		{
			// The two orderAttribute calls go first; the call on //order/orderAttribute comes last
			// and passes "attribute" as the new name.
			ChangeNodeTag(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
			ResolveNameReference(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
			ChangeNodeTag(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			ChangeNodeTag(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			ResolveNameReference(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);

			XmlAttribute readOnlyAttr;
			// Each filterAttribute must carry saveState, name and Enable attributes, because all
			// three are read without a null check.
			foreach(XmlNode filterAttrNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{	
				// A saveState of "<default>" becomes "True"; any other value is left as it is.
				if (filterAttrNode.Attributes["saveState"].Value.Equals("<default>"))
				{
					filterAttrNode.Attributes["saveState"].Value = "True";
				}

				if (filterAttrNode.Attributes["saveState"].Value.Equals("<defautl>"))
				{
					filterAttrNode.Attributes["saveState"].Value = "True";
				}

				filterAttrNode.Attributes["name"].Value = GetXPatternComponentGUIDEquivalents(filterAttrNode.Attributes["name"].Value);

				// The Enable check ignores case, so "FALSE" and "false" both add readOnly="True".
				if (filterAttrNode.Attributes["Enable"].Value.ToLower().Equals("false"))
				{
					readOnlyAttr = filterAttrNode.OwnerDocument.CreateAttribute("readOnly");
					readOnlyAttr.Value = "True";
					filterAttrNode.Attributes.Append(readOnlyAttr);
				}

				ConvertFilterControlInfo(filterAttrNode);
			}

			// This runs while the filterAttributes path still matches, before the next call is
			// given that element and the new name attributes.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
			ChangeNodeTag(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		/// <summary>
		/// Returns early when there is no direct controlInfo child; otherwise only the first one is
		/// processed. The itemValue reference is resolved after ChangeNodeTag is given itemValues
		/// and itemValue, so that order matters. Both itemValue and itemDescription resolve as
		/// ObjClass.Attribute.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfoNode;

			if (filterAttributeNode.SelectSingleNode("controlInfo") == null)
			{
				return;
			}

			controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
			ChangeNodeTag(controlInfoNode, "itemValues", "itemValue");
			ResolveNameReference(controlInfoNode, "itemValue", ObjClass.Attribute);
			ResolveNameReference(controlInfoNode, "itemDescription", ObjClass.Attribute);
		}
	}
}
