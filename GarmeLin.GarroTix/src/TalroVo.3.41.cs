/*
 * Rewrites a pattern instance XML document in place so that its parameters, variables, selections
 * and tabs match the form the current knowledge base model expects. Each public method walks the
 * nodes that an XPath query selects and edits their attributes. Several steps resolve names
 * against currentModel and switch on what they find there. ChangeVariableDefinition is the main
 * pipeline: it renames the attributes, classifies each variable's SDT value, and then calls
 * FixVariableBasedOnProperty and DeleteWhiteSpaceAtEndOfVariable on the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Genexus.Common.Helpers;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// Visits every parameter element at any depth; a parameter without a name attribute
			// would throw here.
			IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes(@"//parameter").GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlNode xmlNode = (XmlNode)enumerator.Current;

				// Every "TrnMode" in a matching name is replaced, so "TrnMode.Insert" becomes
				// "K2BTrnMode.Insert". A name already in that form still contains "TrnMode.", so
				// running the method again would give "K2BK2BTrnMode.Insert".
				if (xmlNode.Attributes["name"].Value.Contains("TrnMode."))
					xmlNode.Attributes["name"].Value = xmlNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes(@"//parameter").GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlNode xmlNode = (XmlNode)enumerator.Current;

				// Tests the name attribute, and an empty name becomes the two-character literal
				// ''.
				if (string.IsNullOrEmpty(xmlNode.Attributes["name"].Value))
					xmlNode.Attributes["name"].Value = "''";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			XmlElement documentElement = instanceFile.DocumentElement;

			// The renames run before the lookups because the later steps read "basedOn" and "SDT",
			// which exist only after domain and sdt have been renamed.
			RenameAttributes(documentElement, "//variables/variable", "domain", "basedOn");
			RenameAttributes(documentElement, "//variables/variable", "value", "onStartValue");
			UpdateObjectReferences(documentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttributes(documentElement, "//variables/variable", "sdt", "SDT");
			UpdateAttributeValues(documentElement, "//variables/variable", "name");
			UpdateAttributeValues(documentElement, "//variables/variable", "SDT");

			IEnumerator enumerator = documentElement.SelectNodes(@"//variables/variable").GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlElement xmlElement = (XmlElement)enumerator.Current;

				// Each variable must carry an SDT attribute at this point, or this line throws; an
				// empty value means there is nothing to classify.
				string sdtFullName = xmlElement.Attributes["SDT"].Value;
				if (sdtFullName == string.Empty)
					continue;

				// Both lookups run every time, one unqualified and one in the GeneXus.Common
				// module, so an SDT found directly wins over the common one.
				object sdtObject = currentModel.GetObject(ObjClass.SDT, new QualifiedName(sdtFullName));
				KBObject commonSdtObject = (KBObject)currentModel.GetObject(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtFullName));

				if (sdtObject != null)
				{
					UpdateObjectReference(xmlElement, "SDT", ObjClass.SDT);
					UpdateAttributeValue(xmlElement, "sdt");
				}
				else if (commonSdtObject != null)
				{
					// A name found only in the common module gets the module appended, for example
					// "Address" becomes "Address, GeneXus.Common", before the reference is
					// updated.
					xmlElement.Attributes["SDT"].Value = sdtFullName + ", GeneXus.Common";
					UpdateObjectReference(xmlElement, "SDT", ObjClass.SDT);
					UpdateAttributeValue(xmlElement, "sdt");
				}
				else if (currentModel.GetObject(ObjClass.Domain, new QualifiedName(sdtFullName)) != null)
				{
					// The name was really a domain, so it moves into basedOn and is recorded in
					// sdtConvertedToDomain.
					xmlElement.Attributes["basedOn"].Value = sdtFullName;
					UpdateObjectReference(xmlElement, "basedOn", ObjClass.Domain);
					sdtConvertedToDomain.Add(sdtFullName);
				}
				else
				{
					Transaction transaction = Transaction.Get(currentModel, new QualifiedName(sdtFullName));

					if (transaction != null)
					{
						// Only business-component transactions are converted; a transaction that
						// is not one leaves the SDT attribute as it is.
						if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						{
							RenameAttribute(xmlElement, "SDT", "transaction");
							UpdateObjectReference(xmlElement, "transaction", ObjClass.Transaction);
							UpdateAttributeValue(xmlElement, "businessComponent");
						}
					}
					else
					{
						// the first part of the name is the sdt that holds the item
						string[] sdtFullNameArray = sdtFullName.Split('.');
						// For "Customers.Item", only "Customers" is looked up, and the whole value
						// is kept as the sdtItem.
						SDT sdt = SDT.Get(currentModel, new QualifiedName(sdtFullNameArray[0]));
						SDT commonSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", sdtFullNameArray[0]));

						if (sdt != null)
						{
							RenameAttribute(xmlElement, "SDT", "sdtItem");
							UpdateAttributeValue(xmlElement, "sdtItem");
						}
						else if (commonSdt != null)
						{
							xmlElement.Attributes["SDT"].Value = sdtFullName + ", GeneXus.Common";
							RenameAttribute(xmlElement, "SDT", "sdtItem");
							UpdateAttributeValue(xmlElement, "sdtItem");
						}
					}
				}
			}

			// Runs after the loop, so variables that have just received a domain in basedOn are no
			// longer empty and are skipped.
			FixVariableBasedOnProperty(documentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(documentElement, "//variables/variable", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			XmlNodeList xmlNodeLists = documentElement.SelectNodes(xpath);

			IEnumerator enumerator = xmlNodeLists.GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlElement xmlElement = (XmlElement)enumerator.Current;

				if (xmlElement.Attributes[property] != null)
				{
					// Only values ending in a space are changed, but then every space is removed,
					// so "My Var " becomes "MyVar".
					if (xmlElement.Attributes[property].Value.EndsWith(" "))
						xmlElement.Attributes[property].Value = xmlElement.Attributes[property].Value.Replace(" ", string.Empty);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			XmlNodeList xmlNodeLists = rootElement.SelectNodes(xpath);
			IEnumerator enumerator = xmlNodeLists.GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlElement xmlElement = (XmlElement)enumerator.Current;

				// Elements without a domain, or with an empty one, are accepted; only a name that,
				// after ConvertStandardDomains, matches no domain stops the import.
				if (xmlElement.Attributes["domain"] == null)
					continue;

				string domain = xmlElement.Attributes["domain"].Value;
				if (string.IsNullOrEmpty(domain))
					continue;

				if (Domain.Get(currentModel, new QualifiedName(ConvertStandardDomains(domain))) == null)
				{
					throw new ApplicationException(string.Concat("domain ", domain, " does not exist in knowledge base. OldInstanceXPath =", xpath));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			XmlNodeList xmlNodeLists = rootElement.SelectNodes(xpath);

			IEnumerator enumerator = xmlNodeLists.GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlElement xmlElement = (XmlElement)enumerator.Current;

				if (xmlElement.Attributes[nameAttribute] == null || xmlElement.Attributes[basedOnAttribute] == null)
					continue;

				// Only an existing but empty basedOn is filled in; if the trimmed variable name
				// matches an attribute in the model, that attribute becomes its base.
				if (!string.IsNullOrEmpty(xmlElement.Attributes[basedOnAttribute].Value))
					continue;

				string attributeName = xmlElement.Attributes[nameAttribute].Value.Trim();
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) != null)
				{
					xmlElement.Attributes[basedOnAttribute].Value = attributeName;
					UpdateObjectReference(xmlElement, "basedOn", ObjClass.Attribute);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Selections are always handled with the flag false, and tabs pass true only when
			// their type attribute is "Tabular"; a tab without that attribute would throw.
			IEnumerator enumerator2 = instanceFile.DocumentElement.SelectNodes(@"/instance/level/selection").GetEnumerator();
			while (enumerator2.MoveNext())
			{
				XmlNode instanceXnode = (XmlNode)enumerator2.Current;

				ConvertStandardActionPrintAndExcelToModes(instanceXnode, false);
			}

			IEnumerator enumerator = instanceFile.DocumentElement.SelectNodes(@"/instance/level/view/tabs/tab").GetEnumerator();
			while (enumerator.MoveNext())
			{
				XmlNode xmlNode = (XmlNode)enumerator.Current;

				if (xmlNode.Attributes["type"].Value == "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(xmlNode, true);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(xmlNode, false);
				}
			}
		}
	}
}
