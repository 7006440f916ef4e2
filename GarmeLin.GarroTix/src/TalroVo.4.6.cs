/*
 * Migrates a pattern instance XML document in place by rewriting parameter names and variable
 * definitions, resolving names against currentModel. ChangeVariableDefinition renames and ensures
 * attributes first, then classifies each variable's SDT value as a local or GeneXus.Common SDT, a
 * domain, a business-component transaction, or an SDT item. It then fills empty basedOn values
 * from matching attributes and strips spaces from names. Names found to be domains pile up in
 * sdtConvertedToDomain, a field shared across calls. ConvertStandardActionPrintAndExcelToModes
 * walks selections and tabs, and only Tabular tabs get the true flag.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using System.Xml;
using Artech.Common.Framework.Commands;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.EditorsFactories;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Tools;
using Artech.Packages.Patterns;
using Artech.Architecture.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers.XML;
using Artech.Common.Helpers.IO;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			foreach(XmlNode node in  instanceFile.SelectNodes("//parameter"))
			{
				// Only names with the TrnMode. prefix change, but Replace rewrites every TrnMode
				// in the name, so TrnMode.Insert becomes K2BTrnMode.Insert.
				if (node.Attributes.GetNamedItem("name").Value.StartsWith("TrnMode."))
				{
					node.Attributes.GetNamedItem("name").Value = node.Attributes.GetNamedItem("name").Value.Replace("TrnMode", "K2BTrnMode");
				}

			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			//replace empty value parameters with empty string
			foreach (XmlNode node in instanceFile.SelectNodes("//parameter"))
			{
				// Both empty and whitespace-only names match, so "" and "  " alike become two
				// single quotes, a quoted empty literal.
				if (string.IsNullOrWhiteSpace(node.Attributes.GetNamedItem("name").Value))
				{
					node.Attributes.GetNamedItem("name").Value = "''";
				}
			}
		}

		/// <summary>
		/// Only grows, and each call appends again, so a name can appear more than once.
		/// </summary>
		List<string> sdtConvertedToDomain = new List<string>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{

			// domain must become basedOn before ConvertNamesToReferences reads basedOn below.
			RenameAttributes(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");

			RenameAttributes(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");

			ConvertNamesToReferences(instanceFile.DocumentElement, "//variables/variable", "basedOn", Genexus.Common.ObjClass.Domain);

			RenameAttributes(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");

			// The loop below reads name and SDT through GetNamedItem, so both attributes are
			// ensured before it.
			EnsureAttribute(instanceFile.DocumentElement, "//variables/variable", "name");

			EnsureAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				string[] schemaVariableSplit;

				string sdtName = (string)node.Attributes.GetNamedItem("SDT").Value;
				// An empty SDT marks a plain variable, which the loop leaves untouched.
				if (sdtName == string.Empty)
				{
					continue;
				}

				// Both the unqualified name and the GeneXus.Common module are looked up, and a
				// local SDT wins over the module one.
				KBObject sdtObj = currentModel.GetObjectByType(Genexus.Common.ObjClass.SDT, new QualifiedName(sdtName));
				KBObject sdtObjGX = (KBObject)currentModel.GetObjectByType(Genexus.Common.ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));
				if (sdtObj != null)
				{
					ConvertNameToReference((XmlElement)node, "SDT", Genexus.Common.ObjClass.SDT);
					DeleteAttribute((XmlElement)node, "sdt");
				}
				else if (sdtObjGX != null)
				{
					// The module qualifier is appended, giving "Name, GeneXus.Common", before the
					// value becomes a reference.
					node.Attributes.GetNamedItem("SDT").Value = sdtName + ", GeneXus.Common";
					ConvertNameToReference((XmlElement)node, "SDT", Genexus.Common.ObjClass.SDT);
					DeleteAttribute((XmlElement)node, "sdt");
				}
				else if (currentModel.GetObjectByType(Genexus.Common.ObjClass.Domain, new QualifiedName(sdtName)) != null)
				{
					// The SDT value is really a domain, so it moves into basedOn while the SDT
					// attribute stays in place.
					node.Attributes.GetNamedItem("basedOn").Value = sdtName;
					ConvertNameToReference((XmlElement)node, "basedOn", Genexus.Common.ObjClass.Domain);
					sdtConvertedToDomain.Add(sdtName);
				}
				else
				{
					//check whether it's a BC
					Transaction trnObj = Transaction.Get(currentModel, new QualifiedName(sdtName));
					if (trnObj != null)
					{
						// A transaction that is not a business component leaves the node
						// unchanged.
						if (trnObj.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						{
							MergeAttributes((XmlElement)node, "SDT", "transaction");
							ConvertNameToReference((XmlElement)node, "transaction", Genexus.Common.ObjClass.Transaction);
							DeleteAttribute((XmlElement)node, "businessComponent");
						}
					}
					else
					{
						// An item path such as Order.Line splits so that only its first segment,
						// Order, is looked up as the SDT.
						schemaVariableSplit = sdtName.Split('.');
						SDT itemSdtObj = SDT.Get(currentModel, new QualifiedName(schemaVariableSplit[0]));
						SDT itemSdtObjGX = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", schemaVariableSplit[0]));
						// If neither a local nor a GeneXus.Common SDT matches, the node is left as
						// it was.
						if (itemSdtObj != null)
						{
							MergeAttributes((XmlElement)node, "SDT", "sdtItem");
							DeleteAttribute((XmlElement)node, "sdtItem");
						}
						else if (itemSdtObjGX != null)
						{
							node.Attributes.GetNamedItem("SDT").Value = sdtName + ", GeneXus.Common";
							MergeAttributes((XmlElement)node, "SDT", "sdtItem");
							DeleteAttribute((XmlElement)node, "sdtItem");
						}
					}
				}
			}

			// Runs after the loop, so basedOn values set there are not overwritten by attribute
			// guesses.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement element in documentElement.SelectNodes(xpath))
			{
				if (element.GetAttributeNode(property) != null)
				{
					// The trailing-space check only triggers the change, and Replace then removes
					// every space, so "My Var " becomes "MyVar".
					if (((string)element.GetAttributeNode(property).Value).EndsWith(" "))
					{
						element.GetAttributeNode(property).Value = ((string)element.GetAttributeNode(property).Value).Replace(" ", string.Empty);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				if (element.GetAttributeNode("domain") != null)
				{
					if (string.IsNullOrWhiteSpace((string)element.GetAttributeNode("domain").Value))
					{
						// An empty or whitespace domain is treated as no domain and is not
						// checked.
						continue;
					}

					// The name passed through GetDomainName must exist as a domain, or the whole
					// migration stops with an ApplicationException that names the XPath.
					if (currentModel.GetObjectByType(Genexus.Common.ObjClass.Domain, new QualifiedName((string)GetDomainName((string)element.GetAttributeNode("domain").Value))) == null) 
					{
						throw new ApplicationException("domain " + (string)element.GetAttributeNode("domain").Value +  " does not exist in knowledge base. OldInstanceXPath =" + xpath);
					}
				}				
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement element in rootElement.SelectNodes(xpath))
			{
				if( element.GetAttributeNode(nameAttribute) != null )
				{
					if (element.GetAttributeNode(basedOnAttribute) != null)
					{
						// An existing non-empty basedOn is kept, so only missing links are derived
						// from the variable name.
						if (!string.IsNullOrWhiteSpace((string)element.GetAttributeNode(basedOnAttribute).Value))
						{
							continue;
						}
						KBObject att = currentModel.GetObjectByType(Genexus.Common.ObjClass.Attribute, new QualifiedName(ToAttributeName((string)element.GetAttributeNode(nameAttribute).Value)));
						// basedOn is only filled when an attribute with the converted name exists,
						// and otherwise it stays empty.
						if (att != null)
						{
							element.GetAttributeNode(basedOnAttribute).Value = ToAttributeName((string)element.GetAttributeNode(nameAttribute).Value);
							ConvertNameToReference(element, "basedOn", Genexus.Common.ObjClass.Attribute);
						}
					}
				}
			}

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Selections always get false, and tabs get true only when their type is exactly
			// "Tabular".
			foreach (XmlNode actionNode in instanceFile.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(actionNode, false);
			}
			foreach (XmlNode tabNode in instanceFile.SelectNodes("/instance/level/view/tabs/tab"))
			{
				if ((string)tabNode.Attributes.GetNamedItem("type").Value == "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(tabNode, true);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(tabNode, false);
				}
			}
			
		}


	}
}
