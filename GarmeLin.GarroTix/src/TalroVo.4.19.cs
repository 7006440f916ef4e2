/*
 * Rewrites a pattern instance XML document in place so it fits a newer instance format. It renames
 * parameter names, renames and resolves variable attributes against the current model, and
 * converts print and Excel standard actions on level selections and tabs. ChangeVariableDefinition
 * runs a fixed sequence: attribute renames and name normalization first, then per-variable type
 * resolution, then basedOn and whitespace fixes. The resolution step reads the SDT and basedOn
 * attributes that the earlier renames produce. Every method mutates the passed document or element
 * rather than returning a copy.
 */
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithK2BTrnNode(XmlDocument instanceFile)
		{
			// Matches parameter elements at any depth. Each one is expected to carry a name
			// attribute, because a missing one throws.
			foreach (XmlNode parameter in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				if (!parameter.Attributes["name"].Value.StartsWith("TrnMode."))
					continue;

				// Replace swaps every occurrence of "TrnMode", so "TrnMode.Insert" becomes
				// "K2BTrnMode.Insert".
				parameter.Attributes["name"].Value = parameter.Attributes["name"].Value.Replace("TrnMode", "K2BTrnMode");
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode parameter in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				// The name attribute, not a separate value attribute, is both tested and
				// overwritten with two single quotes.
				if (!string.IsNullOrEmpty(parameter.Attributes["name"].Value))
					continue;

				parameter.Attributes["name"].Value = "''";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// The renames must run before the loop below, which reads SDT and basedOn
			// unconditionally on every variable.
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			ConvertReferences(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			NormalizeNames(instanceFile.DocumentElement, "//variables/variable", "name");
			NormalizeNames(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				string sdtName = node.Attributes["SDT"].Value;
				if (sdtName == string.Empty)
					continue;

				// Resolution order is SDT, SDT in GeneXus.Common, domain, business-component
				// transaction, then the parent SDT of an item. The first match wins.
				object sdtObject = KBObject.Get(currentModel, ObjClass.SDT, new QualifiedName(sdtName));
				KBObject commonSdtObject = (KBObject)KBObject.Get(currentModel, ObjClass.SDT, new QualifiedName("GeneXus.Common", sdtName));

				if (sdtObject != null)
				{
					ConvertReference((XmlElement)node, "SDT", ObjClass.SDT);
					SetVariableType((XmlElement)node, "sdt");
					continue;
				}

				if (commonSdtObject != null)
				{
					node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
					ConvertReference((XmlElement)node, "SDT", ObjClass.SDT);
					SetVariableType((XmlElement)node, "sdt");
					continue;
				}

				if (KBObject.Get(currentModel, ObjClass.Domain, new QualifiedName(sdtName)) != null)
				{
					node.Attributes["basedOn"].Value = sdtName;
					ConvertReference((XmlElement)node, "basedOn", ObjClass.Domain);
					// Records each SDT name that turned into a domain reference, shared with code
					// outside this method.
					sdtConvertedToDomain.Add(sdtName);
					continue;
				}

				Transaction trn = Transaction.Get(currentModel, new QualifiedName(sdtName));
				if (trn != null)
				{
					// A transaction that is not a business component leaves the variable untouched
					// and skips the item checks below.
					if (!trn.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
						continue;

					RenameNodeAttribute((XmlElement)node, "SDT", "transaction");
					ConvertReference((XmlElement)node, "transaction", ObjClass.Transaction);
					SetVariableType((XmlElement)node, "businessComponent");
					continue;
				}

				// For "Customer.Item" the parent looked up is "Customer", and the variable becomes
				// an SDT item type.
				string[] nameParts = sdtName.Split(new char[] { '.' });

				object parentSdt = SDT.Get(currentModel, new QualifiedName(nameParts[0]));
				SDT commonParentSdt = SDT.Get(currentModel, new QualifiedName("GeneXus.Common", nameParts[0]));

				if (parentSdt != null)
				{
					RenameNodeAttribute((XmlElement)node, "SDT", "sdtItem");
					SetVariableType((XmlElement)node, "sdtItem");
					continue;
				}

				if (commonParentSdt == null)
					continue;

				node.Attributes["SDT"].Value = sdtName + ", GeneXus.Common";
				RenameNodeAttribute((XmlElement)node, "SDT", "sdtItem");
				SetVariableType((XmlElement)node, "sdtItem");
			}

			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");
			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement node in documentElement.SelectNodes(xpath))
			{
				if (node.Attributes[property] == null)
					continue;

				// The check only fires on a trailing space, but Replace then removes every space.
				// For example, "My Var " becomes "MyVar".
				if (!node.Attributes[property].Value.EndsWith(" "))
					continue;

				node.Attributes[property].Value = node.Attributes[property].Value.Replace(" ", string.Empty);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement node in rootElement.SelectNodes(xpath))
			{
				if (node.Attributes["domain"] == null)
					continue;

				if (string.IsNullOrEmpty(node.Attributes["domain"].Value))
					continue;

				// The domain name is passed through GetObjectName before lookup. Missing or empty
				// domain attributes are skipped rather than validated.
				if (Domain.Get(currentModel, new QualifiedName((string)GetObjectName(node.Attributes["domain"].Value))) != null)
					continue;

				// Fails the whole import on the first unknown domain, naming the xpath searched.
				throw new System.ApplicationException("domain " + node.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement node in rootElement.SelectNodes(xpath))
			{
				if (node.Attributes[nameAttribute] == null)
					continue;

				if (node.Attributes[basedOnAttribute] == null)
					continue;

				// Only empty basedOn values are filled, and only when a model attribute has the
				// same trimmed name. For example, name "CustomerId " with attribute CustomerId
				// gives basedOn "CustomerId".
				if (!string.IsNullOrEmpty(node.Attributes[basedOnAttribute].Value))
					continue;

				if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes[nameAttribute].Value.Trim()) == null)
					continue;

				node.Attributes[basedOnAttribute].Value = node.Attributes[nameAttribute].Value.Trim();
				ConvertReference(node, "basedOn", ObjClass.Attribute);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
		{
			// Absolute paths from /instance, so only first-level nodes directly under the root are
			// visited.
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
			{
				ConvertStandardActionPrintAndExcelToModes(node, false);
			}

			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
			{
				// Only tabs whose type is exactly "Tabular" get true. A tab without a type
				// attribute throws.
				if (node.Attributes["type"].Value == "Tabular")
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
