/*
 * Rewrites a pattern instance XML document in place so that its parameters and variables match
 * another pattern's format, checking names against the object model held in currentModel. The
 * parameter methods rename TrnMode-prefixed names and turn empty names into a quoted empty string.
 * ChangeVariableDefinition renames and references variable attributes, then resolves each SDT
 * value against the model in a fixed order: SDT, SDT in GeneXus.Common, domain, business component
 * transaction, SDT item. Afterwards it fills empty basedOn values from matching attributes and
 * strips spaces from names.
 */
using System;
using System.Linq;
using Artech.Common.Diagnostics;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Common.Helpers.XmlWrappers;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Collections;
using Artech.Common;
using Artech.Architecture.Common.Entities;
using Artech.Common.Helpers.Types;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers.Strings;
using Artech.Packages.Patterns;
using Artech.Common.Framework.UI;
using Artech.Common.Properties;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.WebPanelBuilder.ContentHandler;
using Jalnora.SELDAZO.Common.Patterns.Commands;
using Jalnora.SELDAZO.Common.Patterns.Helpers;
using Jalnora.SELDAZO.WebPanelBuilder.Contracts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Contracts;
using Jalnora.SELDAZO.Common.Patterns.Entities;
using Artech.Common.Helpers.IO;
using GarmeLin.K2B.Common.Contracts.Commands;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Collections;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{   
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{   

			XmlNode documentRoot = instanceFile; 
			// The XPath selects every parameter element at any depth, and each of them must carry
			// a name attribute.
			foreach (XmlNode parameterNode in documentRoot.SelectNodes("//parameter"))
			{
				//Only parameters that refer to TrnMode members are renamed
				if (parameterNode.Attributes["name"].Value.StartsWith("TrnMode."))
				{
					// Replace changes every occurrence, so "TrnMode.Insert" becomes
					// "K2BTrnMode.Insert".
					parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}  
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{   

			XmlNode documentRoot = instanceFile; 
			foreach (XmlNode parameterNode in documentRoot.SelectNodes("//parameter"))
			{
				// An empty name becomes the two-character literal '' so that the custom pattern
				// receives an empty string expression.
				if (string.IsNullOrEmpty(parameterNode.Attributes["name"].Value.ToString()))
				{
					//change empty parameter with empty string parameter for Custom Patterns
					parameterNode.Attributes["name"].Value = "''";
					continue;
				}
			}  
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{   
			XmlElement documentRoot = instanceFile.DocumentElement;

			// The order matters: domain and sdt must be renamed to basedOn and SDT before those
			// new names are referenced, replaced or read in the loop below.
			RenameAttribute(documentRoot, "//variables/variable", "domain", "basedOn");
			RenameAttribute(documentRoot, "//variables/variable", "value", "onStartValue");
			ReferenceAttributes(documentRoot, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttribute(documentRoot, "//variables/variable", "sdt", "SDT");
			ReplaceAttribute(documentRoot, "//variables/variable", "name");
			ReplaceAttribute(documentRoot, "//variables/variable", "SDT");

			foreach (XmlNode variableNode in documentRoot.SelectNodes("//variables/variable"))
			{
				XmlElement variableElement = (XmlElement)variableNode;
				// Every variable needs an SDT attribute by this point.
				string sdtName = variableNode.Attributes["SDT"].Value;
				// Variables with no SDT type are left as they are.
				if (sdtName == string.Empty)
				{
					continue;
				}

				// Both lookups run up front: first the unqualified name, then the same name inside
				// the GeneXus.Common namespace. The unqualified match wins.
				object sdtInKB = currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName(sdtName));
				KBObject commonSdtInKB = currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName)) as KBObject;
				if (sdtInKB != null)
				{
					//It exists
					ReferenceAttribute(variableElement, "SDT", ObjClass.SDT);
					SetVariableType(variableElement, "sdt");
				}
				else if (commonSdtInKB != null)
				{
					//It exists in the GeneXus.Common namespace
					variableNode.Attributes["SDT"].Value = String.Concat(sdtName, ", GeneXus.Common");
					// The SDT value now carries the namespace suffix, so "Messages" becomes
					// "Messages, GeneXus.Common" before it is referenced.
					ReferenceAttribute(variableElement, "SDT", ObjClass.SDT);
					SetVariableType(variableElement, "sdt");
				}
				else if (currentModel.GetObjectByName(ObjClass.Domain, new QualifiedName(sdtName)) != null)
				{
					//Domain
					variableNode.Attributes["basedOn"].Value = sdtName;
					// The SDT attribute keeps its value. The name is also recorded in
					// sdtConvertedToDomain.
					ReferenceAttribute(variableElement, "basedOn", ObjClass.Domain);
					sdtConvertedToDomain.Add(sdtName);
				}
				else
				{
					// The transaction lookup runs only when the name matched neither an SDT nor a
					// domain.
					Transaction transaction = Transaction.Get(currentModel, new QualifiedName(sdtName));
					if (transaction != null)
					{
						//Business component
						if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						{
							// Only business component transactions are converted. Any other
							// transaction leaves the variable unchanged.
							RenameAttribute(variableElement, "SDT", "transaction");
							ReferenceAttribute(variableElement, "transaction", ObjClass.Transaction);
							SetVariableType(variableElement, "businessComponent");
						}
					}
					else
					{
						//SDT item
						string[] nameParts = sdtName.Split('.');
						// For a dotted name such as "Order.Item", only "Order" is looked up as an
						// SDT. If neither lookup finds it, the variable is left unchanged.
						SDT sdtOfItem = SDT.Get(currentModel, new QualifiedName(nameParts[0]));
						SDT commonSdtOfItem = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", nameParts[0]));
						if (sdtOfItem != null)
						{
							RenameAttribute(variableElement, "SDT", "sdtItem");
							SetVariableType(variableElement, "sdtItem");
						}
						else if (commonSdtOfItem != null)
						{
							// The full item name gets the same namespace suffix, for example
							// "Order.Item, GeneXus.Common".
							variableNode.Attributes["SDT"].Value = String.Concat(sdtName, ", GeneXus.Common");
							RenameAttribute(variableElement, "SDT", "sdtItem");
							SetVariableType(variableElement, "sdtItem");
						}
					}
				}
			}
			// This runs after the loop, so basedOn values set by the domain branch are kept and
			// only empty ones get filled.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}
		
		[MethodImpl( MethodImplOptions.NoInlining )]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{   

			foreach(XmlElement element in documentElement.SelectNodes(xpath))
			{
				// Replace removes every space, not just trailing ones, so "My Var " becomes
				// "MyVar".
				if(element.Attributes[property] != null && element.Attributes[property].Value.EndsWith(" "))
				{
					element.Attributes[property].Value = element.Attributes[property].Value.Replace(" ", string.Empty);
				}
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{   
			foreach (XmlElement targetElement in rootElement.SelectNodes(xpath))
			{
				// Elements with a missing or empty domain are skipped.
				if (targetElement.Attributes["domain"] == null || string.IsNullOrEmpty(targetElement.Attributes["domain"].Value))
				{
					continue;
				}

				// The domain name goes through GetNewAttributeName before the lookup. The first
				// domain that cannot be found stops the whole run with an exception.
				if(Domain.Get(currentModel, new QualifiedName(GetNewAttributeName(targetElement.Attributes["domain"].Value))) == null)
				{
					throw new ApplicationException("domain " + targetElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
				}
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{   
			foreach (XmlElement variableElement in rootElement.SelectNodes(xpath))
			{
				// A variable is considered only when it has both the name and the basedOn
				// attribute.
				if(variableElement.Attributes[nameAttribute] == null || variableElement.Attributes[basedOnAttribute] == null)
				{
					continue;
				}

				// A basedOn value that is already set is never overwritten.
				if (!string.IsNullOrEmpty(variableElement.Attributes[basedOnAttribute].Value))
				{
					continue;
				}

				// If a variable named CustomerId has an empty basedOn and an attribute named
				// CustomerId exists, basedOn becomes "CustomerId" and is referenced as an
				// attribute.
				if(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, variableElement.Attributes[nameAttribute].Value.ToString()) != null)
				{
					variableElement.Attributes[basedOnAttribute].Value = variableElement.Attributes[nameAttribute].Value.ToString();
					ReferenceAttribute(variableElement, "basedOn", ObjClass.Attribute);
				}
			}
		}

		[MethodImpl( MethodImplOptions.NoInlining )]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{   
			//WorkWith variation
			XmlNode documentRoot = instanceFile; 
			// WorkWith selection nodes are always converted with false.
			foreach (XmlNode node in documentRoot.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(node, false);
			}

			//WebPanel variation
			foreach (XmlNode node in documentRoot.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// The tab must have a type attribute. The check is case-sensitive, and only types
				// containing "Tabular" pass true.
				if(node.Attributes["type"].Value.Contains("Tabular"))
				{
					ConvertStandardActionPrintAndExcelToModes(node, true);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(node, false);
				}
			}
		}
	}
}
