/*
 * Rewrites a pattern instance XML document in place, converting an older layout into a newer one.
 * AddEntityManager builds an entityManager element with one general component when the document
 * has none. ConverParameters and UpdateTransactionNodeProperties adjust parameters and map
 * transaction settings from the instance node onto the transaction node. ConvertLevelNode names
 * each level's selection and view nodes and then hands them to ConvertSelectionNode and
 * ConvertEntityManagerNode. These methods read inherited state such as mainTransactionName,
 * mainTransactionInKBName, currentModel and oldSettingsFile, which nothing here sets.
 */
using System.Xml;
using System;

using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;

using Artech.Packages.Patterns.Objects;

using Artech.Architecture.Common;
using Artech.Architecture.Language;
using Artech.Architecture.Language.Commands.UI;
using System.Collections.Generic;
using Artech.Architecture.Language.Services;

using GarmeLin.K2B.Common.Instance;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Entities;
using System.Linq;
using Artech.Common.Helpers;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AddEntityManager(XmlDocument instanceFile)
		{
			string instanceCode;

			// The "//entityManager" query searches the whole document, so when any such element
			// already exists the method changes nothing, and a second call adds no duplicate.
			XmlNode specificNode = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "entityManager")) as XmlNode;
			if (specificNode == null)
			{
				// The document must hold a transaction element with a name attribute; otherwise
				// this line throws NullReferenceException.
				instanceCode = instanceFile.DocumentElement.SelectSingleNode(string.Format("//{0}", "transaction")).Attributes["name"].Value;
				// Keeps the text after the first colon and then drops the last character, so
				// "x:Abc;" becomes "Abc". With no colon, IndexOf gives -1 and the whole name is
				// kept. If this step leaves an empty string, the Remove(-1) on the next line
				// throws.
				instanceCode = instanceCode.Substring(instanceCode.IndexOf(':') + 1);
				instanceCode = instanceCode.Remove(instanceCode.Length - 1);

				// The new entityManager is attached to the first instance element found anywhere
				// in the document. If there is none, the AppendChild at the end throws.
				XmlNode generalNode = instanceFile.DocumentElement.SelectSingleNode("//instance") as XmlNode;

				//Create tab general
				XmlNode nodeGeneral = instanceFile.CreateNode(XmlNodeType.Element, "general", "") as XmlNode;
				XmlAttribute attrName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				// The value is set as the plain marker, and XmlAttribute escapes it when the file
				// is written. This matches the "<default>" used in ConvertLevelNode.
				attrName.Value = "<default>";
				XmlAttribute attrCode = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "code", "");
				attrCode.Value = "General";
				XmlAttribute attrDescription = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				attrDescription.Value = "General";
				nodeGeneral.Attributes.Append(attrName);
				nodeGeneral.Attributes.Append(attrCode);
				nodeGeneral.Attributes.Append(attrDescription);

				// Builds the nesting entityManager, then components, then general.
				XmlNode nodeEntityManager = instanceFile.CreateNode(XmlNodeType.Element, "entityManager", "") as XmlNode;
				XmlNode nodeComponents = instanceFile.CreateNode(XmlNodeType.Element, "components", "") as XmlNode;
				nodeComponents.AppendChild(nodeGeneral);
				nodeEntityManager.AppendChild(nodeComponents);

				//Add default attributtes to EnityManager node
				XmlAttribute attrEMName = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "name", "");
				attrEMName.Value = "<default>";
				// backToWorkWith is fixed to True and masterPage to the default marker. caption
				// and description both take the instanceCode derived above.
				XmlAttribute attrEMGoBack = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "backToWorkWith", "");
				attrEMGoBack.Value = "True";
				XmlAttribute attrEMMasterPage = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "masterPage", "");
				attrEMMasterPage.Value = "<default>";
				XmlAttribute attrCaption = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "caption", "");
				attrCaption.Value = instanceCode;
				XmlAttribute attrHelp = (XmlAttribute)instanceFile.CreateNode(XmlNodeType.Attribute, "description", "");
				attrHelp.Value = instanceCode;
				nodeEntityManager.Attributes.Append(attrEMName);
				nodeEntityManager.Attributes.Append(attrEMGoBack);
				nodeEntityManager.Attributes.Append(attrEMMasterPage);
				nodeEntityManager.Attributes.Append(attrCaption);
				nodeEntityManager.Attributes.Append(attrHelp);

				// Only the in-memory document changes. Saving it is left to the caller.
				generalNode.AppendChild(nodeEntityManager);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConverParameters(XmlDocument instanceFile)
		{
			// The same fix, with the "name" and "basedOn" attribute names, is applied to parameter
			// elements under selection, tab and view nodes.
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name", "basedOn");
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name", "basedOn");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendAttributeWithValue(XmlNode currentNode, string attributeName, string attributeValue)
		{
			XmlAttribute attr = null;
			// The attribute is created from the node's own document so it can be appended there.
			// If the node already has an attribute of that name, XmlAttributeCollection.Append
			// replaces it.
			attr = currentNode.OwnerDocument.CreateAttribute(attributeName);
			attr.Value = attributeValue;
			currentNode.Attributes.Append(attr);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string AfterNavigationValue(XmlNode instanceNode, string property)
		{
			// The comparison is case-insensitive through ToLower, so "Go To View" maps to
			// "EntityManager" and "Continue in Transaction" maps to "Return to Caller". Any other
			// value is returned unchanged, keeping its case. A missing attribute throws
			// NullReferenceException.
			if (instanceNode.Attributes[property].Value.ToLower().Equals("go to view"))
				return "EntityManager";
			else if (instanceNode.Attributes[property].Value.ToLower().Equals("continue in transaction"))
				return "Return to Caller";
			else
				return instanceNode.Attributes[property].Value;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void UpdateTransactionNodeProperties(XmlNode instanceNode, XmlElement transactionNode)
		{
			// These checks are case-sensitive. Both old values end up as "Apply ES Style", but
			// only "Do not update" logs a warning.
			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Apply K2BWW Style"))
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";

			if (instanceNode.Attributes["updateTransaction"].Value.Equals("Do not update"))
			{
				instanceNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				LogInstanceWarning(transactionNode, "Update transaction property changed from Do not update to Apply ES Style.");
			}

			// The rename must come first, because the following lines read and check the
			// "transaction" attribute rather than "name".
			RenameAttribute(transactionNode, "name", "transaction");

			// When the name in the KB differs from the instance's name, the KB name replaces it.
			// The check on the next line then validates that final name.
			if (mainTransactionInKBName != mainTransactionName)
				transactionNode.Attributes["transaction"].Value = mainTransactionInKBName;

			CheckObjectReference(transactionNode, "transaction", Jalnora.Genexus.Common.ObjClass.Transaction);

			// enumerations come in unordered way
			AppendAttributeWithValue(transactionNode, "updateTransaction", instanceNode.Attributes["updateTransaction"].Value);
			// generateSlotsForFK is copied verbatim. The three after-navigation values go through
			// AfterNavigationValue's mapping.
			AppendAttributeWithValue(transactionNode, "generateSlotsForFK", instanceNode.Attributes["generateSlotsForFK"].Value);
			AppendAttributeWithValue(transactionNode, "afterInsert", AfterNavigationValue(instanceNode, "afterInsert"));
			AppendAttributeWithValue(transactionNode, "afterUpdate", AfterNavigationValue(instanceNode, "afterUpdate"));
			AppendAttributeWithValue(transactionNode, "afterDelete", AfterNavigationValue(instanceNode, "afterDelete"));

			ConvertChildNodes(transactionNode, "parameters");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool LevelNodeIsSuborLevel(string levelName)
		{
			Transaction trnBase = GetTransactionObject(mainTransactionName);
			// Only the direct child levels of the root are scanned. A level counts when
			// SubLevelBasedOn for it differs from mainTransactionName and its name equals
			// levelName exactly, case included. The method returns false when no level matches.
			foreach (TransactionLevel lvls in trnBase.Structure.Root.Levels)
			{
				if (mainTransactionName != SubLevelBasedOn(lvls))
				{
					if (lvls.Name.Equals(levelName))
						return true;
				}
			}
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public Transaction GetTransactionObject(string mainTransactionName)
		{
			Transaction trnBase;
			// The name is first tried as given and then with a "T" prefix, so "Customer" falls
			// back to "TCustomer". When neither is found, the result is null. The parameter hides
			// the field of the same name, and callers here pass that field.
			trnBase = (Transaction)currentModel.Objects.Get(new QualifiedName(mainTransactionName));
			if (trnBase == null)
				trnBase = (Transaction)currentModel.Objects.Get(new QualifiedName(string.Format("T{0}", mainTransactionName)));
			if (trnBase == null)
				return null;

			return trnBase;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertLevelNode(XmlNode instanceNode, XmlElement levelNode, string instanceName)
		{
			XmlElement viewNode;
			string levelName;
			bool isSubLevel;
			// Only direct children named selection and view are considered, and either may be
			// absent.
			XmlElement selectionNode = (XmlElement)levelNode.SelectSingleNode("selection");
			viewNode = (XmlElement)levelNode.SelectSingleNode("view");
			levelName = levelNode.Attributes["name"].Value;
			isSubLevel = false;

			if (LevelNodeIsSuborLevel(levelName))
			{
				isSubLevel = true;
				string msg = string.Format("{0}:{1}. {2}. {3}", "Subordinated level found", levelName, "In GeneXusXEv1 subordinated level is displayed in tab general", "Select to remove or keep this node");

				if (selectionNode != null) LogInstanceWarning(selectionNode, msg);
				if (viewNode != null) LogInstanceWarning(viewNode, msg);
			}

			// An empty name attribute is appended, replacing any existing one. Both branches below
			// then fill it in for every node that is present.
			if (viewNode != null) viewNode.Attributes.Append(viewNode.OwnerDocument.CreateAttribute("name"));
			if (selectionNode != null) selectionNode.Attributes.Append(selectionNode.OwnerDocument.CreateAttribute("name"));

			if (mainTransactionName == levelName)
			{
				if (viewNode != null)
				{
					viewNode.Attributes["name"].Value = "<default>";
					// On the main level the view gets the default name. The web panel with the old
					// view name is recorded in obsoleteObjects.
					obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(GetOldViewName(oldSettingsFile, levelName))));
				}
				if (selectionNode != null) selectionNode.Attributes["name"].Value = "<default>";
			}
			else
			{
				// Other levels take the old name from oldSettingsFile prefixed with "H", so an old
				// view name "ViewX" becomes "HViewX".
				if (viewNode != null) viewNode.Attributes["name"].Value = string.Format("H{0}", GetOldViewName(oldSettingsFile, levelName));
				if (selectionNode != null) selectionNode.Attributes["name"].Value = string.Format("H{0}", GetOldSelectionName(oldSettingsFile, levelName));
			}

			// The conversions run only after the names are set. isSubLevel is passed along so the
			// view conversion can treat subordinated levels differently.
			if (selectionNode != null)
				ConvertSelectionNode(instanceNode, levelNode, selectionNode, instanceName);
			if (viewNode != null)
				ConvertEntityManagerNode(instanceNode, levelNode, viewNode, isSubLevel, instanceName);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertSelectionNode(XmlNode instanceNode, XmlElement levelElement, XmlElement selectionNode, string instanceName)
		{
			XmlAttribute attrInstance;
			ConvertMasterPageProperty(selectionNode);

			// Stores the source instance name on the selection node as
			// ConvertedFrom90InstanceName.
			attrInstance = selectionNode.OwnerDocument.CreateAttribute("ConvertedFrom90InstanceName");
			attrInstance.Value = instanceName;
			selectionNode.Attributes.Append(attrInstance);

			// "false" in any case becomes "<default>", while "true" is left alone.
			if (selectionNode.Attributes["isMain"].Value.ToLower().Equals("false"))
				selectionNode.Attributes["isMain"].Value = "<default>";

			// A default description is replaced by the level's own description, which the caption
			// step below may reuse.
			if (selectionNode.Attributes["description"].Value.Equals("<default>"))
				selectionNode.Attributes["description"].Value = levelElement.Attributes["description"].Value;

			// Quotes are stripped, so the caption It's "x" becomes Its x. Because of the else-if,
			// a caption made only of quotes ends up empty and does not take the description.
			if (selectionNode.Attributes["caption"].Value.Contains("'") || selectionNode.Attributes["caption"].Value.Contains("\""))
			{
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("'", "");
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["caption"].Value.Replace("\"", "");
			}
			else if (selectionNode.Attributes["caption"].Value.Equals(string.Empty))
				selectionNode.Attributes["caption"].Value = selectionNode.Attributes["description"].Value;

			// The workWith attribute is removed last, after the other attributes have been read
			// and updated.
			RemoveAttribute(selectionNode, "workWith");
		}
	}
}
