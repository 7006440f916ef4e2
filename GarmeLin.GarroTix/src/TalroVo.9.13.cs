/*
 * Converts tab elements of an old entity-manager XML instance into the pattern's tab format. It
 * edits the passed XML in place and relies on members inherited from PatternImportHelper, such as
 * currentModel, mainTransactionName, oldSettingsFile and instanceBasePath. Grid tabs get a related
 * transaction resolved against the knowledge base, a complete modes element and a new name.
 * Default grid tabs copy their attributes and transaction from a separate instance file on disk,
 * after removing fixed-data and primary-key attributes. User-defined tabs have their web component
 * and parameters renamed and checked, and no objects are ever reported as obsolete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Errors;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Resolves the tab's transaction, makes sure all four mode flags exist, then renames the
		/// tab from its wcname value before applying the subWorkWith format.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertGridTab(XmlElement levelElement, XmlElement entityManagerTab, XmlNode entityManagerNode)
		{
			string transactionName = string.Empty;
			XmlNode node = null;
			string oldTransactionName;
			string instanceName;
			string msg;
			XmlNode levelGridTabsNode;
			XmlAttribute displayAtt = null;
			XmlAttribute updateAtt = null;
			XmlAttribute deleteAtt = null;
			XmlAttribute insertAtt = null;
			XmlAttribute displayInLevelAtt = null;
			XmlAttribute updateInLevelAtt = null;
			XmlAttribute deleteInLevelAtt = null;
			XmlAttribute insertInLevelAtt = null;

			// An empty result means the tab carries no transaction node; that case falls back to
			// the knowledge base's main transaction.
			transactionName = GetTabTransactionName(entityManagerTab);
			if (transactionName == "")
			{
				//change transaction node if grid has not transaction node

				msg = "View  " + entityManagerNode.Attributes["name"].Value + " Tab Code: " + entityManagerTab.Attributes["name"].Value + " ObjectName: " + entityManagerTab.Attributes["wcname"].Value + ",  doesn't contain transaction node. Instance transaction node is added. Please verify transaction node is correct.";
				LogInstanceWarning(entityManagerTab, msg);

				// The fallback transaction is only a guess, so Insert, Update, Delete and Display
				// are all forced to False, overwriting any values already present.
				transactionName = mainTransactionInKBName;

				levelGridTabsNode = entityManagerTab.SelectSingleNode("modes");
				if (levelGridTabsNode.Attributes["Insert"] == null)
				{
					insertAtt = levelGridTabsNode.OwnerDocument.CreateAttribute("Insert");
					levelGridTabsNode.Attributes.Append(insertAtt);
				}
				levelGridTabsNode.Attributes["Insert"].Value = "False";

				if (levelGridTabsNode.Attributes["Update"] == null)
				{
					updateAtt = levelGridTabsNode.OwnerDocument.CreateAttribute("Update");
					levelGridTabsNode.Attributes.Append(updateAtt);
				}
				levelGridTabsNode.Attributes["Update"].Value = "False";

				if (levelGridTabsNode.Attributes["Delete"] == null)
				{
					deleteAtt = levelGridTabsNode.OwnerDocument.CreateAttribute("Delete");
					levelGridTabsNode.Attributes.Append(deleteAtt);
				}
				levelGridTabsNode.Attributes["Delete"].Value = "False";

				if (levelGridTabsNode.Attributes["Display"] == null)
				{
					displayAtt = levelGridTabsNode.OwnerDocument.CreateAttribute("Display");
					levelGridTabsNode.Attributes.Append(displayAtt);
				}
				levelGridTabsNode.Attributes["Display"].Value = "False";
			}
			else
			{
				transactionName = GetTransactionNameInKB(transactionName);
			}

			SetRelatedTransactionInTab(entityManagerTab, transactionName);

			// This pass adds only the mode flags that are still missing, defaulting them to False;
			// existing values, including those just forced above, are kept.
			node = entityManagerTab.SelectSingleNode("modes");
			if (node == null)
			{
				//create node and assing values
				node = entityManagerTab.OwnerDocument.CreateElement("modes");
				entityManagerTab.AppendChild(node);
			}

			if (node.Attributes["Insert"] == null)
			{
				insertInLevelAtt = node.OwnerDocument.CreateAttribute("Insert");
				insertInLevelAtt.Value = "False";
				node.Attributes.Append(insertInLevelAtt);
			}

			if (node.Attributes["Update"] == null)
			{
				updateInLevelAtt = node.OwnerDocument.CreateAttribute("Update");
				updateInLevelAtt.Value = "False";
				node.Attributes.Append(updateInLevelAtt);
			}

			if (node.Attributes["Delete"] == null)
			{
				deleteInLevelAtt = node.OwnerDocument.CreateAttribute("Delete");
				deleteInLevelAtt.Value = "False";
				node.Attributes.Append(deleteInLevelAtt);
			}

			if (node.Attributes["Display"] == null)
			{
				displayInLevelAtt = node.OwnerDocument.CreateAttribute("Display");
				displayInLevelAtt.Value = "False";
				node.Attributes.Append(displayInLevelAtt);
			}

			// Description must be copied from name before name is overwritten below, or the
			// original tab name would be lost.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			oldTransactionName = (string)oldSettingsFile.GetAttribute(mainTransactionName, transactionName);
			instanceName = entityManagerTab.Attributes["wcname"].Value;

			// A tab whose wcname equals the transaction name stored in the old settings becomes
			// the default tab; any other gets an H prefix, e.g. wcname Orders becomes HOrders.
			if (instanceName == oldTransactionName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = string.Concat("H", instanceName);
			}

			ApplyPropertyToFormatTab(entityManagerTab, "subWorkWith");
		}

		/// <summary>
		/// Returns the name unchanged when an object with that name exists in the model, otherwise
		/// the name with a T prefix, e.g. Customer becomes TCustomer. The prefixed name is not
		/// checked for existence.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetTransactionNameInKB(string relatedTransactionName)
		{
			if (currentModel.GetObject(new QualifiedName("", relatedTransactionName)) == null) //Transaction is not in KB
			{
				relatedTransactionName = string.Concat("T", relatedTransactionName);
			}

			return relatedTransactionName;
		}

		/// <summary>
		/// Replaces the tab's attributes with those of a base instance file, pruned by
		/// FixDefaultGridAttributes, and copies that file's transaction only when the tab has none.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertDefaultGridTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			XmlDocument instanceDoc = null;
			string fileName;
			XmlNode instanceTransactionNode = null;

			XmlNode referencedAttributesNode = null;
			XmlNode attributesNode;

			instanceDoc = new XmlDocument();

			// The file path is instanceBasePath joined with the baseinstance value plus the
			// .GarroTix extension, e.g. baseinstance Grid1 gives Grid1.GarroTix under that folder.
			fileName = string.Concat(Path.Combine(instanceBasePath, entityManagerTab.Attributes["baseinstance"].Value), ".GarroTix");
			if (!File.Exists(fileName))
			{
				throw new ApplicationException("Default Grid instance " + fileName + "not found");
			}

			instanceDoc.Load(fileName);
			// Conversion runs on the loaded document before any nodes are read, so the copied
			// attributes are already in converted form.
			ConvertAttributesAndVariables(instanceDoc);

			//attributes section
			referencedAttributesNode = instanceDoc.SelectSingleNode("//selection/attributes");
			if (referencedAttributesNode == null)
			{
				throw new ApplicationException("Default Grid instance " + fileName + " doesn´t have selection node");
			}

			// Pruning happens on the source document before ImportNode, so the imported copy no
			// longer contains the removed attributes.
			FixDefaultGridAttributes(levelElement.SelectSingleNode("view/fixedData"), referencedAttributesNode);

			//attributes node
			attributesNode = entityManagerTab.OwnerDocument.ImportNode(referencedAttributesNode, true);
			// An existing attributes element is replaced as a whole, not merged.
			if (entityManagerTab.SelectSingleNode("attributes") == null)
			{
				entityManagerTab.AppendChild(attributesNode);
			}
			else
			{
				entityManagerTab.ReplaceChild(attributesNode, entityManagerTab.SelectSingleNode("attributes"));
			}

			// A transaction element already on the tab takes precedence over the one in the
			// instance file.
			if (entityManagerTab.SelectSingleNode("transaction") == null)
			{
				instanceTransactionNode = instanceDoc.SelectSingleNode("Pattern/instance/transaction");
				if (instanceTransactionNode != null)
				{
					entityManagerTab.AppendChild(entityManagerTab.OwnerDocument.ImportNode(instanceTransactionNode, true));
				}
			}
		}

		/// <summary>
		/// Removes from referencedAttributesNode every attribute listed in fixedData and every
		/// primary-key attribute of the main transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void FixDefaultGridAttributes(XmlNode fixedData, XmlNode referencedAttributesNode)
		{
			Transaction keyTransaction;

			// The main transaction is looked up by name first and then with a T prefix, matching
			// the naming used by GetTransactionNameInKB.
			keyTransaction = (Transaction)currentModel.GetObject(new QualifiedName(mainTransactionName));
			if (keyTransaction == null)
			{
				keyTransaction = (Transaction)currentModel.GetObject(new QualifiedName("T" + mainTransactionName));
			}

			// With no fixedData element this pass is skipped and only primary-key attributes are
			// removed.
			if (fixedData != null)
			{
				IEnumerator usedAttributes = fixedData.SelectNodes("attributes/attribute").GetEnumerator();
				try
				{
					while (usedAttributes.MoveNext())
					{
						XmlNode nodeAttributes = (XmlNode)usedAttributes.Current;
						XmlNode memberNode = MemberXmlNode(nodeAttributes.Attributes["attribute"].Value, referencedAttributesNode);
						if (memberNode != null)
						{
							referencedAttributesNode.RemoveChild(memberNode);
						}
					}
				}
				finally
				{
					IDisposable disposable = usedAttributes as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}

			// Only the root level's primary key is used, so keys of nested levels stay in the
			// grid.
			IEnumerator<TransactionAttribute> enumerator = (from row in ((TransactionLevel)keyTransaction.Structure.Root).PrimaryKey select row).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					TransactionAttribute attribute = enumerator.Current;

					// Entries are matched on the ObjClass.Attribute name, a hyphen and the
					// complete attribute name, the same form the attribute values take in the
					// instance file.
					XmlNode memberNode = MemberXmlNode(ObjClass.Attribute.ToString() + "-" + GetCompleteObjectName(attribute.Attribute.Name), referencedAttributesNode);

					if (memberNode == null)
					{
						continue;
					}

					referencedAttributesNode.RemoveChild(memberNode);
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns the first attribute child whose attribute value equals attName exactly, or null
		/// if none matches; callers therefore remove one entry per match.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private XmlNode MemberXmlNode(string attName, XmlNode referencedAttributesNode)
		{
			XmlNode foundAttributeNode = null;
			IEnumerator attributeIterator = referencedAttributesNode.SelectNodes("attribute").GetEnumerator();
			try
			{
				while (attributeIterator.MoveNext())
				{
					XmlNode attribute = (XmlNode)attributeIterator.Current;

					if (attName == attribute.Attributes["attribute"].Value)
					{
						foundAttributeNode = attribute;
						break;
					}
				}
			}
			finally
			{
				IDisposable disposable = attributeIterator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			return foundAttributeNode;
		}

		/// <summary>
		/// Renames wcname to gxobject and parameters to arguments, checks that the referenced web
		/// panel exists, and logs argument values that are neither attributes nor variables.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ConvertUserDefinedTab(XmlElement levelElement, XmlElement entityManagerTab)
		{
			string webpanelName;
			string messageEvent;
			// Description is set from name before any renaming, as in ConvertGridTab.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			ChangeAttributeName(entityManagerTab, "wcname", "gxobject");

			webpanelName = GetCompleteObjectName(entityManagerTab.Attributes["gxobject"].Value.ToString());

			// The existence check adds the H prefix to the complete object name, the same prefix
			// ConvertGridTab gives grid tab names.
			if (currentModel.GetObject(new QualifiedName(string.Concat("H", webpanelName))) == null)
			{
				//webpanel does not exist in knowledge base. It is set to dummy webpanel.

				messageEvent = string.Format("User defined webpanel {0} does´nt exist in knowledge base. WebComponent is set to dummy object. Please fix gxobject property", entityManagerTab.Attributes["gxobject"].Value.ToString());
				// A missing panel is replaced by the dummy web panel so conversion can continue,
				// and both a general warning and an instance error are logged.
				entityManagerTab.Attributes["gxobject"].Value = _dummyWebPanelObject.Name;
				LogWarning(messageEvent);
				LogInstanceError(entityManagerTab, messageEvent);
			}

			ApplyPropertyToFormatTab(entityManagerTab, "gxobject", ObjClass.WebPanel);

			// Renames run child first: parameter elements are renamed while the path
			// parameters/parameter still matches, and only then is the parent renamed.
			ChangeNodesAttributeName(entityManagerTab, "parameters/parameter", "name", "value");

			ChangeNodeName(entityManagerTab, "parameters/parameter", "argument");

			ChangeNodeName(entityManagerTab, "parameters", "arguments");

			//verify argument values
			IEnumerator valueIterator = entityManagerTab.SelectNodes("arguments/argument").GetEnumerator();
			try
			{
				while (valueIterator.MoveNext())
				{
					// An argument is accepted if the model has an attribute with that name;
					// otherwise it passes only if it contains an ampersand, which marks a
					// variable.
					string argument = ((XmlNode)valueIterator.Current).Attributes["value"].Value;

					//if argument value is not a variable then it is an expresion.Instance must fix argument
					if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, argument) != null)
					{
						continue;
					}

					if (argument.Contains("&"))
					{
						continue;
					}

					// Anything else is treated as an expression and logged as an instance error,
					// without stopping the conversion.
					LogInstanceError(entityManagerTab, string.Format("Argument {0} is an expresion. If the expresion contains an attribute, instanciate attribute in event start . LoadAllTabs subroutine does not have base table", argument));
				}
			}
			finally
			{
				IDisposable disposable = valueIterator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}

			ApplyPropertyToFormatTab(entityManagerTab, "userDefined");
		}

		/// <summary>
		/// Always returns a new empty list, so nothing is reported as obsolete for this pattern.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IEnumerable<KBObjectNameKey> GetObsoleteObjects(PatternInstance instance, OldInstanceFile instanceFile)
		{
			return new List<KBObjectNameKey>();
		}
	}
}
