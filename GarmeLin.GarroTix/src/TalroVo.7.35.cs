/*
 * Rewrites a pattern instance XML document in place, moving older-format nodes into the current
 * layout. GlobalReplacement runs a fixed chain of conversion steps over the same document, so each
 * step sees the changes made by the steps before it. ConvertReportAttributes, ConvertEventsAndSubs
 * and RemoveLinesInAllConditions are steps in that chain. GlobalPreInstanceValidation checks the
 * domain property on variable, filter attribute and attribute nodes.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using GarmeLin.K2B.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B.Common.Constants;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.UI.Framework.MessageBox;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.WinForm;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Tests.UserControl.XMLModel.Helpers;
using GarmeLin.K2B.Common;
using System.Xml;
using GarmeLin.K2B.Common.CodeEnhancers.WinForms;
using GarmeLin.K2B.Common.Infrastructure;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region 12MP
		#region 12MPConversion
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			// Each report's paperType and orientation are copied onto its sibling modes element; a
			// report lacking either attribute, or lacking a modes sibling, throws
			// NullReferenceException.
			foreach (XmlElement xObject in instanceFile.DocumentElement.SelectNodes("//report"))
			{
				XmlAttribute xmlAttributePaperType = (XmlAttribute)xObject.OwnerDocument.CreateNode(XmlNodeType.Attribute, "paperType", "");
				XmlAttribute xmlAttributeOrientation = (XmlAttribute)xObject.OwnerDocument.CreateNode(XmlNodeType.Attribute, "orientation", "");
				// Prepending an attribute whose name is already present replaces the old one, so
				// modes ends up holding exactly one of each, with orientation placed first.
				xObject.ParentNode.SelectSingleNode("modes").Attributes.Prepend(xmlAttributePaperType);
				xObject.ParentNode.SelectSingleNode("modes").Attributes.Prepend(xmlAttributeOrientation);

				xObject.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = xObject.Attributes["paperType"].Value;
				xObject.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = xObject.Attributes["orientation"].Value;

				// Every existing attribute gets UseIn="WorkWithAndExport" first, which guarantees
				// the UseIn lookup further down finds an attribute. The matching loop runs only
				// when this count is non-zero.
				if (xObject.SelectNodes("reportAttribute").Count > 0)
				{
					foreach (XmlNode xObject1 in xObject.ParentNode.SelectNodes("attributes/attribute"))
					{
						XmlAttribute xmlAttributeUseIn = (XmlAttribute)xObject1.OwnerDocument.CreateNode(XmlNodeType.Attribute, "UseIn", "");
						xObject1.Attributes.Prepend(xmlAttributeUseIn);
						xObject1.Attributes["UseIn"].Value = "WorkWithAndExport";
					}
				}
				foreach (XmlElement xObject1 in xObject.SelectNodes("reportAttribute"))
				{
					bool noSkip = false;
					foreach (XmlNode xObject2 in xObject.ParentNode.SelectNodes("attributes/attribute"))
					{
						// Only attributes carrying noSkip take part in matching; every other
						// attribute keeps WorkWithAndExport.
						if (xObject2.Attributes["noSkip"] == null)
						{
							continue;
						}
						// Both sides are normalized references, so one report attribute can match
						// several noSkip attributes, and each match is promoted to All.
						if (GetAttributeReference(xObject1.Attributes["name"].Value) == K2BInstanceHelper.NormalizeReference(xObject2.Attributes["attribute"].Value, currentModel))
						{
							xObject2.Attributes["UseIn"].Value = "All";
							noSkip = true;
						}
					}
					// An unmatched report attribute becomes a new attribute element marked
					// UseIn="Report". The three prepends leave the order description, attribute,
					// UseIn.
					if (!noSkip)
					{
						XmlElement reportAttr = (XmlElement)xObject.OwnerDocument.CreateNode(XmlNodeType.Element, "attribute", "");
						xObject.ParentNode.SelectSingleNode("attributes").AppendChild(reportAttr);
						XmlAttribute attrNode = (XmlAttribute)reportAttr.OwnerDocument.CreateNode(XmlNodeType.Attribute, "attribute", "");
						attrNode.InnerText = xObject1.Attributes["name"].Value;
						XmlAttribute description = (XmlAttribute)reportAttr.OwnerDocument.CreateNode(XmlNodeType.Attribute, "description", "");
						description.InnerText = xObject1.Attributes["description"].Value;
						XmlAttribute usein = (XmlAttribute)reportAttr.OwnerDocument.CreateNode(XmlNodeType.Attribute, "UseIn", "");
						usein.InnerText = "Report";
						reportAttr.Attributes.Prepend(usein);
						reportAttr.Attributes.Prepend(attrNode);
						reportAttr.Attributes.Prepend(description);
						UpdateNameSpace(reportAttr, "attribute", ObjClass.Attribute);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			// Event nodes are first renamed to eventOrSub, so the loop below selects the renamed
			// nodes.
			UpdateNS(instanceFile.DocumentElement, "//event", "eventOrSub");
			foreach (XmlElement xObject in instanceFile.DocumentElement.SelectNodes("//eventOrSub"))
			{
				if (xObject.Attributes["type"].Value == "Subroutine")
				{
					xObject.Attributes["type"].Value = "Sub";
					// A quoted subroutine name loses its first and last character. For example,
					// 'Refresh' (length 9) becomes Refresh through Substring(1, 7).
					if (xObject.Attributes["name"].Value.Contains("'"))
					{
						if (xObject.Attributes["name"].Value.EndsWith("'"))
						{
							xObject.Attributes["name"].Value = xObject.Attributes["name"].Value.Substring(1, xObject.Attributes["name"].Value.Length - 2);
						}
					}
				}
				else if (xObject.Attributes["name"].Value == "NewControl.Click")
				{
					// Only NewControl.Click entries that are not subroutines are renamed, and the
					// new name keeps its quotes.
					xObject.Attributes["name"].Value = "'DoInsert'";
				}
			}
		}

		#endregion

		#region Validations

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			// The last path matches attribute elements at any depth, including ones inside report
			// or order sections.
			ValidateDomainProperty(instanceFile.DocumentElement, @"//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, @"//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, @"//attribute");
		}
		#endregion

		#region Conversions ported from UIModelExtensibility (20MP 11)

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			#region 12MPConversion
			ReplaceTrnNodeWithK2BTrnNode(instanceFile);
			ReplaceEmptyValueParametersWithEmptyString(instanceFile);
			ChangeVariableDefinition(instanceFile);
			ConvertStandardActionPrintAndExcelToModes(instanceFile);
			ConvertLink(instanceFile);
			ConvertSelectionViewAndTabsParameters(instanceFile);
			ConvertAttributesAndVariables(instanceFile);
			ConvertOrderAttributes(instanceFile);
			ConvertFilters(instanceFile);
			ConvertActions(instanceFile);
			ConvertComponentSection(instanceFile);
			ConvertReportAttributes(instanceFile);
			ConvertEventsAndSubs(instanceFile);
			// RemoveLinesInAllConditions runs last, so conditions written or changed by any
			// earlier step are flattened too.
			ReplaceUDPCondition(instanceFile);
			AddEntityManager(instanceFile);
			ConverParameters(instanceFile);
			RemoveLinesInAllConditions(instanceFile);
			#endregion
		}

		#region AV360 utils
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			foreach (XmlNode xOrderAttribute in instanceFile.SelectNodes(@"//condition"))
			{
				// Conditions without a value attribute are left untouched.
				if (xOrderAttribute.Attributes["value"] == null)
				{
					continue;
				}
				// Only CRLF pairs are replaced, so "A\r\nB" becomes "A B", while a lone \n or \r
				// stays.
				xOrderAttribute.Attributes["value"].Value = xOrderAttribute.Attributes["value"].Value.Replace("\r\n", " ");
			}
		}

		#endregion AV360 utils
		#endregion Conversions ported from UIModelExtensibility (20MP 11)
		#endregion 12MP
	}
}
