/*
 * Converts an old pattern instance XML file into the new instance layout and merges it with any
 * existing pattern instance it must be appended to. The main method first renames KB objects from
 * a transformation list, then uses the same list to rewrite object references in action nodes and,
 * later, in user code. It moves each level's workWith and entityManager nodes under the
 * transaction node and deletes the level nodes. It also clears elements from the appended instance
 * that came from this same file before copying that instance's nodes back in. The methods share
 * inherited state such as currentModel, patternInstanceToAppend and the log, which is opened first
 * and released last.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Documents;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.UI.WorkWithActions;
using System.IO;
using Artech.Common;
using Artech.DocumentParsers.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Helpers.Language;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common;
using Artech.Architecture.Language;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;


namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			XmlElement transactionNode = null;
			XmlNode instanceNode = null;
			XmlNode workWithNode1 = null;
			XmlNode entityManager = null;
			XmlDocument appendDocument = null;

			int pos;

			// Example: for a directory "C:\A\Templates\User\B", the substring keeps
			// "C:\A\Templates", because 9 is the length of "Templates"; a match at index 0 is not
			// trimmed.
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			pos = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (pos > 0) //File is located in node User
			{
				instanceBasePath = instanceBasePath.Substring(0, pos + 9);
			}

			XmlDocument doc = oldInstanceFile.Document;

			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);
			FindOldSettingsFile();

			// This transformation list drives the renames below, the gxobject updates and the
			// post-conversion pass.
			BaseCollection<ObjectTransformation> objs = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance, oldInstanceFile);

			// Rename the objects of the old instance
			foreach (ObjectTransformation objT in objs)
			{
				KBObject obj = KBObject.Get(currentModel, objT.ObjClass, new QualifiedName(objT.OldName));
				// A rename happens only when the old object exists and the new name is still free,
				// so running the conversion again does not rename twice or overwrite an object.
				if (obj != null && KBObject.Get(currentModel, objT.ObjClass, new QualifiedName(objT.NewName)) == null)
				{
					obj.Name = objT.NewName;
					// SDT collection item names follow the new name, e.g. "Customer" gives
					// "CustomerItem".
					if (objT.ObjClass == ObjClass.SDT)
					{
						(obj as SDT).SDTStructure.Root.CollectionItemName = objT.NewName + "Item";
					}
					Log("Renaming object " + objT.OldName + " to " + objT.NewName);
					obj.Save();
				}
			}

			/*
			  The application of pattern require the existence of
			  a dummy web panel. It is created when it does not exist (210451)
			*/
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
			// The dummy panel is created once and reused on later conversions.
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}

			// These passes rewrite the whole document before the instance and level nodes are read
			// below.
			GlobalPreInstanceValidation(doc);
			ObjectsInActionsUpdate(doc.DocumentElement, objs);
			GlobalReplacement(doc);

			// An instance element must exist; if it is missing, the next line throws a
			// NullReferenceException.
			instanceNode = doc.DocumentElement.SelectSingleNode("//instance");
			transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceNode, transactionNode);

			foreach (XmlElement levelnode in instanceNode.SelectNodes("level"))
			{
				ConvertLevelNode(instanceNode, levelnode, oldInstanceFile.FileName);
				XmlNode workWithLevelNode = levelnode.SelectSingleNode("workWith");
				XmlNode entityManagerLevelNode = levelnode.SelectSingleNode("entityManager");
				// Both nodes belong to the same document, so AppendChild moves them out of the
				// level node rather than copying them.
				if (workWithLevelNode != null)
					transactionNode.AppendChild(workWithLevelNode);

				if (entityManagerLevelNode != null)
				{
					transactionNode.AppendChild(entityManagerLevelNode);
					XmlNode descriptionAttributeNode = levelnode.SelectSingleNode("descriptionAttribute");
					// This only warns when both description attributes exist and their names
					// differ; the conversion continues either way.
					if (descriptionAttributeNode != null &&
						_mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
						descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transactionNode,
							String.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
								descriptionAttributeNode.Attributes["name"].Value,
								_mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelnode.Attributes["name"].Value)
				{
					transactionNode.AppendChild(GenerateSingleEntityManager(levelnode));
				}

				// The level node is removed once its useful children have been moved to the
				// transaction node.
				RemoveNodes(levelnode, "descriptionAttribute");
				instanceNode.RemoveChild(levelnode);
			}

			PostActionConversionFixReservedWords(instanceNode);

			RemoveNodes(doc.DocumentElement, "//view");
			RemoveNodes(doc.DocumentElement, "//prompt");
			RemoveObsoleteAttributes(doc.DocumentElement, "//*");

			PostConversionMain(doc, objs);

			// This must run before serializing the appended instance, so that elements converted
			// earlier from this same file are not copied back as duplicates.
			FixPatternInstanceToAppend(patternInstanceToAppend, oldInstanceFile.FileName);

			if (patternInstanceToAppend != null)
			{
				// Nodes from this serialized document belong to another XmlDocument, so each is
				// passed through ImportNode before it is inserted.
				appendDocument = patternInstanceToAppend.PatternPart.Document.Serialize().OwnerDocument;
				workWithNode1 = transactionNode.SelectSingleNode("workWith");
				entityManager = transactionNode.SelectSingleNode("entityManager");

				foreach (XmlElement workWithNode in appendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					// Every imported node goes before the same reference node, captured before the
					// loop, so appended nodes keep their source order and sit ahead of the
					// converted ones.
					if (workWithNode1 != null)
						transactionNode.InsertBefore(doc.ImportNode(workWithNode, true), workWithNode1);
					else
						transactionNode.AppendChild(doc.ImportNode(workWithNode, true));
				}

				foreach (XmlElement entityManagerNode in appendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManager != null)
						transactionNode.InsertBefore(doc.ImportNode(entityManagerNode, true), entityManager);
					else
						transactionNode.AppendChild(doc.ImportNode(entityManagerNode, true));
				}

				XmlNode appendTransactionNode = appendDocument.SelectSingleNode("//transaction");
				// This assumes the appended transaction carries an updateTransaction attribute; it
				// copies only the "Apply ES Style" value.
				if (appendTransactionNode != null && appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		/// <summary>
		/// Removes from the transaction of the patterninstancetoappend object
		/// the elements converted from the given instance file, keeping the
		/// conversion warnings and errors
		/// </summary>
		/// <param name="patternInstanceToAppend"></param>
		/// <param name="instanceFileName"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
				return;

			// If either the appended instance or its transaction element is missing, nothing is
			// removed.
			PatternInstanceElement transaction = (PatternInstanceElement)patternInstanceToAppend.PatternPart.Document["transaction"];

			if (transaction == null)
				return;

			BaseCollection<PatternInstanceElement> elementToRemove = new BaseCollection<PatternInstanceElement>();

			//The warning and error are kept in conversion process (187951)
			foreach (PatternInstanceElement oldElements in transaction.Elements)
			{
				// Warning and error elements are always kept; every other element is checked for
				// its source file.
				switch (oldElements.Name)
				{
					case "GeneXus90ErrorToFixInConversion":
					case "GeneXus90WaringInConversion":
						continue;
					default:
						string convertedFrom = oldElements.GetAttributeValue("ConvertedFrom90InstanceName").ToString();
						// Elements with no recorded source file, or whose file name matches this
						// one ignoring case, are removed.
						if (string.IsNullOrEmpty(convertedFrom) || convertedFrom.ToLower() == instanceFileName.ToLower())
						{
							elementToRemove.Add(oldElements);
						}
						continue;
				}
			}

			// Removal happens in a second pass, so the element collection is not changed while it
			// is being enumerated.
			foreach (PatternInstanceElement f in elementToRemove)
			{
				transaction.Elements.Remove(f);
			}
		}

		/*
		* This function updates the object references of the Actions, since we are treating combos or any other objects reference, 
		*/
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Direct actions and actions nested under comboAction are both processed, with the
			// same per-action logic.
			XmlNodeList actionNodes = documentElement.SelectNodes("//actions/action");
			foreach (XmlNode node in actionNodes)
			{
				ObjectInActionUpdate(node, objectTransformationList);
			}
			//objectsList it's inside the combo's actions element.
			actionNodes = documentElement.SelectNodes("//actions/comboAction/action");
			foreach (XmlNode node in actionNodes)
			{
				ObjectInActionUpdate(node, objectTransformationList);
			}
		}

		/*
		* This function updates the object reference of the specific action.
		*/
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{			
			// Only actions with a gxobject attribute that resolves to a name are considered.
			if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				string referenceName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				// A reference is rewritten only when no web panel, transaction or procedure with
				// that name exists in the model.
				if ((referenceName != string.Empty) &&
				(KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(referenceName)) == null) &&
				(KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(referenceName)) == null) &&
				(KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(referenceName)) == null) &&
				(KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(referenceName)) == null))
				{
					bool found = false;
					// Matching ignores case, and the loop does not stop at the first hit, so the
					// last matching transformation sets the value.
					foreach (ObjectTransformation objT in objectTransformationList)
					{
						if (objT.OldName.ToLower() == referenceName.ToLowerInvariant())
						{
							actionNode.Attributes["gxobject"].Value = objT.NewName;
							found = true;
						}
					}

					//If object reference does not exists and is a combo, try a combo name using EntityManager pattern
					if (!found)
					{
						// Replace acts on every occurrence, e.g. "CustomerView" becomes
						// "CustomerEntityManager".
						string newReferenceName = referenceName.Replace("View", "EntityManager");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(newReferenceName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = newReferenceName;
							return;
						}

						//If object reference does not exists and is a combo, try a combo name WorkWith Extensions
						newReferenceName = newReferenceName.Replace("WW", "WWT");
						newReferenceName = newReferenceName.Replace("EntityManager", "EntityManagerT");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(newReferenceName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = newReferenceName;
							return;
						}

						// The message names the last candidate tried, not the original reference.
						string message = "Object " + newReferenceName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";

						LogWarning(message);

						//Add an error in the instance to manually fix the reference.
						LogInstanceError(actionNode.ParentNode.ParentNode, message);
					}
				}
			}
		}

		/*
		* This function looks in every user code and tries to convert the object references to the new object names if needed. 
		*/
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Both code attributes of each eventOrSub node are rewritten, with the node's
			// grandparent passed as context for any messages UpdateUserCode records.
			XmlNodeList userCodeNodes = documentElement.SelectNodes("//eventOrSub");
			foreach (XmlElement node in userCodeNodes)
			{
				if (node.Attributes["beginCode"] != null)
				{
					node.Attributes["beginCode"].Value = UpdateUserCode(node.Attributes["beginCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
				}
				if (node.Attributes["endCode"] != null)
				{
					node.Attributes["endCode"].Value = UpdateUserCode(node.Attributes["endCode"].Value, objectTransformationList, node.ParentNode.ParentNode);
				}
			}
		}
	}
}
