/*
 * Rewrites a pattern instance XML document in place before import, so that parameter names and
 * variable definitions match the objects in the current knowledge base model.
 * ChangeVariableDefinition runs a fixed sequence: it renames attributes, then classifies each
 * variable's SDT value by looking it up in currentModel as an SDT, a GeneXus.Common SDT, a domain,
 * a business component transaction or an SDT level, then fills empty basedOn values and trims
 * names. Variables found to be domains are recorded in the shared sdtConvertedToDomain collection.
 * Print and Excel action conversion is applied to each selection node and each view tab.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// This class contains the methods that work with the xml definition, to change the instances of the 
	/// pattern importer, to enhance the way that the importer work
	/// </summary>
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Every parameter node is expected to have a name attribute. Names starting with
		/// "TrnMode." have each "TrnMode" replaced, so "TrnMode.Insert" becomes
		/// "K2BTrnMode.Insert".
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			foreach (XmlNode node in instanceFile.SelectNodes("//parameter"))
			{
				if (node.Attributes["name"].Value.StartsWith("TrnMode."))
				{
					node.Attributes["name"].Value = node.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}

		/// <summary>
		/// Any parameter whose name is empty is given the literal two single quotes as its name.
		/// </summary>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{

			foreach (XmlNode node in instanceFile.SelectNodes("//parameter"))
			{
				if (string.IsNullOrEmpty(node.Attributes["name"].Value))
				{
					node.Attributes["name"].Value = "''";
				}
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// These renames must run first, because the loop below reads "SDT" and "basedOn" under
			// their new names.
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

			CreateBasedOnAttribute(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);

			AdaptAttributeValues(instanceFile.DocumentElement, "//variables/variable", "name");
			AdaptAttributeValues(instanceFile.DocumentElement, "//variables/variable", "SDT");

			//make the necessary changes in variables
			IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes("//variables/variable").GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlElement node = (XmlElement)enumerator.Current;

				// Every variable is expected to have an SDT attribute after the rename above;
				// variables with an empty value are left as they are.
				string sdtName = node.Attributes["SDT"].Value;
				if (sdtName != string.Empty)
				{
					// The unqualified lookup is tried before the GeneXus.Common one, so a local
					// SDT takes precedence over the common module's SDT of the same name.
					KBObject sdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(sdtName));
					KBObject sdtG = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));
					if (sdt != null)
					{
						CreateBasedOnAttribute(node, "SDT", ObjClass.SDT);
						DeleteAttribute(node, "sdt");
					}
					else if (sdtG != null)
					{
						// Qualifies the value with its module, so "Messages" becomes "Messages,
						// GeneXus.Common".
						node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
						CreateBasedOnAttribute(node, "SDT", ObjClass.SDT);
						DeleteAttribute(node, "sdt");
					}
					else if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(sdtName)) != null)
					{
						// The basedOn attribute must already exist here; the name is recorded so
						// later steps know this SDT reference turned out to be a domain.
						node.Attributes["basedOn"].Value = sdtName;
						CreateBasedOnAttribute(node, "basedOn", ObjClass.Domain);
						sdtConvertedToDomain.Add(sdtName);
					}
					else
					{
						Transaction transaction = Transaction.Get(currentModel, new QualifiedName(sdtName));
						if (transaction != null)
						{
							// Only business component transactions are converted; other
							// transactions leave the node unchanged.
							if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
							{
								RenameAttribute(node, "SDT", "transaction");
								CreateBasedOnAttribute(node, "transaction", ObjClass.Transaction);
								DeleteAttribute(node, "businessComponent");
							}
						}
						else
						{
							// If it's a Struct\SDT Level, set the sdtItem.
							string[] sdtQualifiedName = sdtName.Split('.');
							// Only the first dot-separated segment is looked up, so
							// "Customer.Item" checks for an SDT named "Customer".
							object sdtLevel = SDT.Get(currentModel, new QualifiedName(sdtQualifiedName[0]));
							SDT sdtLevelG = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtQualifiedName[0]));
							if (sdtLevel != null)
							{
								RenameAttribute(node, "SDT", "sdtItem");
								DeleteAttribute(node, "sdtItem");
							}
							else if (sdtLevelG != null)
							{
								node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
								RenameAttribute(node, "SDT", "sdtItem");
								DeleteAttribute(node, "sdtItem");
							}
						}
					}
				}
			}

			// Runs after the loop so that variables still without a basedOn value can take it from
			// an attribute matching their name.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

			// Trimming runs last, after every lookup that reads the name.
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		/// <summary>
		/// Deletes the white space and the end of a variable because in the variable editor this causes a exception when the variable is updated
		/// </summary>
		/// <param name="documentElement"></param>
		/// <param name="xpath"></param>
		/// <param name="property"></param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			// Once a value ends with a space, all spaces are removed, not only the trailing ones:
			// "Cust Name " becomes "CustName". GetAttribute returns an empty string for a missing
			// attribute, so such elements fail the EndsWith test and are skipped.
			foreach (XmlElement element in documentElement.SelectNodes(xpath))
			{
				if (element.GetAttribute(property) != null)
				{
					if (element.GetAttribute(property).EndsWith(" "))
					{
						element.SetAttribute(property, element.GetAttribute(property).Replace(" ", string.Empty));
					}
				}
			}
		}

		/// <summary>
		/// If an expecified Domain doesn't exists in the knowledge base, an exception is thrown.
		/// </summary>
		/// <param name="rootElement"></param>
		/// <param name="xpath"></param>
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			// The domain value goes through AdaptSdtName before the lookup, but the exception
			// message reports the raw value and the xpath. Elements with an empty or missing
			// domain are skipped.
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				if (element.GetAttribute("domain") != null)
				{
					if (!string.IsNullOrEmpty(element.GetAttribute("domain")))
					{
						if (Domain.Get(currentModel, new QualifiedName(AdaptSdtName(element.GetAttribute("domain")))) == null)
						{
							throw new ApplicationException("domain " + element.GetAttribute("domain") + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
						}
					}
				}
			}
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			// Elements lacking either the name or the basedOn attribute are skipped. Only an empty
			// basedOn is filled in, and only when an attribute exists under the adapted variable
			// name; that adapted name becomes the new basedOn value.
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				if (element.Attributes[nameAttribute] != null)
				{
					if (element.Attributes[basedOnAttribute] != null)
					{
						if (string.IsNullOrEmpty(element.Attributes[basedOnAttribute].Value))
						{
							if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, AttributeAdaptor.AdaptAttributeName(element.Attributes[nameAttribute].Value)) != null)
							{
								string basedOnValue = AttributeAdaptor.AdaptAttributeName(element.Attributes[nameAttribute].Value);
								element.Attributes[basedOnAttribute].Value = basedOnValue;
								CreateBasedOnAttribute(element, "basedOn", ObjClass.Attribute);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// ConvertStandardActionPrintAndExcelToModes
		/// </summary>
		/// <param name="instanceFile"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Selection nodes directly under a top-level level are always converted with the flag
			// set to false.
			foreach (XmlNode selectionNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(selectionNode, false);
			}

			// A tab gets the flag true only when its type is exactly "Tabular", compared
			// case-sensitively, so "tabular" goes through the form branch.
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// Tab has two child: form or tabular.
				if (string.Equals(node.Attributes["type"].Value, "Tabular"))
					ConvertStandardActionPrintAndExcelToModes(node, true);
				else
					ConvertStandardActionPrintAndExcelToModes(node, false);
			}
		}
	}
}
