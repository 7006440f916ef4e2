/*
 * Rewrites an imported pattern instance XML document in place so its parameters and variable
 * definitions take the form the current model expects. Each method selects nodes by XPath, then
 * renames or rewrites their attributes. Name lookups in currentModel decide whether a variable's
 * type is an SDT, a domain, a business component transaction or an SDT item.
 * ChangeVariableDefinition renames domain to basedOn and sdt to SDT before its loop, which then
 * reads SDT and writes basedOn. Values it turns into domains are added to the shared
 * sdtConvertedToDomain collection.
 */
using System.Xml;
using Jalnora.Genexus.Common.Objects;
using System.Runtime.CompilerServices;
using System;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				// The check needs the trailing dot, but Replace rewrites every "TrnMode" in the
				// name, so "TrnMode.Insert" becomes "K2BTrnMode.Insert".
				if (node.Attributes["name"].Value.Contains("TrnMode."))
				{
					node.Attributes["name"].Value = node.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				if (string.IsNullOrEmpty(node.Attributes["name"].Value))
				{
					// An empty or missing-value name becomes the two-character literal '' rather
					// than staying blank.
					node.Attributes["name"].Value = "''";
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			ConvertObjectNameAttribute(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			NormalizeAttribute(instanceFile.DocumentElement, "//variables/variable", "name");
			NormalizeAttribute(instanceFile.DocumentElement, "//variables/variable", "SDT");
			// Checks run in a fixed priority: model SDT, then GeneXus.Common SDT, then domain,
			// then transaction, then dotted SDT item. The first match ends the iteration through
			// continue.
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				string value = node.Attributes["SDT"].Value;

				if (value == string.Empty)
				{
					continue;
				}

				var sdtInCurrentModel = currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName(value));
				var StandardSdt = currentModel.GetObjectByName(ObjClass.SDT, new QualifiedName("GeneXus.Common", value));

				if (sdtInCurrentModel != null)
				{
					ConvertObjectNameAttribute((XmlElement)node, "SDT", ObjClass.SDT);
					SetVariableKind((XmlElement)node, "sdt");
					continue;
				}

				if (StandardSdt != null)
				{
					// The module is appended before conversion, so "Messages" is stored as
					// "Messages, GeneXus.Common".
					node.Attributes["SDT"].Value = value + ", GeneXus.Common";
					ConvertObjectNameAttribute((XmlElement)node, "SDT", ObjClass.SDT);
					SetVariableKind((XmlElement)node, "sdt");
					continue;
				}

				if (currentModel.GetObjectByName(ObjClass.Domain, new QualifiedName(value)) != null)
				{
					// The type name moves into basedOn because it named a domain, not an SDT.
					node.Attributes["basedOn"].Value = value;
					ConvertObjectNameAttribute((XmlElement)node, "basedOn", ObjClass.Domain);
					sdtConvertedToDomain.Add(value);
					continue;
				}

				Transaction tmp = Transaction.Get(currentModel, new QualifiedName(value));
				if (tmp != null)
				{
					// Only transactions flagged as business components are rewritten. Any other
					// transaction still skips the SDT item checks below.
					if (tmp.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
					{
						RenameAttribute((XmlElement)node, "SDT", "transaction");
						ConvertObjectNameAttribute((XmlElement)node, "transaction", ObjClass.Transaction);
						SetVariableKind((XmlElement)node, "businessComponent");
					}
					continue;
				}

				// Only the part before the first dot is looked up, so "Customers.Item" is found
				// through "Customers". The full value is kept when the attribute becomes sdtItem.
				string[] definedType = value.Split('.');

				SDT obj = SDT.Get(currentModel, new QualifiedName(definedType[0])),
					obj2 = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", definedType[0]));
				if (obj != null)
				{
					RenameAttribute((XmlElement)node, "SDT", "sdtItem");
					SetVariableKind((XmlElement)node, "sdtItem");
				}
				else if (obj2 != null)
				{
					node.Attributes["SDT"].Value = value + ", GeneXus.Common";
					RenameAttribute((XmlElement)node, "SDT", "sdtItem");
					SetVariableKind((XmlElement)node, "sdtItem");
				}
			}
			// Runs after the loop, so only variables whose basedOn is still empty are matched to a
			// same-named model attribute.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				if (node.Attributes[property] != null && node.Attributes[property].Value.EndsWith(" "))
				{
					// Replace strips every space, not just the trailing one, so "Cust Name "
					// becomes "CustName".
					node.Attributes[property].Value = node.Attributes[property].Value.Replace(" ", string.Empty);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement node in rootElement.SelectNodes(xpath))
			{
				if (node.Attributes["domain"] == null)
					continue;

				if (string.IsNullOrEmpty(node.Attributes["domain"].Value))
					continue;
				
				// The domain name is reduced through GetDomainName before lookup. A missing or
				// empty domain attribute is skipped, but an unknown domain stops the whole import.
				if (Domain.Get(currentModel, new QualifiedName(GetDomainName(node.Attributes["domain"].Value))) == null)
				{
					throw new ApplicationException("domain " + node.Attributes["domain"].Value +
						" does not exist in knowledge base. OldInstanceXPath =" + xpath);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement node in rootElement.SelectNodes(xpath))
			{
				if (node.Attributes[nameAttribute] == null)
					continue;

				if (node.Attributes[basedOnAttribute] == null)
					continue;

				if (!string.IsNullOrEmpty(node.Attributes[basedOnAttribute].Value))
					continue;

				// Trailing spaces are trimmed before the lookup and again when copied, so the name
				// "CustomerId " resolves to and stores "CustomerId".
				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes[nameAttribute].Value.TrimEnd()) != null)
				{
					node.Attributes[basedOnAttribute].Value = node.Attributes[nameAttribute].Value.TrimEnd();
					ConvertObjectNameAttribute(node, "basedOn", ObjClass.Attribute);
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			foreach (XmlNode selection in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(selection, false);
			}
			foreach (XmlNode tab in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// Only tabs whose type is "Tabular" get true. Top-level selections always get
				// false.
				if (tab.Attributes["type"].Value == "Tabular")
				{
					ConvertStandardActionPrintAndExcelToModes(tab, true);
				}
				else
				{
					ConvertStandardActionPrintAndExcelToModes(tab, false);
				}
			}
		}
	}
}
