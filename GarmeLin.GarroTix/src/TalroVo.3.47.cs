/*
 * Rewrites a pattern instance XML document in place, renaming parameters, reshaping variable
 * definitions and converting standard actions, with name lookups against the shared currentModel.
 * ChangeVariableDefinition drives the variable work: it renames and trims attributes through
 * helpers, sorts each variable by its SDT value into one of several type kinds, then fills empty
 * basedOn values from model attributes and strips spaces from names. It also records
 * domain-converted type names in the shared sdtConvertedToDomain collection.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Summary description for TalroVo.
	/// </summary>
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			foreach(XmlNode parameter in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				// Only names starting with "TrnMode." change, for example "TrnMode.Insert" becomes
				// "K2BTrnMode.Insert"; Replace rewrites every "TrnMode" in the name, not just the
				// prefix.
				if(parameter.Attributes["name"].Value.StartsWith("TrnMode."))
				{
					parameter.Attributes["name"].Value = parameter.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach(XmlNode parameter in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				if(!String.IsNullOrEmpty(parameter.Attributes["name"].Value))
				{
					continue;
				}
				// An empty name is replaced by the two-character literal of two single quotes, so
				// no parameter is left with an empty name.
				parameter.Attributes["name"].Value = "''";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			XmlElement documentElement = instanceFile.DocumentElement;
			// Order matters: domain becomes basedOn before ConvertNamesToGuid reads basedOn, and
			// sdt becomes SDT before SDT is trimmed and read by the loop below.
			RenameAttributes(documentElement, "//variables/variable", "domain", "basedOn");
			RenameAttributes(documentElement, "//variables/variable", "value", "onStartValue");
			ConvertNamesToGuid(documentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttributes(documentElement, "//variables/variable", "sdt", "SDT");
			TrimAttributes(documentElement, "//variables/variable", "name");
			TrimAttributes(documentElement, "//variables/variable", "SDT");

			foreach (XmlNode variable in documentElement.SelectNodes("//variables/variable"))
			{
				XmlElement variableElement = (XmlElement) variable;
				string typeName = variable.Attributes["SDT"].Value;
				// Checks run in a fixed order and the first match wins: local SDT, common-module
				// SDT, domain, business component, then SDT item.
				if (typeName == string.Empty)
					continue;

				// Structured data type in the knowledge base
				if (currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(typeName)) != null)
				{
					ConvertNameToGuid(variableElement, "SDT", ObjClass.SDT);
					SetVariableType(variableElement, "sdt");
					continue;
				}

				// Structured data type of the GeneXus.Common module
				KBObject commonSdt = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", typeName));
				if (commonSdt != null)
				{
					// The module suffix is appended before conversion, so ConvertNameToGuid
					// receives the module-qualified name.
					variable.Attributes["SDT"].Value = typeName + ", GeneXus.Common";
					ConvertNameToGuid(variableElement, "SDT", ObjClass.SDT);
					SetVariableType(variableElement, "sdt");
					continue;
				}

				// Structured data type converted to a domain
				if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(typeName)) != null)
				{
					// The type name moves into basedOn and is recorded as converted; the SDT
					// attribute itself keeps its value.
					variable.Attributes["basedOn"].Value = typeName;
					ConvertNameToGuid(variableElement, "basedOn", ObjClass.Domain);
					sdtConvertedToDomain.Add(typeName);
					continue;
				}

				// Business component
				Transaction transaction = Transaction.Get(currentModel, new QualifiedName(typeName));
				if (transaction != null)
				{
					// A transaction that is not a business component leaves the variable
					// unchanged, and the SDT item checks below are not tried for it.
					if (!transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						continue;
					RenameAttribute(variableElement, "SDT", "transaction");
					ConvertNameToGuid(variableElement, "transaction", ObjClass.Transaction);
					SetVariableType(variableElement, "businessComponent");
					continue;
				}

				// Structured data type item
				string[] typeNameParts = typeName.Split(new char[] { '.' });
				SDT sdt = SDT.Get(currentModel, new QualifiedName(typeNameParts[0]));
				SDT commonItemSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", typeNameParts[0]));
				if (sdt != null)
				{
					RenameAttribute(variableElement, "SDT", "sdtItem");
					SetVariableType(variableElement, "sdtItem");
					continue;
				}
				// A common-module match is used only when no local SDT of that name exists,
				// because the local check returns first.
				if (commonItemSdt != null)
				{
					variable.Attributes["SDT"].Value = typeName + ", GeneXus.Common";
					RenameAttribute(variableElement, "SDT", "sdtItem");
					SetVariableType(variableElement, "sdtItem");
				}
			}
			// This runs after the loop, and it fills only an empty basedOn, so values set by the
			// domain case above are kept.
			FixVariableBasedOnProperty(documentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(documentElement, "//variables/variable", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, String xpath, String property)
		{
			foreach(XmlElement variable in documentElement.SelectNodes(xpath))
			{
				if(variable.Attributes[property] != null)
				{
					if(variable.Attributes[property].Value.EndsWith(" "))
					{
						// Replace drops every space, not only trailing ones; "My Var " becomes
						// "MyVar".
						variable.Attributes[property].Value = variable.Attributes[property].Value.Replace(" ", String.Empty);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, String xpath)
		{
			foreach(XmlElement domainElement in rootElement.SelectNodes(xpath))
			{
				if(domainElement.Attributes["domain"] == null)
				{
					continue;
				}
				if(String.IsNullOrEmpty(domainElement.Attributes["domain"].Value))
				{
					continue;
				}
				// The stored value is turned back into a name with convertGUIDToName before the
				// domain lookup; a domain that is not found aborts the whole import with an
				// exception that names the xpath.
				if(Domain.Get(currentModel, new QualifiedName((string) convertGUIDToName(domainElement.Attributes["domain"].Value))) == null)
				{
					throw new System.ApplicationException("domain " + domainElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, String xpath, String nameAttribute, String basedOnAttribute)
		{
			foreach(XmlElement variableElement in rootElement.SelectNodes(xpath))
			{
				if (variableElement.Attributes[nameAttribute] == null)
					continue;
				if (variableElement.Attributes[basedOnAttribute] == null)
					continue;
				if (!string.IsNullOrEmpty(variableElement.Attributes[basedOnAttribute].Value))
					continue;

				// The name is trimmed before lookup; a variable "CustomerId " with an empty
				// basedOn matches the attribute CustomerId, which is then stored and converted to
				// a GUID.
				string attributeName = variableElement.Attributes[nameAttribute].Value.Trim();
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) == null)
					continue;

				variableElement.Attributes[basedOnAttribute].Value = attributeName;
				ConvertNameToGuid(variableElement, "basedOn", ObjClass.Attribute);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Selection nodes are always converted with false, while view tabs pass true only when
			// their type is "Tabular".
			foreach (XmlNode selectionLevel in instanceFile.DocumentElement.SelectNodes("/instance/level/selection")) {
				ConvertStandardActionPrintAndExcelToModes(selectionLevel, false);
			}
			
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab")) {
				if (node.Attributes["type"].Value == "Tabular")
					ConvertStandardActionPrintAndExcelToModes(node, true);
				else
					ConvertStandardActionPrintAndExcelToModes(node, false);
			}
		}
	}
}
