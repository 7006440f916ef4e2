/*
 * Rewrites a pattern instance XML document during conversion: it renames parameter and variable
 * attributes, resolves what each variable's SDT value refers to by looking it up in the shared
 * current model, and repairs names. ChangeVariableDefinition drives the variable pass, calling the
 * rename, reference-conversion and reserved-word helpers in a fixed order, then
 * FixVariableBasedOnProperty and DeleteWhiteSpaceAtEndOfVariable. The other methods rewrite event
 * code text, build an entity manager element, or adjust parameter names.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionEventFixReservedWordsConversionChanged(XmlNode actionNode, string oldName, string newName)
		{
			// The events are found two levels above actionNode, under its events/eventOrSub
			// children.
			foreach (XmlElement eventSubEvent in actionNode.ParentNode.ParentNode.SelectNodes("events/eventOrSub"))
			{
				// The lookarounds match oldName only where no word character touches it, so with
				// oldName "Date", "&Date" matches but "MyDate" does not. The replacement goes
				// through a lambda, so a "$" in newName is inserted literally instead of being
				// read as a substitution.
				if (eventSubEvent.Attributes["beginCode"] != null)
					eventSubEvent.Attributes["beginCode"].Value = Regex.Replace(eventSubEvent.Attributes["beginCode"].Value, @"(?<!\w)" + Regex.Escape(oldName) + @"(?!\w)", m => newName);
				if (eventSubEvent.Attributes["endCode"] != null)
					eventSubEvent.Attributes["endCode"].Value = Regex.Replace(eventSubEvent.Attributes["endCode"].Value, @"(?<!\w)" + Regex.Escape(oldName) + @"(?!\w)", m => newName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public XmlElement GenerateSingleEntityManager(XmlNode levelNode)
		{
			// The element is created in levelNode's document but not attached to it; the caller
			// must insert the returned element.
			XmlNode entityManagerNode = levelNode.OwnerDocument.CreateElement("entityManager");
			XmlElement componentsNode = entityManagerNode.OwnerDocument.CreateElement("components");
			entityManagerNode.AppendChild(componentsNode);
			XmlElement generalNode = componentsNode.OwnerDocument.CreateElement("general");
			componentsNode.AppendChild(generalNode);
			// The element gets a single component, "general", with both code and description set
			// to "General".
			generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("code"));
			generalNode.Attributes.Append(generalNode.OwnerDocument.CreateAttribute("description"));
			generalNode.Attributes["code"].Value = "General";
			generalNode.Attributes["description"].Value = "General";
			return (XmlElement)entityManagerNode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceTrnNodeWithSELDAZOTrnNode(XmlDocument instanceFile)
		{
			foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				// Only names starting with "TrnMode." are changed, but Replace rewrites every
				// "TrnMode" in the name, e.g. "TrnMode.Insert" becomes "SELDAZOTrnMode.Insert".
				if (parameterNode.Attributes["name"].Value.StartsWith("TrnMode."))
					parameterNode.Attributes["name"].Value = parameterNode.Attributes["name"].Value.Replace("TrnMode", "SELDAZOTrnMode");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceEmptyValueParametersWithEmptyString(XmlDocument instanceFile)
		{
			foreach (XmlNode parameterNode in instanceFile.DocumentElement.SelectNodes("//parameter"))
			{
				// An empty name becomes the two-character literal '' (two single quotes).
				if (string.IsNullOrEmpty(parameterNode.Attributes["name"].Value))
					parameterNode.Attributes["name"].Value = "''";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ChangeVariableDefinition(XmlDocument instanceFile)
		{
			// Order matters: domain must become basedOn before the basedOn reference is converted,
			// and sdt must become SDT before the loop reads SDT.
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "domain", "basedOn");
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "value", "onStartValue");
			ConvertObjectReference(instanceFile.DocumentElement, "//variables/variable", "basedOn", ObjClass.Domain);
			RenameAttribute(instanceFile.DocumentElement, "//variables/variable", "sdt", "SDT");
			FixReservedWords(instanceFile.DocumentElement, "//variables/variable", "name");
			FixReservedWords(instanceFile.DocumentElement, "//variables/variable", "SDT");

			foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//variables/variable"))
			{
				XmlElement variableElm = (XmlElement)variableNode;
				string variableNodeBasedOn = variableNode.Attributes["SDT"].Value;

				// An empty SDT means there is no type to resolve, so the variable is left as it
				// is.
				if (variableNodeBasedOn == string.Empty)
					continue;

				// The name is looked up both unqualified and inside the GeneXus.Common module.
				object sdtExistsInCommon = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName(variableNodeBasedOn));
				KBObject sdtInvariable = currentModel.Objects.Get(ObjClass.SDT, new QualifiedName("GeneXus.Common", variableNodeBasedOn));

				// Resolution order is unqualified SDT, then GeneXus.Common SDT, Domain,
				// Transaction, and finally an SDT item; the first match wins through continue.
				if (sdtExistsInCommon != null)
				{
					ConvertObjectReference(variableElm, "SDT", ObjClass.SDT);
					FixReservedWords(variableElm, "sdt");
					continue;
				}

				if (sdtInvariable != null)
				{
					// Appending ", GeneXus.Common" qualifies the name so the reference conversion
					// resolves it in that module.
					variableNode.Attributes["SDT"].Value = variableNodeBasedOn + ", GeneXus.Common";
					ConvertObjectReference(variableElm, "SDT", ObjClass.SDT);
					FixReservedWords(variableElm, "sdt");
					continue;
				}

				if (currentModel.Objects.Get(ObjClass.Domain, new QualifiedName(variableNodeBasedOn)) != null)
				{
					variableNode.Attributes["basedOn"].Value = variableNodeBasedOn;
					ConvertObjectReference(variableElm, "basedOn", ObjClass.Domain);
					// Names recorded here are the SDT values that turned out to be domains.
					sdtConvertedToDomain.Add(variableNodeBasedOn);
					continue;
				}

				Transaction transaction = Transaction.Get(currentModel, new QualifiedName(variableNodeBasedOn));

				if (transaction != null)
				{
					// Only business component transactions are renamed to a transaction reference;
					// any other transaction keeps its SDT value, but the search still stops.
					if (transaction.GetPropertyValue<bool>("idISBUSINESSCOMPONENT"))
					{
						RenameAttribute(variableElm, "SDT", "transaction");
						ConvertObjectReference(variableElm, "transaction", ObjClass.Transaction);
						FixReservedWords(variableElm, "businessComponent");
					}
					continue;
				}

				// A dotted value such as "Customer.Address" is looked up by its first segment,
				// "Customer", and on a match is renamed to sdtItem without a reference conversion.
				string[] SDTNameAndType = variableNodeBasedOn.Split(new char[] { '.' });
				object sdtInCommon = SDT.Get(currentModel, new QualifiedName(SDTNameAndType[0]));
				SDT sdtInVariable = (SDT)SDT.Get(currentModel, new QualifiedName("GeneXus.Common", SDTNameAndType[0]));

				if (sdtInCommon != null)
				{
					RenameAttribute(variableElm, "SDT", "sdtItem");
					FixReservedWords(variableElm, "sdtItem");
					continue;
				}

				// A value that matches nothing is left unchanged.
				if (sdtInVariable == null)
					continue;

				variableNode.Attributes["SDT"].Value = variableNodeBasedOn + ", GeneXus.Common";
				RenameAttribute(variableElm, "SDT", "sdtItem");
				FixReservedWords(variableElm, "sdtItem");
			}

			// This runs after the loop so an empty basedOn can still be filled from the variable's
			// name.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//variables/variable", "name", "basedOn");

			DeleteWhiteSpaceAtEndOfVariable(instanceFile.DocumentElement, "//variables/variable", "name");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void DeleteWhiteSpaceAtEndOfVariable(XmlElement documentElement, string xpath, string property)
		{
			foreach (XmlElement variableElement in documentElement.SelectNodes(xpath))
			{
				if (variableElement.Attributes[property] != null)
				{
					// The check looks only for a trailing space, but Replace removes every space,
					// so "My Var " becomes "MyVar".
					if (variableElement.Attributes[property].Value.EndsWith(" "))
						variableElement.Attributes[property].Value = variableElement.Attributes[property].Value.Replace(" ", string.Empty);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ValidateDomainProperty(XmlElement rootElement, string xpath)
		{
			foreach (XmlElement variableElement in rootElement.SelectNodes(xpath))
			{
				if (variableElement.Attributes["domain"] != null)
				{
					// Empty domains are skipped; a non-empty domain that does not resolve in the
					// model throws, with the xpath included in the message.
					if (string.IsNullOrEmpty(variableElement.Attributes["domain"].Value))
						continue;

					if (Domain.Get(currentModel, new QualifiedName((string)GetTargetNamespace(variableElement.Attributes["domain"].Value))) != null)
						continue;

					throw new ApplicationException("domain " + variableElement.Attributes["domain"].Value + " does not exist in knowledge base. OldInstanceXPath =" + xpath);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixVariableBasedOnProperty(XmlElement rootElement, string xpath, string nameAttribute, string basedOnAttribute)
		{
			foreach (XmlElement variableElement in rootElement.SelectNodes(xpath))
			{
				if (variableElement.Attributes[nameAttribute] != null && variableElement.Attributes[basedOnAttribute] != null)
				{
					// Only an empty basedOn is filled. For example, the name "CustomerId " is
					// trimmed, and if an attribute with that name exists, basedOn becomes
					// "CustomerId" and is converted to an attribute reference.
					if (!string.IsNullOrEmpty(variableElement.Attributes[basedOnAttribute].Value))
						continue;

					if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, variableElement.Attributes[nameAttribute].Value.Trim()) != null)
					{
						variableElement.Attributes[basedOnAttribute].Value = variableElement.Attributes[nameAttribute].Value.Trim();

						ConvertObjectReference(variableElement, "basedOn", ObjClass.Attribute);
					}
				}
			}
		}
	}
}
