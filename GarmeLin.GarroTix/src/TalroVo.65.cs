/*
 * Rewrites a pattern instance XML document and applies matching changes to the model.
 * ConvertDocument renames the model objects in a transformation list and makes sure a web panel
 * with a fixed name exists. It then rewrites object references in actions and moves each level's
 * workWith and entityManager nodes under the main transaction element. Finally it removes view and
 * prompt nodes and merges nodes from an instance being appended to. Renames run before action
 * references are rewritten, so ObjectInActionUpdate no longer finds the old names in the model and
 * maps them through the same list.
 */
using System;
using System.IO;
using System.Xml;

using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Order matters throughout: renames, then action rewrites, then level folding, then
		/// post-processing, then the merge of the appended instance. Each step reads XML or model
		/// state left by the one before it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			int position;

			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.InstanceFullName);
			position = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			// Cuts the directory back to the end of the first "Templates" segment (9 characters
			// long); for example "C:\KB\Templates\Sub" becomes "C:\KB\Templates". A path that
			// starts with "Templates" (position 0) or lacks it is kept whole, and the search is
			// case-sensitive.
			if (position > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, position + 9);
			}

			XmlDocument xmlInstanceDocument = oldInstanceFile.GetOriginalDocumentToConvert();
			// The log is created before the first Log call and released only at the end of this
			// method.
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.InstanceFullName);
			FindOldSettingsFile();
			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			//Rename objects
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				KBObject kbObjectToTransform = KBObject.Get(currentModel, objectTransformation.Class, new QualifiedName(objectTransformation.OldName));
				// An entry whose old object is missing from the model is skipped without logging.
				if (kbObjectToTransform == null)
				{
					continue;
				}
				// If an object already has the new name, the rename is skipped and the old object
				// keeps its name, so actions that reference it are left as they are.
				if (KBObject.Get(currentModel, objectTransformation.Class, new QualifiedName(objectTransformation.NewName)) != null)
				{
					continue;
				}
				kbObjectToTransform.Name = objectTransformation.NewName;
				// For SDTs the collection item name follows the new name, e.g. "Customers" becomes
				// "CustomersItem".
				if (objectTransformation.Class == ObjClass.SDT)
				{
					(kbObjectToTransform as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
				}
				Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
				kbObjectToTransform.Save();
			}

			// Looked up by name first, so the web panel is created and saved only once per model.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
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

			GlobalPreInstanceValidation(xmlInstanceDocument);
			ObjectsInActionsUpdate(xmlInstanceDocument.DocumentElement, objectTransformationList);
			GlobalReplacement(xmlInstanceDocument);

			// Takes the first instance element anywhere in the document; transaction must be its
			// direct child.
			XmlElement instanceRoot = (XmlElement)xmlInstanceDocument.DocumentElement.SelectSingleNode("//instance");
			XmlElement mainTransactionTemplate = (XmlElement)instanceRoot.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceRoot, mainTransactionTemplate);

			string instanceFileName = Path.GetFileName(oldInstanceFile.InstanceFullName);
			// Each level is merged into the transaction template and then removed from the
			// instance root. AppendChild moves workWith and entityManager out of the level rather
			// than copying them.
			foreach (XmlElement instanceElement in instanceRoot.SelectNodes("level"))
			{
				ConvertLevelNode(instanceRoot, instanceElement, instanceFileName);

				XmlNode workWithNode = instanceElement.SelectSingleNode("workWith");
				XmlNode entityManagerNode = instanceElement.SelectSingleNode("entityManager");

				if (workWithNode != null)
				{
					mainTransactionTemplate.AppendChild(workWithNode);
				}
				if (entityManagerNode != null)
				{
					mainTransactionTemplate.AppendChild(entityManagerNode);
					XmlNode descriptionAttributeNode = instanceElement.SelectSingleNode("descriptionAttribute");
					// The names are compared only when the level and the transaction both have a
					// description attribute; a mismatch is logged as a warning on the template and
					// the conversion goes on.
					if (descriptionAttributeNode != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
					{
						string transactionName = _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name;
						if (descriptionAttributeNode.Attributes["name"].Value != transactionName)
						{
							LogInstanceWarning(mainTransactionTemplate, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, transactionName));
						}
					}
				}
				else if (mainTransactionName == instanceElement.Attributes["name"].Value)
				{
					mainTransactionTemplate.AppendChild(GenerateSingleEntityManager(instanceElement));
				}
				RemoveNodes(instanceElement, "descriptionAttribute");
				instanceRoot.RemoveChild(instanceElement);
			}

			// These run after all levels are folded, so view and prompt nodes are removed from the
			// whole document, including those that were moved.
			PostActionConversionFixReservedWords(instanceRoot);
			RemoveNodes(xmlInstanceDocument.DocumentElement, "//view");
			RemoveNodes(xmlInstanceDocument.DocumentElement, "//prompt");
			UpdateNodes(xmlInstanceDocument.DocumentElement, "//*");
			PostConversionMain(xmlInstanceDocument, objectTransformationList);

			FixPatternInstanceToAppend(patternInstanceToAppend, instanceFileName);

			// The appended instance lives in a different XmlDocument, so its workWith and
			// entityManager nodes are imported. Each imported node either replaces the current
			// node of that kind or is appended when there is none.
			if (patternInstanceToAppend != null)
			{
				XmlDocument instanceToAppendDocument = patternInstanceToAppend.PatternPart.RootElement.Node.OwnerDocument;
				XmlNode currentWorkWithNode = mainTransactionTemplate.SelectSingleNode("workWith");
				XmlNode currentEntityManagerNode = mainTransactionTemplate.SelectSingleNode("entityManager");

				foreach (XmlElement workWithElement in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (currentWorkWithNode != null)
					{
						mainTransactionTemplate.ReplaceChild(xmlInstanceDocument.ImportNode(workWithElement, true), currentWorkWithNode);
					}
					else
					{
						mainTransactionTemplate.AppendChild(xmlInstanceDocument.ImportNode(workWithElement, true));
					}
				}
				foreach (XmlElement entityManagerElement in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (currentEntityManagerNode != null)
					{
						mainTransactionTemplate.ReplaceChild(xmlInstanceDocument.ImportNode(entityManagerElement, true), currentEntityManagerNode);
					}
					else
					{
						mainTransactionTemplate.AppendChild(xmlInstanceDocument.ImportNode(entityManagerElement, true));
					}
				}

				XmlNode actionsGXObjectUpdateTransactionNode = instanceToAppendDocument.SelectSingleNode("//transaction");
				// The Apply ES Style setting on the appended transaction is carried over; any
				// other value leaves the current one unchanged.
				if (actionsGXObjectUpdateTransactionNode != null && actionsGXObjectUpdateTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					mainTransactionTemplate.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		/// <summary>
		/// Keeps error and warning markers and any child tagged with a different source instance.
		/// It drops children with an empty source name or one matching instanceFileName, ignoring
		/// case. Matches are collected first and removed afterwards so Children is not changed
		/// while it is being enumerated.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
			{
				return;
			}
			PatternInstanceElement transactionTemplate = patternInstanceToAppend.PatternPart.RootElement.SelectSinglePatternElement("transaction");
			if (transactionTemplate == null)
			{
				return;
			}
			BaseCollection<PatternInstanceElement> elementsToRemove = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement childNode in transactionTemplate.Children)
			{
				if (childNode.Type == "GeneXus90ErrorToFixInConversion")
				{
					continue;
				}
				if (childNode.Type == "GeneXus90WaringInConversion")
				{
					continue;
				}
				if (string.IsNullOrEmpty(childNode.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()) || childNode.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
				{
					elementsToRemove.Add(childNode);
				}
			}
			foreach (PatternInstanceElement commentNode in elementsToRemove)
			{
				transactionTemplate.Children.Remove(commentNode);
			}
		}

		/// <summary>
		/// Two separate queries are needed because //actions/action matches only direct children of
		/// actions, not actions nested in a comboAction.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			XmlNodeList nodes;
			nodes = documentElement.SelectNodes("//actions/action");
			foreach (XmlNode node in nodes)
			{
				ObjectInActionUpdate(node, objectTransformationList);
			}
			nodes = (XmlNodeList)documentElement.SelectNodes("//actions/comboAction/action");
			foreach (XmlNode node in nodes)
			{
				ObjectInActionUpdate(node, objectTransformationList);
			}
		}

		/// <summary>
		/// Rewrites the gxobject attribute only when the referenced name is not empty and no web
		/// panel, transaction or procedure of that name exists in the model.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] != null)
			{
				if (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
				{
					string gxObject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
					if ((gxObject != String.Empty) && (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(gxObject)) == null) && (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Transaction, new QualifiedName(gxObject)) == null) && (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new QualifiedName(gxObject)) == null) && (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.Procedure, new QualifiedName(gxObject)) == null))
					{
						bool found = false;
						// Names are compared case-insensitively and the list is not stopped at the
						// first match, so the last matching entry decides the new name.
						foreach (ObjectTransformation objectTransformation in objectTransformationList)
						{
							if (objectTransformation.OldName.ToLower() == gxObject.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
								found = true;
							}
						}
						if (!found)
						{
							// Fallbacks when no transformation matches: "CustomerView" is tried
							// first as "CustomerEntityManager" and then as
							// "CustomerEntityManagerT". Replace changes every occurrence, so
							// "WWCustomer" is tried as "WWTCustomer".
							gxObject = gxObject.Replace("View", "EntityManager");
							if (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObject;
							}
							else
							{
								gxObject = gxObject.Replace("WW", "WWT");
								gxObject = gxObject.Replace("EntityManager", "EntityManagerT");
								if (Jalnora.Architecture.Common.Objects.KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
								{
									actionNode.Attributes["gxobject"].Value = gxObject;
								}
								else
								{
									string logMessage = "Object " + gxObject + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
									LogWarning(logMessage);
									// The error is attached to the action's grandparent: the
									// element that holds actions for a plain action, or the
									// actions element for an action inside a comboAction.
									LogInstanceError(actionNode.ParentNode.ParentNode, logMessage);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs UpdateUserCode over the beginCode and endCode attributes of every eventOrSub
		/// element in the document. Each call receives the element's grandparent, and a missing
		/// attribute is left absent.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement node in documentElement.SelectNodes("//eventOrSub"))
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
