/*
 * Rewrites a pattern instance XML document in place while it is imported. GlobalReplacement
 * applies a fixed chain of conversions to one shared XmlDocument, so each step sees the edits made
 * by the steps before it. Of those shown here, ConvertReportAttributes copies each report's page
 * settings onto its sibling modes element and merges the report's columns into the attributes
 * list, tagging each with a UseIn value. ConvertEventsAndSubs normalises event and subroutine
 * names, and RemoveLinesInAllConditions flattens condition text. GlobalPreInstanceValidation runs
 * domain checks on three kinds of nodes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Text;
using GarmeLin.K2B.Common;
using System.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.DataAccessGen;
using Jalnora.SELDAZO.Common.DataProvidersSDT;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Objects.UserInterface;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Abstractions;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Objects;
using Artech.Architecture.Common.Enums;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Architecture.Language.Parser;
using Artech.Udm.Framework;
using System.Runtime.CompilerServices;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo: PatternImportHelper
    {
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertReportAttributes(XmlDocument instanceFile)
		{
			//Normalize orientation and paperType
			IEnumerator enumReports = instanceFile.DocumentElement.SelectNodes("//report").GetEnumerator();
			try
			{
				while (enumReports.MoveNext())
				{
					XmlElement rep = (XmlElement)enumReports.Current;
					XmlAttribute paperType = rep.OwnerDocument.CreateAttribute("paperType");
					XmlAttribute orientation = rep.OwnerDocument.CreateAttribute("orientation");
					// The report's parent must already have a modes child, and the report must
					// carry both paperType and orientation. Their values are copied across after
					// the empty attributes are appended.
					rep.ParentNode["modes"].Attributes.Append(paperType);
					rep.ParentNode["modes"].Attributes.Append(orientation);
					rep.ParentNode["modes"].Attributes["paperType"].Value = rep.Attributes["paperType"].Value;
					rep.ParentNode["modes"].Attributes["orientation"].Value = rep.Attributes["orientation"].Value;
					
					//Convert all the UI attributes to Work and Export attributes
					if (rep.SelectNodes("reportAttribute").Count > 0)
					{
						// This pre-pass gives every existing attribute a UseIn of
						// WorkWithAndExport. The matching loop below then sets UseIn on matched
						// attributes without creating it, and both loops only run when
						// reportAttribute nodes exist.
						IEnumerator enumAttributes = rep.ParentNode.SelectNodes("attributes/attribute").GetEnumerator();
						try
						{
							while (enumAttributes.MoveNext())
							{
								XmlNode att = (XmlNode)enumAttributes.Current;
								XmlAttribute woeAttU = att.OwnerDocument.CreateAttribute("UseIn");
								att.Attributes.Append(woeAttU);
								att.Attributes["UseIn"].Value = "WorkWithAndExport";
							}
						}
						finally
						{
							// The as-cast disposes the enumerator only when it implements
							// IDisposable, so list types whose enumerators don't implement it
							// still work.
							IDisposable disposable = enumAttributes as IDisposable;
							if (disposable != null) disposable.Dispose();
						}
					}

					IEnumerator enumUIAttribute = rep.SelectNodes("reportAttribute").GetEnumerator();
					try
					{
						while (enumUIAttribute.MoveNext())
						{
							XmlElement uiRepAtt = (XmlElement)enumUIAttribute.Current;
							//Determine if the report attribute exists as attribute
							bool exists = false;

							// The attributes are queried again for each report attribute, so nodes
							// appended by earlier iterations are included.
							IEnumerator enumAttributesFor = rep.ParentNode.SelectNodes("attributes/attribute").GetEnumerator();
							try
							{
								while (enumAttributesFor.MoveNext())
								{
									XmlNode mReportAttr = (XmlNode)enumAttributesFor.Current;
									// Only attributes marked with noSkip take part in matching.
									if (mReportAttr.Attributes["noSkip"] == null)
									{
										continue;
									}
									// There is no break, so every marked attribute whose resolved
									// name matches is set to All, not just the first one.
									if (this.GetAttributeName(uiRepAtt.Attributes["name"].Value) == GetK2BTrnAttributeName(mReportAttr.Attributes["attribute"].Value, currentModel))
									{
										mReportAttr.Attributes["UseIn"].Value = "All";
										exists = true;
									}
								}
							}
							finally
							{
								IDisposable disposable = enumAttributesFor as IDisposable;
								if (disposable != null) disposable.Dispose();
							}

							// An unmatched report column becomes a new attribute used only in the
							// report. For example, a name and description copied from
							// reportAttribute yield attribute="name", description="…",
							// UseIn="Report". ConvertNode then processes the new node.
							if (!exists)
							{
								XmlElement attNode = rep.OwnerDocument.CreateElement("attribute");
								rep.ParentNode["attributes"].AppendChild(attNode);
								XmlAttribute attName = attNode.OwnerDocument.CreateAttribute("attribute");
								attName.Value = uiRepAtt.Attributes["name"].Value;
								XmlAttribute attDesc = attNode.OwnerDocument.CreateAttribute("description");
								attDesc.Value = uiRepAtt.Attributes["description"].Value;
								XmlAttribute attUseIn = attNode.OwnerDocument.CreateAttribute("UseIn");
								attUseIn.Value = "Report";
								attNode.Attributes.Append(attUseIn);
								attNode.Attributes.Append(attName);
								attNode.Attributes.Append(attDesc);
								this.ConvertNode(attNode, "attribute", ObjClass.Attribute);
							}
						}
					}
					finally
					{
						IDisposable disposable = enumUIAttribute as IDisposable;
						if (disposable != null) disposable.Dispose();
					}
				}
			}
			finally
			{
				IDisposable disposable = enumReports as IDisposable;
				if (disposable != null) disposable.Dispose();
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertEventsAndSubs(XmlDocument instanceFile)
		{
			IEnumerator enumEvents = default(IEnumerator);
			// The query below selects eventOrSub elements, so the //event nodes are passed to
			// ConvertNodeType with that name first.
			ConvertNodeType(instanceFile.DocumentElement, "//event", "eventOrSub");
			enumEvents = instanceFile.DocumentElement.SelectNodes("//eventOrSub").GetEnumerator();
			try
			{
				while (enumEvents.MoveNext())
				{
					XmlElement evt = (XmlElement)enumEvents.Current;
					if (evt.Attributes["type"].Value == "Subroutine")
					{
						evt.Attributes["type"].Value = "Sub";
						// Only subroutine names wrapped in single quotes are stripped. For
						// example, 'Refresh' has length 9, so Substring(1, 7) gives Refresh.
						if (evt.Attributes["name"].Value.EndsWith("'") && evt.Attributes["name"].Value.StartsWith("'"))
						{
							evt.Attributes["name"].Value = evt.Attributes["name"].Value.Substring(1, evt.Attributes["name"].Value.Length - 2);
						}
					}
                    else if (evt.Attributes["name"].Value == "NewControl.Click")
                    {
                        // This goes the other way from the subroutine case: the event gets a
                        // quoted name, 'DoInsert'.
                        evt.Attributes["name"].Value = @"'DoInsert'";
                    }
				}
			}
			finally
			{
				IDisposable disposable = enumEvents as IDisposable;
				if (disposable != null) disposable.Dispose();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalPreInstanceValidation(XmlDocument instanceFile)
		{
			// The same check runs in turn on variables, filter attributes and every attribute
			// element anywhere in the document.
			ValidateDomainProperty(instanceFile.DocumentElement, "//variables/variable");
			ValidateDomainProperty(instanceFile.DocumentElement, "//filterAttribute");
			ValidateDomainProperty(instanceFile.DocumentElement, "//attribute");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GlobalReplacement(XmlDocument instanceFile)
		{
			// The order is fixed. ConvertEventsAndSubs follows ConvertReportAttributes, and
			// condition flattening comes last of all.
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
			ReplaceUDPCondition(instanceFile);
			AddEntityManager(instanceFile);
			ConverParameters(instanceFile);
			RemoveLinesInAllConditions(instanceFile);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RemoveLinesInAllConditions(XmlDocument instanceFile)
		{
			IEnumerator nodesEnum = instanceFile.SelectNodes("//condition").GetEnumerator();
			try
			{
				while (nodesEnum.MoveNext())
				{
					XmlNode node = (XmlNode)nodesEnum.Current;
					// Conditions without a value attribute are left alone.
					if (node.Attributes["value"] == null)
						continue;
					// Only CRLF pairs become a space, so "A = 1\r\nand B" becomes "A = 1 and B". A
					// lone \n or \r stays as it is.
					node.Attributes["value"].Value = node.Attributes["value"].Value.Replace("\r\n", " ");
				}
			}
			finally
			{
				IDisposable disposable = nodesEnum as IDisposable;
				if (disposable != null) disposable.Dispose();
			}
		}
    }
}
