/*
 * Converts the XML of a pattern instance into an entity-manager layout, working on the XmlDocument
 * in place and looking up transactions in the current model. AddEntityManager inserts an
 * entityManager element under instance once per document, and ConverParameters rewrites parameter
 * lists under selection, tab and view. The transaction properties are carried over by
 * UpdateTransactionNodeProperties. For each level, ConvertLevelNode renames the view and selection
 * nodes and passes them on to ConvertSelectionNode and ConvertEntityManagerNode. Several methods
 * share the inherited mainTransactionName, currentModel, oldSettingsFile and obsoleteObjects
 * state, which must be set before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Process;
using Artech.Common.Helpers.Reflection;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using LanviRa.Utils;


namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Extends PatternImportHelper and relies on its helper methods and its state for model
	/// lookups, warnings and property copying.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{

		/// <summary>
		/// Adds an entityManager element with a single "general" component, built from the first
		/// transaction node, to the first instance node, unless an entityManager already exists
		/// anywhere in the document.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			// This early return keeps the method idempotent, so a second call does not add a
			// duplicate manager.
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) != null)
				return;

			XmlNode transactionNode = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction"));
			string mainTransactionName = transactionNode.Attributes["name"].Value;

			// Keeps the text after the last colon; with no colon, LastIndexOf returns -1 and the
			// whole string is kept.
			mainTransactionName = mainTransactionName.Substring(mainTransactionName.LastIndexOf(':') + 1);
			// Drops the final character, so "a:Name!" becomes "Name". This local value is separate
			// from the mainTransactionName field that the other methods read.
			mainTransactionName = mainTransactionName.Remove(mainTransactionName.Length - 1);

			XmlNode instanceNode = instanceFile.DocumentElement.SelectSingleNode("//instance");

			XmlNode generalNode = instanceFile.CreateNode(XmlNodeType.Element, "general", "");

			XmlAttribute attribute1 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			// The text is set through InnerText, so the angle brackets are escaped when the
			// document is saved.
			attribute1.InnerText = "<default>";
			XmlAttribute attribute2 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
			attribute2.InnerText = "General";
			XmlAttribute attribute3 = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			attribute3.InnerText = "General";

			generalNode.Attributes.Append(attribute1);
			generalNode.Attributes.Append(attribute2);
			generalNode.Attributes.Append(attribute3);

			//Create Entity Manager
			XmlNode entityManagerNode = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "");
			// Builds the nesting entityManager > components > general before attaching it to the
			// document.
			XmlNode componentNode = instanceFile.CreateNode(XmlNodeType.Element, "components", "");
			componentNode.AppendChild(generalNode);
			entityManagerNode.AppendChild(componentNode);

			XmlAttribute nameAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
			nameAttribute.InnerText = "<default>";


			XmlAttribute backToWorkWithAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
			// true.ToString() yields "True".
			backToWorkWithAttribute.InnerText = true.ToString();


			XmlAttribute masterPageAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
			masterPageAttribute.InnerText = "<default>";


			// The caption and description both take the trimmed transaction name.
			XmlAttribute captionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
			captionAttribute.InnerText = mainTransactionName;


			XmlAttribute descriptionAttribute = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
			descriptionAttribute.InnerText = mainTransactionName;



			entityManagerNode.Attributes.Append(nameAttribute);
			entityManagerNode.Attributes.Append(backToWorkWithAttribute);
			entityManagerNode.Attributes.Append(masterPageAttribute);
			entityManagerNode.Attributes.Append(captionAttribute);
			entityManagerNode.Attributes.Append(descriptionAttribute);

			// Only the first instance node found gets the new element.
			instanceNode.AppendChild(entityManagerNode);
		}


		/// <summary>
		/// Applies the same name/basedOn rewrite to each parameter under selection, tab and view
		/// nodes, anywhere in the document.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			this.FixVariableBasedOnProperty(
				instanceFile.DocumentElement,
				"//selection/parameters/parameter",
				"name", 
				"basedOn");

			this.FixVariableBasedOnProperty(
				instanceFile.DocumentElement,
				"//tab/parameters/parameter",
				"name", 
				"basedOn");

			this.FixVariableBasedOnProperty(
				instanceFile.DocumentElement,
				"//view/parameters/parameter",
				"name", 
				"basedOn");
		}

		/// <summary>
		/// Creates the attribute in the node's own document and sets its text after appending it;
		/// XmlAttributeCollection.Append replaces any existing attribute with the same name, so
		/// calling this twice overwrites the value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute parentAttribute;

			parentAttribute = (XmlAttribute)currentNode.OwnerDocument.CreateNode(XmlNodeType.Attribute, attributeName, "");
			currentNode.Attributes.Append(parentAttribute);
			parentAttribute.InnerText = attributeValue;
		}

		/// <summary>
		/// Maps the old after-navigation wording case-insensitively, e.g. "Go To View" becomes
		/// "EntityManager"; any other value is returned unchanged, with its original casing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if(instanceNode.Attributes[property].Value.ToLower() == "go to view")
				return "EntityManager";

			if(instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
				return "Return to Caller";

			return instanceNode.Attributes[property].Value;

		}

		/// <summary>
		/// Normalises updateTransaction on the instance node itself, then copies it and the other
		/// settings onto transactionNode.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// Both old settings end up as "Apply ES Style"; these comparisons are case-sensitive,
			// so other spellings pass through unchanged.
			if(instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].InnerText = "Apply ES Style";
			}

			// Only this case is logged, because it changes the user's choice not to update the
			// transaction.
			if(instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].InnerText = "Apply ES Style";
				this.LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			this.CopyXmlProperty(transactionNode, "name", "transaction");
			this.ConvertObjectReference(transactionNode, "transaction", ObjClass.Transaction);

			// This reads the value already rewritten above, so the instance and transaction nodes
			// end up agreeing.
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);

			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);

			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));

			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));

			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

			this.ConvertParametersProperty(transactionNode, "parameters");
		}

		/// <summary>
		/// Returns true when levelName matches a level of the main transaction's root whose
		/// ParentRole differs from mainTransactionName.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			bool hasSubLevel = false;

			// Tries the name as given first, then with a "T" prefix, e.g. "Customer" and then
			// "TCustomer", the same lookup that GetTransactionObject performs.
			Transaction currentTransactionObject = Transaction.Get(this.currentModel, new QualifiedName(mainTransactionName));
			if(currentTransactionObject == null)
			{
				currentTransactionObject = Transaction.Get(this.currentModel, new QualifiedName("T" + mainTransactionName));
			}


			foreach(TransactionLevel currentLevel in currentTransactionObject.Transaction.Root.Levels)
			{
				// Levels whose parent role is the main transaction name are not counted.
				if(mainTransactionName == currentLevel.ParentRole)
					continue;

				if(currentLevel.Name == levelName)
				{
					hasSubLevel = true;
					break;
				}
			}
			return hasSubLevel;
		}

		/// <summary>
		/// Resolves a transaction by name, falling back to the "T"-prefixed name; it returns null
		/// if neither exists.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction currentTransactionObject = null;
			currentTransactionObject = Transaction.Get(this.currentModel, new QualifiedName(mainTransactionName));

			if(currentTransactionObject == null)
			{
				currentTransactionObject = Transaction.Get(this.currentModel, new QualifiedName("T" + mainTransactionName));
			}

			return currentTransactionObject;

		}

		/// <summary>
		/// Renames a level's selection and view children, flags subordinated levels, and then
		/// converts both nodes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			// Only direct children of the level are found; either one may be missing, and each
			// later step checks for null.
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			XmlElement viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			string levelName = levelNode.Attributes["name"].Value;
			bool hasSubLevel = false;

			//Subordinated levels are not supported in entity manager
			if(LevelNodeIsSuborLevel(levelName))
			{
				// The flag is passed to ConvertEntityManagerNode, and a warning is logged on each
				// node that exists.
				hasSubLevel = true;
				string warningMessage = "Subordinated level found:" + levelName + 
					". In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node";
				if(selectionNode != null)
				{
					this.LogInstanceWarning(selectionNode, warningMessage);
				}
				if(viewNode != null)
				{
					this.LogInstanceWarning(viewNode, warningMessage);
				}
			}

			if(viewNode != null)
			{
				// Adds an empty name attribute, replacing any existing one, so the assignments
				// below always have a target.
				viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			}
			if(selectionNode != null)
			{
				selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));
			}

			//Update webpanel node that references the level
			if(mainTransactionName == levelName)
			{
				// For the main level, the view is named "<default>" and the web panel from the old
				// settings is queued as obsolete.
				if(viewNode != null)
				{
					viewNode.Attributes["name"].InnerText = "<default>";
					this.obsoleteObjects.Add(new KBObjectNameKey((KBModel)this.currentModel, ObjClass.WebPanel, new QualifiedName(this.oldSettingsFile.GetViewName(levelName))));
				}
				if(selectionNode != null)
				{
					selectionNode.Attributes["name"].InnerText = "<default>";
				}
			}
			else
			{
				if(viewNode != null)
				{
					// Other levels get an "H" prefix on the name from the old settings, e.g.
					// "ViewX" becomes "HViewX".
					viewNode.Attributes["name"].InnerText = "H" + this.oldSettingsFile.GetViewName(levelName);
				}
				if(selectionNode != null)
				{
					selectionNode.Attributes["name"].InnerText = "H" + this.oldSettingsFile.GetSelectionName(levelName);
				}
			}

			// The names are set before conversion, so both converters see the renamed nodes.
			if(selectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			}
			if(viewNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, hasSubLevel, instanceName);
			}
		}

		/// <summary>
		/// Cleans up a selection node's main flag, description and caption, and records the source
		/// instance name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			//Add attributes to keep as zbackup
			XmlAttribute convertedFrom90AttributeInstanceName;
			convertedFrom90AttributeInstanceName = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			convertedFrom90AttributeInstanceName.InnerText = instanceName;
			selectionNode.Attributes.Append(convertedFrom90AttributeInstanceName);

			// A main flag of "false" (in any casing) becomes "<default>".
			if(selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].InnerText = "<default>";
			}

			// This runs before the caption step, so an empty caption picks up the level's
			// description instead of "<default>".
			if(selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].InnerText = levelElement.Attributes["description"].Value;
			}

			// A caption with quotes has both kinds removed, e.g. 'A"B' becomes AB; only a caption
			// without quotes is checked for being empty.
			if(selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				// The second Replace reads the value written by the first, so both quote kinds are
				// removed.
				selectionNode.Attributes["caption"].InnerText = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].InnerText = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if(selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].InnerText = selectionNode.Attributes["description"].Value;
			}

			// Copies workWith last, after the other attributes are settled.
			this.CopyXmlProperty(selectionNode, "workWith");
		}
	}
}
