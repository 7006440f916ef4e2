/*
 * Converts a pattern instance XML document into the entity-manager layout, level by level, using
 * the GeneXus model that holds the main transaction. ConvertLevelNode drives each level: it names
 * the level's selection and view elements, then passes them to ConvertSelectionNode and
 * ConvertEntityManagerNode. The shared fields carry state across these calls: mainTransactionName
 * and currentModel for transaction lookups, oldSettingsFile for the old view and selection names,
 * and obsoleteObjects, which collects web panels found along the way. Problems are reported
 * through LogInstanceWarning against the XML node concerned.
 */
using System;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Adds a default entityManager under the first instance element only when the document has
		/// none anywhere, so a second call on the same document changes nothing. Its caption comes
		/// from the first transaction element's name: the text after the first colon, minus the
		/// last character, so "a:Customer]" becomes "Customer". With no colon, the whole name is
		/// kept minus its last character.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string caption = (string)null;
			if (instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) == null)
			{
				caption = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
				caption = caption.Substring(caption.IndexOf(':') + 1);
				caption = caption.Remove(caption.Length - 1);
				XmlNode parameters = instanceFile.SelectSingleNode("//instance");
				// This single "general" component becomes the only child of the new
				// entityManager's components element.
				XmlNode tab = instanceFile.CreateNode(XmlNodeType.Element, "general", (string)null);
				XmlAttribute attribute = instanceFile.CreateNode(XmlNodeType.Attribute, "name", (string)null) as XmlAttribute;
				// This is set as plain text; escaping to entities happens on save.
				attribute.Value = "<default>";
				XmlAttribute attribute2 = instanceFile.CreateNode(XmlNodeType.Attribute, "code", (string)null) as XmlAttribute;
				attribute2.Value = "General";
				XmlAttribute attribute3 = instanceFile.CreateNode(XmlNodeType.Attribute, "description", (string)null) as XmlAttribute;
				attribute3.Value = "General";
				tab.Attributes.Append(attribute);
				tab.Attributes.Append(attribute2);
				tab.Attributes.Append(attribute3);
				XmlNode node = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", (string)null);
				XmlNode tabs = instanceFile.CreateNode(XmlNodeType.Element, "components", (string)null);
				tabs.AppendChild(tab);
				node.AppendChild(tabs);
				XmlAttribute attribute4 = instanceFile.CreateNode(XmlNodeType.Attribute, "name", (string)null) as XmlAttribute;
				attribute4.Value = "<default>";
				XmlAttribute attribute5 = instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", (string)null) as XmlAttribute;
				attribute5.Value = "True";
				XmlAttribute attribute6 = instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", (string)null) as XmlAttribute;
				attribute6.Value = "<default>";
				XmlAttribute attribute7 = instanceFile.CreateNode(XmlNodeType.Attribute, "caption", (string)null) as XmlAttribute;
				attribute7.Value = caption;
				XmlAttribute attribute8 = instanceFile.CreateNode(XmlNodeType.Attribute, "description", (string)null) as XmlAttribute;
				attribute8.Value = caption;
				// Caption and description both take the value derived from the transaction name,
				// while name and masterPage stay "<default>".
				node.Attributes.Append(attribute4);
				node.Attributes.Append(attribute5);
				node.Attributes.Append(attribute6);
				node.Attributes.Append(attribute7);
				node.Attributes.Append(attribute8);
				parameters.AppendChild(node);
			}
		}

		/// <summary>
		/// Applies the same basedOn handling to the parameter lists under selection, tab and view
		/// elements; parameters found under any other path are left as they are.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		/// <summary>
		/// The attribute is created through the node's owner document, so it can be attached to
		/// that node. XmlAttributeCollection.Append replaces an existing attribute of the same name
		/// rather than adding a duplicate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute attr;
			attr = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attr.Value = attributeValue;
			currentNode.Attributes.Append(attr);
		}

		/// <summary>
		/// Maps old after-action wording to the new values, ignoring case. "Go To View" gives
		/// "EntityManager", "continue in transaction" gives "Return to Caller", and any other value
		/// is returned unchanged with its original casing. The attribute must exist, because its
		/// Value is read directly.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			if (instanceNode.Attributes[property].Value.ToLower() == "go to view")
				return "EntityManager";

			if (instanceNode.Attributes[property].Value.ToLower() == "continue in transaction")
				return "Return to Caller";

			return instanceNode.Attributes[property].Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// These comparisons are case-sensitive, unlike those in AfterNavigationValue. Both old
			// styles end as "Apply ES Style", but only the change from "Do not update" is logged
			// as a warning.
			if(instanceNode.Attributes["updateTransaction"].Value == "Apply K2BWW Style")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
			}
			else if(instanceNode.Attributes["updateTransaction"].Value == "Do not update")
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				this.LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}
			// The instance attribute is rewritten above before being copied here, so the
			// transaction element receives the converted updateTransaction value.
			ConvertMemberNameProperty(transactionNode, "name", "transaction");
			ConvertObjectReferenceProperty(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));			
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));			
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));
			ConvertParametersToPublic(transactionNode, "parameters");
		}

		/// <summary>
		/// Returns true when levelName equals the trimmed name of a level directly under the main
		/// transaction's root, skipping any level whose table name equals mainTransactionName. The
		/// transaction is looked up by name and then by the name with a "T" prefix. The passed name
		/// is not trimmed, so surrounding spaces in it prevent a match.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction mainTransaction;
			mainTransaction = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (mainTransaction == null)
			{
				mainTransaction = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			}
			foreach (TransactionLevel level in mainTransaction.Structure.Root.Levels)
			{
				if (mainTransactionName != level.TableName)
				{
					if (level.Name.Trim() == levelName)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// The parameter hides the field of the same name, so the lookup uses the caller's value.
		/// The result can still be null if the "T"-prefixed lookup also finds nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction mainTransaction;
			mainTransaction = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (mainTransaction == null)
			{
				mainTransaction = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			}
			return mainTransaction;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement levelSelectionNode = levelNode.SelectSingleNode("selection") as XmlElement;
			XmlElement workingViewLevelNode = levelNode.SelectSingleNode("view") as XmlElement;
			string levelLevelName = levelNode.Attributes["name"].Value;
			string levelWorkWithValue = null;
			bool isSubordinatedLevel = false;

			// A subordinate level is only flagged. Each selection or view element present gets a
			// warning, and the flag is passed on to the entity manager conversion.
			if (LevelNodeIsSuborLevel(levelLevelName))
			{
				isSubordinatedLevel = true;
				levelWorkWithValue = string.Format("Subordinated level found:{0}. In GeneXusXEv1 subordinated level is displayed in tab general. Select to remove or keep this node", levelLevelName);
				if (levelSelectionNode != null)
					LogInstanceWarning(levelSelectionNode, levelWorkWithValue);
				if (workingViewLevelNode != null)
					LogInstanceWarning(workingViewLevelNode, levelWorkWithValue);
			}

			// Appending a new name attribute replaces any existing one, so each element starts
			// with an empty name before the branch below sets it.
			if (workingViewLevelNode != null)
				workingViewLevelNode.Attributes.Append(workingViewLevelNode.OwnerDocument.CreateAttribute("name"));

			if (levelSelectionNode != null)
				levelSelectionNode.Attributes.Append(levelSelectionNode.OwnerDocument.CreateAttribute("name"));

			// The main level gets default names, and its old view web panel is queued as obsolete.
			// Other levels take their old view or selection name from oldSettingsFile with an "H"
			// prefix, so an old name "ViewOrder" becomes "HViewOrder".
			if (mainTransactionName == levelLevelName)
			{
				if (workingViewLevelNode != null)
				{
					workingViewLevelNode.Attributes["name"].Value = "<default>";
					obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(oldSettingsFile.GetViewName(levelLevelName))));
				}
				if (levelSelectionNode != null)
				{
					levelSelectionNode.Attributes["name"].Value = "<default>";
				}
			}
			else
			{
				if (workingViewLevelNode != null)
				{
					workingViewLevelNode.Attributes["name"].Value = "H" + oldSettingsFile.GetViewName(levelLevelName);
				}
				if (levelSelectionNode != null)
				{
					levelSelectionNode.Attributes["name"].Value = "H" + oldSettingsFile.GetSelectionName(levelLevelName);
				}
			}

			// Both conversions run only after the names above have been assigned.
			if (levelSelectionNode != null)
			{
				ConvertSelectionNode(instanceNode, levelNode, levelSelectionNode, instanceName);
			}
			if (workingViewLevelNode != null)
			{
				ConvertEntityManagerNode(instanceNode, levelNode, workingViewLevelNode, isSubordinatedLevel, instanceName);
			}
		}

		/// <summary>
		/// Marks the selection with the instance name under ConvertedFrom90InstanceName, then
		/// normalizes isMain, description and caption in place. All three attributes must be
		/// present, because their values are read directly.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			ConvertMasterPageProperty(selectionNode);

			XmlAttribute isMainSelectionAttr;

			isMainSelectionAttr = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			isMainSelectionAttr.Value = instanceName;
			selectionNode.Attributes.Append(isMainSelectionAttr);

			// The comparison ignores case, so "False" also becomes "<default>"; any other value is
			// kept.
			if (selectionNode.Attributes["isMain"].Value.ToLower() == "false")
			{
				selectionNode.Attributes["isMain"].Value = "<default>";
			}

			// Description is resolved before caption, so an empty caption below falls back to the
			// level's description instead of "<default>".
			if (selectionNode.Attributes["description"].Value == "<default>")
			{
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;
			}

			// Quote stripping and the empty-caption fallback exclude each other, so a caption of
			// just "'" ends up empty and stays empty.
			if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value == string.Empty)
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;
			}
			// Runs last, after every attribute edit above, and passes "workWith" as the second
			// argument.
			ConvertMemberNameProperty(selectionNode, "workWith");
		}

	}
}
