/*
 * Converts an old pattern instance XML document into the newer layout and applies object renames
 * to the knowledge base model. ConvertDocument drives the whole run: it opens a log, renames model
 * objects from the transformation list, makes sure a placeholder web panel exists and rewrites
 * action object references. It then moves each level's workWith and entityManager nodes under the
 * single transaction node and drops the level. Afterwards it prunes view and prompt nodes and
 * obsolete attributes; when an instance to append exists, it clears that instance's conversion
 * messages for this file and merges its workWith and entityManager parts into the converted
 * document. The log is opened at the start of the call and released at its end.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// The class is not partial, so fields used here but not declared, such as currentModel,
	/// instanceBasePath, mainTransactionName and patternInstanceToAppend, come from the base helper
	/// and are shared between these methods.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// The steps run in a fixed order: renames are saved to the model before action references
		/// are checked, so ObjectInActionUpdate can find the new names, and every level is consumed
		/// before view and prompt nodes are pruned.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = PatternImportHelper.GetDirectory(oldInstanceFile.FullPath);
			// Cuts the base path right after the Templates folder name, since 9 is the length of
			// "Templates"; for example C:\KB\Templates\Sub gives C:\KB\Templates, while no match
			// or a match at index 0 leaves the path unchanged.
			int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (templatesIndex > 0)
				instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);

			XmlDocument document = oldInstanceFile.Document;
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FullPath);

			//Obtaining Object transformations for all the objects inside the instance
			FindOldSettingsFile();
			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			foreach (ObjectTransformation ObjectToUpdate in objectTransformationList)
			{
				// A rename is skipped when the old object is missing or an object with the new
				// name already exists, so a second run neither renames again nor collides.
				KBObject objectRenamed = KBObject.Get(currentModel, ObjectToUpdate.ObjectType, new QualifiedName(ObjectToUpdate.OldName));
				if (objectRenamed == null)
					continue;
				if (KBObject.Get(currentModel, ObjectToUpdate.ObjectType, new QualifiedName(ObjectToUpdate.NewName)) != null)
					continue;
				objectRenamed.Name = ObjectToUpdate.NewName;
				// The SDT collection item name follows the new name, for example NewName Orders
				// gives OrdersItem.
				if (ObjectToUpdate.ObjectType == ObjClass.SDT)
					(objectRenamed as SDT).SDTStructure.Root.CollectionItemName = ObjectToUpdate.NewName + "Item";
				Log("Renaming object " + ObjectToUpdate.OldName + " to " + ObjectToUpdate.NewName);
				objectRenamed.Save();
			}

			// The placeholder web panel is reused if the model already has it; otherwise it is
			// created with empty rules and events, marked as a web component and saved.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				_dummyWebPanelObject.Rules.Source = string.Empty;
				_dummyWebPanelObject.Events.Source = string.Empty;
				_dummyWebPanelObject.SetPropertyValue("Folder", "LanviRa");
				_dummyWebPanelObject.SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}

			GlobalPreInstanceValidation(document);
			ObjectsInActionsUpdate(document.DocumentElement, objectTransformationList);
			GlobalReplacement(document);

			XmlNode instanceNode = document.DocumentElement.SelectSingleNode("//instance");
			XmlElement transactionDestinationSource = (XmlElement)instanceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceNode, transactionDestinationSource);

			// The levels are copied into a list first because each one is removed from
			// instanceNode at the end of its own iteration.
			List<XmlElement> levelNodes = instanceNode.SelectNodes("level").Cast<XmlElement>().ToList();
			foreach (XmlElement levelNode in levelNodes)
			{//Start Levels Loop
				ConvertLevelNode(instanceNode, levelNode, Path.GetFileName(oldInstanceFile.FullPath));
				XmlNode workWithSource = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerSource = levelNode.SelectSingleNode("entityManager");
				// AppendChild detaches the node from the level, so workWith and entityManager are
				// moved under the transaction node, not copied.
				if (workWithSource != null)
					transactionDestinationSource.AppendChild(workWithSource);
				if (entityManagerSource != null)
				{
					transactionDestinationSource.AppendChild(entityManagerSource);
					XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
					// A mismatch is only logged; the level's descriptionAttribute is removed below
					// either way.
					if (descriptionAttributeNode != null &&
						_mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
						descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transactionDestinationSource, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					transactionDestinationSource.AppendChild(GenerateSingleEntityManager(levelNode));
				}
				RemoveNodes(levelNode, "descriptionAttribute");
				instanceNode.RemoveChild(levelNode);
			}//End Levels Loop

			PostActionConversionFixReservedWords(instanceNode);
			// Pruning runs after all levels are processed and uses XPath over the whole document.
			RemoveNodes(document.DocumentElement, "//view");
			RemoveNodes(document.DocumentElement, "//prompt");
			RemoveObsoleteAttributes(document.DocumentElement, "//*");
			PostConversionMain(document, objectTransformationList);

			// The appended instance's conversion messages for this file are cleared before its
			// parts are merged in.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FullPath));
			if (patternInstanceToAppend != null)
			{
				// These parts belong to another XmlDocument, so each one is deep-copied with
				// ImportNode before it is added here.
				XmlDocument appendDocument = patternInstanceToAppend.Document.DocumentElement.ToXmlElement().OwnerDocument;
				XmlNode workWithDestinationSource = transactionDestinationSource.SelectSingleNode("workWith");
				XmlNode entityManagerDestinationSource = transactionDestinationSource.SelectSingleNode("entityManager");

				// When the transaction already has a workWith, the appended one replaces it;
				// otherwise the appended one is added.
				foreach (XmlElement partNode in appendDocument.DocumentElement.SelectNodes("//workWith"))
				{//Start WorkWith Loop
					if (workWithDestinationSource == null)
					{//Add Node
						transactionDestinationSource.AppendChild(document.ImportNode(partNode, true));
					}
					else
					{//Replace Node
						transactionDestinationSource.ReplaceChild(document.ImportNode(partNode, true), workWithDestinationSource);
					}
				}//End workWith Loop

				foreach (XmlElement entityManagerNode in appendDocument.DocumentElement.SelectNodes("//entityManager"))
				{//Start EntityManager Loop
					if (entityManagerDestinationSource == null)
					{//Add Node
						transactionDestinationSource.AppendChild(document.ImportNode(entityManagerNode, true));
					}
					else
					{//Replace Node
						transactionDestinationSource.ReplaceChild(document.ImportNode(entityManagerNode, true), entityManagerDestinationSource);
					}
				}//End EntityManager Loop

				XmlNode appendTransactionNode = appendDocument.SelectSingleNode("//transaction");
				// Only the Apply ES Style value of the appended transaction is carried over; any
				// other value leaves the converted transaction unchanged.
				if (appendTransactionNode != null && appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionDestinationSource.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}
			ReleaseLog();
		}


		/// <summary>
		/// Removes children of the appended instance's transaction element whose
		/// ConvertedFrom90InstanceName is empty or equals instanceFileName ignoring case. Elements
		/// named GeneXus90ErrorToFixInConversion or GeneXus90WaringInConversion are kept whatever
		/// that attribute holds. Without a transaction element nothing changes.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null) return;
			PatternInstanceElement docExpectedStuff = patternInstanceToAppend.Document.DocumentElement.GetChildElement("transaction");
			if (docExpectedStuff == null) return;//Already Converted

			// Matches are collected first and removed afterwards, so Children is not modified
			// while it is being enumerated.
			BaseCollection<PatternInstanceElement> toRemove = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement messageElement in docExpectedStuff.Children)
			{
				if (messageElement.Name == "GeneXus90ErrorToFixInConversion")
					continue;
				if (messageElement.Name == "GeneXus90WaringInConversion")
					continue;
				if (string.IsNullOrEmpty(messageElement.Attributes["ConvertedFrom90InstanceName"].ToString()) ||
					messageElement.Attributes["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
				{
					toRemove.Add(messageElement);
				}
			}
			foreach (PatternInstanceElement messageElement in toRemove)
			{
				docExpectedStuff.Children.Remove(messageElement);//Remove only the one that we are seeking, just in case, we don't want to do more harm that what's neeeded
			}
		}

		/// <summary>
		/// Visits actions directly under an actions node and those nested in a comboAction; actions
		/// in other places are not updated.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
		}

		/// <summary>
		/// Leaves a reference alone when it names an existing web panel, transaction or procedure.
		/// Otherwise it tries the transformation list, then name rewrites, and finally logs a
		/// warning and an instance error on the action's grandparent node.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] == null || ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) == null)
				return;

			string gxObject = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
			if (gxObject != string.Empty &&
				KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) == null &&
				KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxObject)) == null &&
				KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObject)) == null &&
				KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObject)) == null)
			{
				bool transformed = false;
				foreach (ObjectTransformation objectTransformation in objectTransformationList)
				{
					// Old names match ignoring case and the loop does not stop at a match, so the
					// last matching transformation sets the value.
					if (objectTransformation.OldName.ToLower() == gxObject.ToLowerInvariant())
					{
						actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
						transformed = true;
					}
				}
				if (!transformed)
				{
					// Fallback rewrites: CustomerView becomes CustomerEntityManager; if no such
					// web panel exists, CustomerEntityManagerT is tried, and a WW prefix turns
					// into WWT, as in WWCustomer to WWTCustomer.
					gxObject = gxObject.Replace("View", "EntityManager");
					if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
					{
						actionNode.Attributes["gxobject"].Value = gxObject;
						return;
					}
					gxObject = gxObject.Replace("WW", "WWT");
					gxObject = gxObject.Replace("EntityManager", "EntityManagerT");
					if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObject)) != null)
					{
						actionNode.Attributes["gxobject"].Value = gxObject;
						return;
					}
					// The message names the last candidate tried, not the original reference.
					string message = "Object " + gxObject + " referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
					LogWarning(message);
					LogInstanceError(actionNode.ParentNode.ParentNode, message);
				}
			}
		}

		/// <summary>
		/// Passes the beginCode and endCode of every eventOrSub element through UpdateUserCode,
		/// with the element's grandparent as context; an element without one of these attributes
		/// has only the other one updated.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement codeElement in documentElement.SelectNodes("//eventOrSub"))
			{
				if (codeElement.Attributes["beginCode"] != null)
				{
					codeElement.Attributes["beginCode"].Value = UpdateUserCode(codeElement.Attributes["beginCode"].Value, objectTransformationList, codeElement.ParentNode.ParentNode);
				}
				if (codeElement.Attributes["endCode"] != null)
				{
					codeElement.Attributes["endCode"].Value = UpdateUserCode(codeElement.Attributes["endCode"].Value, objectTransformationList, codeElement.ParentNode.ParentNode);
				}
			}
		}

	}
}
