/*
 * Converts an older pattern instance XML document into the entity-manager form, editing the
 * XmlDocument in place. AddEntityManager adds a default entityManager element once.
 * UpdateTransactionNodeProperties rewrites the transaction settings. ConvertLevelNode names and
 * converts each level's selection and view nodes. Level handling reads the shared
 * mainTransactionName, currentModel and oldSettingsFile, and records replaced web panels in
 * obsoleteObjects. Most steps index attributes directly, so a missing attribute or node ends in a
 * NullReferenceException rather than being skipped.
 */
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Common.Util.IO;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Patterns;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Patterns;
using Jalnora.Genexus.Common.Parts.SD;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Entities.Connectors;
using Jalnora.SELDAZO.Common.Languages;
using Jalnora.SELDAZO.Common.WorkWithUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Converter;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Library;
using Jalnora.Packages.Patterns.Log;
using Jalnora.Packages.Patterns.ObjectStructure;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Packages.Patterns.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Xml;
using System.Xml.Linq;
using DBB = Jalnora.SELDAZO.Common.DBBuilder;
using Transaction = Jalnora.Genexus.Common.Objects.Transaction;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Adds an entityManager element with one "General" component under the instance node,
		/// unless any entityManager element already exists anywhere in the document, so repeated
		/// calls add nothing. The caption keeps the text after the first colon of the transaction's
		/// name attribute and drops its last character, e.g. "x:Invoice;" gives "Invoice". If there
		/// is no colon, IndexOf returns -1 and the whole name is kept. If nothing follows the
		/// colon, Remove gets -1 and throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string caption;
			XmlNode instanceNode = instanceFile.SelectSingleNode("//instance");
			// Searches the whole document, not only the instance node.
			if (instanceFile.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
			{
				return;
			}

			caption = instanceFile.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
			caption = caption.Substring(caption.IndexOf(':') + 1);
			caption = caption.Remove(caption.Length - 1);
			XmlNode general = instanceFile.CreateNode(XmlNodeType.Element, "general", "");
			XmlAttribute generalName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			// The string is stored exactly as written. Saving
			// the document escapes the angle brackets.
			generalName.Value = "<default>";
			XmlAttribute generalCode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			generalCode.Value = "General";
			XmlAttribute generalDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			generalDescription.Value = "General";
			general.Attributes.Append(generalName);
			general.Attributes.Append(generalCode);
			general.Attributes.Append(generalDescription);

			// The component must be attached before entityManager is appended to the instance
			// node, so the element is fully built when it enters the document.
			XmlNode entityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			XmlNode components = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			components.AppendChild(general);
			entityManager.AppendChild(components);

			XmlAttribute servicesName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			servicesName.Value = "<default>";
			XmlAttribute servicesBackToWorkWith = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			servicesBackToWorkWith.Value = "True";
			XmlAttribute servicesMasterPage = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			servicesMasterPage.Value = "<default>";
			XmlAttribute servicesCaption = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			servicesCaption.Value = caption;
			XmlAttribute servicesDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			servicesDescription.Value = caption;
			entityManager.Attributes.Append(servicesName);
			entityManager.Attributes.Append(servicesBackToWorkWith);
			entityManager.Attributes.Append(servicesMasterPage);
			entityManager.Attributes.Append(servicesCaption);
			entityManager.Attributes.Append(servicesDescription);
			instanceNode.AppendChild(entityManager);
		}

		/// <summary>
		/// Applies FixVariableBasedOnProperty, using the name and basedOn attributes, to the
		/// parameter lists of every selection, tab and view node in the document.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		/// <summary>
		/// The attribute is created by the node's owner document so it can be attached.
		/// XmlAttributeCollection.Append replaces an existing attribute of the same name rather
		/// than adding a second one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute attribute;
			attribute = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attribute.Value = attributeValue;
			currentNode.Attributes.Append(attribute);
		}

		/// <summary>
		/// Maps an after-navigation setting by a case-insensitive match. "Go To View" becomes
		/// "EntityManager" and "continue in transaction" becomes "Return to Caller". Any other
		/// value is returned with its original casing. A missing attribute throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if ((instanceNode.Attributes[property].Value.ToLower() == "go to view"))
			{
				return "EntityManager";
			}
			else if ((instanceNode.Attributes[property].Value.ToLower() == "continue in transaction"))
			{
				return "Return to Caller";
			}
			else
			{
				return instanceNode.Attributes[property].Value;
			}
		}

		/// <summary>
		/// Two old updateTransaction values both become "Apply ES Style". The value is rewritten on
		/// the instance node first, so the copy appended to the transaction node is already
		/// converted.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			if (instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			// Only this case logs a warning, because it changes what the user chose. The K2BWW
			// case maps silently.
			if (instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// The name and object-reference conversions run before the new attributes are
			// appended.
			ConvertAttributeNameValue(transactionNode, "name", "transaction");
			ConvertObjectReference(transactionNode, "transaction", ObjClass.Transaction);
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			EditTransationParameterValues(transactionNode, "parameters");
		}

		/// <summary>
		/// Finds the main transaction by its name, falling back to the name with a "T" prefix. If
		/// neither exists, t is null and the loop throws. Returns true when any root level other
		/// than the one named like the main transaction has a BaseLevel named levelName.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction t;
			t = (Transaction)currentModel.Objects.Get((new QualifiedName(mainTransactionName)));
			if (t == null)
			{
				t = (Transaction)currentModel.Objects.Get((new QualifiedName("T" + mainTransactionName)));
			}
			foreach (TransactionLevel level in t.Structure.Root.Levels)
			{
				if (level.Name != mainTransactionName)
				{
					if (level.BaseLevel.Name == levelName)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Same lookup as LevelNodeIsSuborLevel, but keyed by the parameter, which hides the field
		/// of the same name. Returns null when neither name is found.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction t;
			t = (Transaction)currentModel.Objects.Get((new QualifiedName(mainTransactionName)));
			if (t == null)
			{
				t = (Transaction)currentModel.Objects.Get((new QualifiedName("T" + mainTransactionName)));
			}
			return t;
		}

		/// <summary>
		/// Converts one level's selection and view children, either of which may be absent. A
		/// subordinated level gets a warning on each present node and sets isfirstTab, which is
		/// passed only to the view conversion.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			string levelName = levelNode.Attributes["name"].Value;
			bool isfirstTab = false;

			if (LevelNodeIsSuborLevel(levelName))
			{
				isfirstTab = true;
				string warning = string.Format("Subordinated level found:{0}. In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node", levelName);
				if (selectionNode != null)
				{
					LogInstanceWarning(selectionNode, warning);
				}
				if (viewNode != null)
				{
					LogInstanceWarning(viewNode, warning);
				}
			}
			// Appending a new "name" attribute replaces any existing one, so the node starts with
			// an empty name that the branch below fills in.
			if (viewNode != null)
			{
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if (selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}
			// The main level takes the default names, and its old view web panel is queued in
			// obsoleteObjects. Other levels get "H" plus the name read from oldSettingsFile, e.g.
			// "LineView" becomes "HLineView".
			if (mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(SettingsCRUD.GetViewName(oldSettingsFile, levelName))));
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "H" + SettingsCRUD.GetViewName(oldSettingsFile, levelName);
				}
				if (selectionNode != null)
				{
					selectionNode.Attributes["name"].Value = "H" + SettingsCRUD.GetSelectionName(oldSettingsFile, levelName);
				}
			}
			// Selection is converted before view.
			if (selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}
			if (viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isfirstTab, instanceName);
			}
		}

		/// <summary>
		/// Records instanceName in ConvertedFrom90InstanceName, then normalizes isMain, description
		/// and caption. Description is filled first so an empty caption can fall back to it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);
			XmlAttribute oldInstanceName;
			oldInstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			oldInstanceName.Value = instanceName;
			selectionNode.Attributes.Append(oldInstanceName);
			// Only "false" in any casing changes. Other values stay as they are.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}
			// A caption starting with a quote loses every single and double quote, not only the
			// outer ones, e.g. "'Client's list'" becomes "Clients list".
			if (selectionNode.Attributes["caption"].Value.StartsWith("'") || selectionNode.Attributes["caption"].Value.StartsWith("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			ConvertListValue(selectionNode, "workWith");
		}

	}
}
