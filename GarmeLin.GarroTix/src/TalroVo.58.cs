/*
 * Converts an old pattern instance XML document into the newer instance layout inside the current
 * model. ConvertDocument sets the template base path and opens the log. It reads object renames
 * from the old settings file and applies them to the model's objects, then rewrites the instance
 * XML in a fixed order: validation, action object references, global replacement, and per-level
 * conversion whose workWith and entityManager nodes are moved under the transaction node. It
 * finishes by pruning and merging the instance being appended to and then releasing the log. The
 * steps share the fields currentModel, instanceBasePath, _mainTransactionObject,
 * mainTransactionName and patternInstanceToAppend.
 */
using Artech.Common.Collections;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Helpers;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Dependencies;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			// The path is cut just after "Templates" (9 characters), so "C:\KB\Templates\Old"
			// becomes "C:\KB\Templates"; a match at index 0 or no match leaves the directory
			// unchanged.
			int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (templatesIndex > 0)
				instanceBasePath = instanceBasePath.Substring(0, templatesIndex + 9);

			XmlDocument document = (XmlDocument)oldInstanceFile.DOMDocument;
			// The log must exist before the first Log call below and is closed by ReleaseLog at
			// the end.
			CreateLog();

			Log("Converting instance: " + oldInstanceFile.FileName);
			FindOldSettingsFile();

			Jalnora.Common.Collections.BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(
					(XmlDocument)oldSettingsFile,
					K2BPattern.EntityServices.Instance.Settings,
					oldInstanceFile
				);

			//Rename objects
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				// A rename is skipped when the old object is not in the model or when the new name
				// is already taken, so a rerun does not collide with objects renamed earlier.
				KBObject oldObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
				if (oldObject == null)
					continue;

				if (KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) != null)
					continue;

				oldObject.Name = objectTransformation.NewName;
				// For an SDT the collection item name follows the new name, so "Customer" gives
				// "CustomerItem".
				if (objectTransformation.Type == ObjClass.SDT)
					(oldObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";

				Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
				oldObject.Save();
			}

			// The placeholder web panel is reused if present and created only once, as a web
			// component in the LanviRa folder with empty events and rules.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
				// Saving here makes the placeholder visible to later lookups by name, so a second
				// conversion finds it instead of creating another.
				_dummyWebPanelObject.Save();
			}

			// Action references are rewritten after validation and before the global replacement,
			// while the gxobject values still hold the old names that the rename list matches.
			GlobalPreInstanceValidation(document);
			ObjectsInActionsUpdate(document.DocumentElement, objectTransformationList);
			GlobalReplacement(document);

			XmlNode instanceNode = document.DocumentElement.SelectSingleNode("//instance");

			//Update Transaction Node
			XmlElement patternTransactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceNode, patternTransactionNode);

			//Convert each Level node
			foreach (XmlElement levelElement in instanceNode.SelectNodes("level"))
			{
				// ConvertLevelNode leaves its results as workWith and entityManager children of
				// the level; AppendChild below moves them out of the level into the transaction
				// node.
				ConvertLevelNode(instanceNode, levelElement, Path.GetFileName(oldInstanceFile.FileName));

				XmlNode newWorkWith = levelElement.SelectSingleNode("workWith");
				XmlNode newEntityManager = levelElement.SelectSingleNode("entityManager");

				if (newWorkWith != null)
					patternTransactionNode.AppendChild(newWorkWith);

				if (newEntityManager != null)
				{
					patternTransactionNode.AppendChild(newEntityManager);

					XmlNode newDescriptionAttribute = levelElement.SelectSingleNode("descriptionAttribute");
					// The warning fires only when both description attributes exist and their
					// names differ; nothing is changed.
					if (newDescriptionAttribute != null
						&& _mainTransactionObject.Structure.Root.DescriptionAttribute != null
						&& newDescriptionAttribute.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(patternTransactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
							newDescriptionAttribute.Attributes["name"].Value,
							_mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelElement.Attributes["name"].Value)
				{
					patternTransactionNode.AppendChild(GenerateSingleEntityManager(levelElement));
				}

				// Each level is removed once its useful children are moved, so no level nodes
				// remain in the converted instance.
				RemoveNodes(levelElement, "descriptionAttribute");
				instanceNode.RemoveChild(levelElement);
			}

			PostActionConversionFixReservedWords(instanceNode);

			RemoveNodes(document.DocumentElement, "//view");
			RemoveNodes(document.DocumentElement, "//prompt");
			ReplaceSubstringInUdmDocument(document.DocumentElement, "//*");

			PostConversionMain(document, objectTransformationList);

			// This call returns at once when there is no instance to append, so it is safe before
			// the null check below.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FileName));

			if (patternInstanceToAppend != null)
			{
				var xmlConfDoc = (XmlDocument)patternInstanceToAppend.PatternPart.Instance.ConfigurationFile.DOMDocument;
				XmlNode workWithNode = patternTransactionNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = patternTransactionNode.SelectSingleNode("entityManager");

				foreach (XmlElement workWithElement in xmlConfDoc.DocumentElement.SelectNodes("//workWith"))
				{
					// Imported entries go before the converted workWith node so the appended
					// instance's entries come first; when the converted one is absent they are
					// added at the end.
					if (workWithNode != null)
						patternTransactionNode.InsertBefore(document.ImportNode(workWithElement, true), workWithNode);
					else
						patternTransactionNode.AppendChild(document.ImportNode(workWithElement, true));
				}

				foreach (XmlElement entityManagerElement in xmlConfDoc.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
						patternTransactionNode.InsertBefore(document.ImportNode(entityManagerElement, true), entityManagerNode);
					else
						patternTransactionNode.AppendChild(document.ImportNode(entityManagerElement, true));
				}

				var nmsp = xmlConfDoc.SelectSingleNode("//transaction");
				// Only the "Apply ES Style" value is carried over from the appended instance; any
				// other value leaves the converted setting as it is.
				if (nmsp != null && nmsp.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					patternTransactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}
		/// <summary>
		/// Fix the 90 InstanceToAppend 
		/// </summary>
		/// <param name="patternInstanceToAppend"></param>
		/// <param name="instanceFileName"></param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			// Removes from the appended instance's transaction node every child that came from
			// this same file or carries no source name, so a reconversion replaces rather than
			// duplicates it.
			if (patternInstanceToAppend == null)
				return;

			PatternInstanceElement transactionNode = patternInstanceToAppend.PatternPart.Instance.SelectSingleElement("transaction");
			if (transactionNode == null)
				return;

			BaseCollection<PatternInstanceElement> nodeToRemoveList = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement element in transactionNode.Children)
			{
				// The error and warning marker children are always kept, whatever their source
				// name.
				if (element.Name == "GeneXus90ErrorToFixInConversion")
					continue;
				if (element.Name == "GeneXus90WaringInConversion")
					continue;

				// The comparison ignores case, so "Invoice.xml" matches "INVOICE.XML".
				if (string.IsNullOrEmpty(element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString())
					|| element.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
				{
					// Matches are collected first and removed in a second loop so the Children
					// collection is not changed while it is being enumerated.
					nodeToRemoveList.Add(element);
				}
			}

			foreach (var nodeToRemove in nodeToRemoveList)
			{
				transactionNode.Children.Remove(nodeToRemove);
			}
		}
		#region helperMethods
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Both plain actions and actions nested in a comboAction are updated.
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
				ObjectInActionUpdate(actionNode, objectTransformationList);
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
				ObjectInActionUpdate(actionNode, objectTransformationList);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Resolves the gxobject reference of one action to an existing object name, first
			// through the rename list and then through name patterns, logging an error on the
			// instance when neither works.
			if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

				// Only names that match no existing web panel, transaction or procedure are
				// rewritten.
				if ((objectName != string.Empty
					&&
					KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) == null
					&&
					KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) == null
					&&
					KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null
					&&
					KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) == null))
				{
					bool actionUpdated = false;
					foreach (ObjectTransformation objectTransformation in objectTransformationList)
					{
						// The match ignores case; if several entries match, the last one's new
						// name is the one kept.
						if (objectTransformation.OldName.ToLower() == objectName.ToLowerInvariant())
						{
							actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
							actionUpdated = true;
						}
					}

					if (!actionUpdated)
					{
						// Replace is case-sensitive and changes every occurrence, so
						// "CustomerView" becomes "CustomerEntityManager".
						objectName = objectName.Replace("View", "EntityManager");

						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = objectName;
							return;
						}

						// The second guess adds a "T": "WWCustomer" becomes "WWTCustomer" and
						// "CustomerEntityManager" becomes "CustomerEntityManagerT".
						objectName = objectName.Replace("WW", "WWT");
						objectName = objectName.Replace("EntityManager", "EntityManagerT");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = objectName;
							return;
						}

						string logWarningMessage = "Object " + objectName + "referenced in property GXObject does not exists. Action "
							                           + actionNode.Attributes["name"].Value + ".";
						LogWarning(logWarningMessage);
						// The error is attached to the action's grandparent, the element that owns
						// the actions list, so it appears in the instance itself as well as in the
						// log.
						LogInstanceError(actionNode.ParentNode.ParentNode, logWarningMessage);
					}
				}
			}

		}

		/// <summary>
		/// Rewrites the beginCode and endCode user code of every eventOrSub element through
		/// UpdateUserCode, passing the element's grandparent as context; elements lacking either
		/// attribute keep it absent.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			//User code update.
			foreach (XmlElement userCodeElement in documentElement.SelectNodes("//eventOrSub"))
			{
				//beginCode
				if (userCodeElement.Attributes["beginCode"] != null)
					userCodeElement.Attributes["beginCode"].Value = UpdateUserCode(userCodeElement.Attributes["beginCode"].Value, objectTransformationList, userCodeElement.ParentNode.ParentNode);

				//endCode
				if (userCodeElement.Attributes["endCode"] != null)
					userCodeElement.Attributes["endCode"].Value = UpdateUserCode(userCodeElement.Attributes["endCode"].Value, objectTransformationList, userCodeElement.ParentNode.ParentNode);
			}
		}
		#endregion
	}
}
