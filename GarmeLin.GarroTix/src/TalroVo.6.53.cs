/*
 * Rewrites a pattern instance XML document in place. ReplaceUDPCondition appends " =
 * K2BBoolean.True" to condition attributes that consist only of a udp call. AddEntityManager
 * inserts a default entityManager element, captioned from the transaction name, when the document
 * has none. ConverParameters passes the parameter nodes under selection, tab and view to
 * FixVariableBasedOnProperty. UpdateTransactionNodeProperties first normalizes updateTransaction
 * on the instance node, then copies it and the navigation settings onto the transaction element,
 * using AfterNavigationValue and AppendAttributeWithValue.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using System.Linq;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Objects.Patterns;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns;
using Artech.Architecture.Language.HTMLTables;
using Artech.Architecture.Language.Parts.Enums;
using Artech.Common.Helpers.Structures;
using Artech.Common.Helpers;
using GIS = Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SqlStatements;
using Artech.Packages.Patterns.Custom.AfterImportActions.UpdateDependenciesAction.SupportClasses;
using Artech.Udm.Framework.References;
using static Jalnora.Genexus.Common.Objects.Panel;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ReplaceUDPCondition(XmlDocument instanceFile)
		{
			string sValue = "";
			// The tab, action and actionInCombo loops read the condition attribute without a null
			// check, so each such node is expected to carry one.
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//tab"))
			{
				sValue = node.Attributes["condition"].Value;
				sValue = sValue.Trim();
				// The first pattern needs a letter, then non-blank text up to ".udp(", and a
				// closing ")" at the very end, as in "&Trn.udp(&Id)". The second allows only
				// "udp(" at the start and trailing blanks after the last ")". The trimmed value is
				// tested, but the suffix goes onto the untrimmed original. A value that already
				// ends in " = K2BBoolean.True" ends in "True" and not ")", so it no longer matches
				// and gets no second suffix.
				if (Regex.IsMatch(sValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(sValue, @"^udp\(.*\)\s*$"))
				{
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//action"))
			{
				sValue = node.Attributes["condition"].Value;
				sValue = sValue.Trim();
				if (Regex.IsMatch(sValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(sValue, @"^udp\(.*\)\s*$"))
				{
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			sValue = "";
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//actionInCombo"))
			{
				sValue = node.Attributes["condition"].Value;
				sValue = sValue.Trim();
				if (Regex.IsMatch(sValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(sValue, @"^udp\(.*\)\s*$"))
				{
					node.Attributes["condition"].Value = node.Attributes["condition"].Value + " = K2BBoolean.True";
				}
			}
			sValue = "";
			// On modes nodes each of the five condition attributes is optional; only the ones
			// present are tested and extended.
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//modes"))
			{
				if (node.Attributes["InsertCondition"] != null)
				{
					sValue = node.Attributes["InsertCondition"].Value;
					sValue = sValue.Trim();
					if (Regex.IsMatch(sValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(sValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["InsertCondition"].Value = node.Attributes["InsertCondition"].Value + " = K2BBoolean.True";
					}
				}
				if (node.Attributes["UpdateCondition"] != null)
				{
					sValue = node.Attributes["UpdateCondition"].Value;
					sValue = sValue.Trim();
					if (Regex.IsMatch(sValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(sValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["UpdateCondition"].Value = node.Attributes["UpdateCondition"].Value + " = K2BBoolean.True";
					}
				}
				if (node.Attributes["DeleteCondition"] != null)
				{
					sValue = node.Attributes["DeleteCondition"].Value;
					sValue = sValue.Trim();
					if (Regex.IsMatch(sValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(sValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["DeleteCondition"].Value = node.Attributes["DeleteCondition"].Value + " = K2BBoolean.True";
					}
				}
				if (node.Attributes["DisplayCondition"] != null)
				{
					sValue = node.Attributes["DisplayCondition"].Value;
					sValue = sValue.Trim();
					if (Regex.IsMatch(sValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(sValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["DisplayCondition"].Value = node.Attributes["DisplayCondition"].Value + " = K2BBoolean.True";
					}
				}
				if (node.Attributes["ReportCondition"] != null)
				{
					sValue = node.Attributes["ReportCondition"].Value;
					sValue = sValue.Trim();
					if (Regex.IsMatch(sValue, @"^([a-z]|[A-Z])\S*\.udp\(.*\)$") || Regex.IsMatch(sValue, @"^udp\(.*\)\s*$"))
					{
						node.Attributes["ReportCondition"].Value = node.Attributes["ReportCondition"].Value + " = K2BBoolean.True";
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// The search covers the whole document, so an entityManager anywhere stops the
			// insertion and makes the method a no-op.
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
			{
				string group = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
				// The group keeps the text after the first ':' minus its last character, so
				// "ab:Cd!" gives "Cd". With no ':', IndexOf returns -1 and the whole value is kept
				// minus its last character.
				group = group.Substring(group.IndexOf(':') + 1);
				group = group.Remove(group.Length - 1);
				XmlNode instance = instanceFile.DocumentElement.SelectSingleNode("//instance");
				XmlNode general = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
				XmlAttribute name = instanceFile.CreateAttribute("name", "");
				name.Value = "&lt;default&gt;";
				XmlAttribute code = instanceFile.CreateAttribute("code", "");
				code.Value = "General";
				XmlAttribute description = instanceFile.CreateAttribute("description", "");
				description.Value = "General";
				general.Attributes.Append(name);
				general.Attributes.Append(code);
				general.Attributes.Append(description);
				// The resulting shape is entityManager > components > general. Caption and
				// description both take the group text, and the element is appended as the last
				// child of the first instance node.
				XmlNode entityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
				XmlNode components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
				components.AppendChild(general);
				entityManager.AppendChild(components);
				XmlAttribute entityManagerName = instanceFile.CreateAttribute("name", "");
				entityManagerName.Value = "&lt;default&gt;";
				XmlAttribute backToWorkWithAttribute = instanceFile.CreateAttribute("backToWorkWith", "");
				backToWorkWithAttribute.Value = "True";
				XmlAttribute masterPageAttribute = instanceFile.CreateAttribute("masterPage", "");
				masterPageAttribute.Value = "&lt;default&gt;";
				XmlAttribute captionAttribute = instanceFile.CreateAttribute("caption", "");
				captionAttribute.Value = group;
				XmlAttribute descriptionAttribute = instanceFile.CreateAttribute("description", "");
				descriptionAttribute.Value = group;
				entityManager.Attributes.Append(entityManagerName);
				entityManager.Attributes.Append(backToWorkWithAttribute);
				entityManager.Attributes.Append(masterPageAttribute);
				entityManager.Attributes.Append(captionAttribute);
				entityManager.Attributes.Append(descriptionAttribute);
				instance.AppendChild(entityManager);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same attribute pair, name and basedOn, is used for all three parameter
			// locations; only the parent path differs.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			// CreateAttribute with one argument creates an attribute with no namespace.
			// XmlAttributeCollection.Append replaces an attribute of the same name, so repeated
			// calls overwrite rather than duplicate.
			XmlAttribute attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attribute.Value = attributeValue;
			currentNode.Attributes.Append(attribute);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// The comparison is case-insensitive, so "Go To View" maps to "EntityManager" and
			// "Continue in Transaction" to "Return to Caller". Any other value is returned
			// unchanged, with its original casing.
			if (instanceNode.Attributes[property].Value.ToLowerInvariant() == "go to view")
			{
				return "EntityManager";
			}
			else if (instanceNode.Attributes[property].Value.ToLowerInvariant() == "continue in transaction")
			{
				return "Return to Caller";
			}
			else
			{
				return instanceNode.Attributes[property].Value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// Both "Apply K2BWW Style" and "Do not update" become "Apply ES Style", compared
			// case-sensitively. Only the second change logs a warning. This must run before the
			// copy further down, which reads the updated value from the instance node.
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				this.LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			this.AddProperty(transactionNode, "name", "transaction");
			this.ConvertObjectReference(transactionNode, "transaction", ObjClass.Transaction);
			// Each value is read from the instance node, so updateTransaction, generateSlotsForFK
			// and the three after* attributes must exist there. The after* values pass through
			// AfterNavigationValue before they are written.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			this.AddProperty(transactionNode, "parameters");
		}
	}
}
