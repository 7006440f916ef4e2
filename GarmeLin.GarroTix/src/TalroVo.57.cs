/*
 * Converts an older pattern instance file into the current pattern's XML layout and renames the
 * knowledge-base objects it refers to. ConvertDocument drives the pass: it renames objects from
 * the transformation list, makes sure a dummy web panel exists, and rewrites action object
 * references. It then moves each level's workWith and entityManager nodes under the transaction
 * element, drops the level, and strips view and prompt nodes. Last, it merges workWith and
 * entityManager elements from patternInstanceToAppend, after FixPatternInstanceToAppend has pruned
 * that instance's transactions.
 */
namespace GarmeLin.GarroTix
{
	using System;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Xml;

	using Artech.Architecture.Common.Objects;
	using Artech.Common.Collections;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common;
	using Artech.Packages.Patterns.Custom;
	using Artech.Packages.Patterns.Objects;

	/// <summary>
	/// Reads inherited state it never assigns: currentModel, oldSettingsFile, mainTransactionName,
	/// _mainTransactionObject and patternInstanceToAppend.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			// Cuts the folder path just after "Templates", since 9 is that word's length. For
			// example, "C:\KB\Templates\Inst" gives index 6 and becomes "C:\KB\Templates". A path
			// with no "Templates" (-1), or one that starts with it (0), is kept as is.
			int index = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);

			if (index > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, index + 9);
			}

			// This exported document is the working copy that every later step changes in place.
			XmlDocument documentXml = (XmlDocument)(oldInstanceFile.ExportXml());

			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);

			// Runs before the transformation list is built, because that call reads
			// oldSettingsFile.
			FindOldSettingsFile();

			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, SELDAZOPattern.EntityServices.Instance.Settings, oldInstanceFile);

			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				KBObject objSource = KBObject.Get(currentModel, objectTransformation.Class, new QualifiedName(objectTransformation.OldName));

				if (objSource == null)
				{
					continue;
				}

				// Renames only when the old object exists and the new name is still free, so a
				// second run skips objects that were already renamed.
				if (KBObject.Get(currentModel, objectTransformation.Class, new QualifiedName(objectTransformation.NewName)) == null)
				{
					objSource.Name = objectTransformation.NewName;

					// An SDT's collection item name follows the new name, so "Customer" gets the
					// item name "CustomerItem".
					if (objectTransformation.Class == ObjClass.SDT)
					{
						(objSource as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
					}

					Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);

					// Each rename is saved at once, so later lookups by the new name find it.
					objSource.Save();
				}
			}

			// Looked up by fixed name, so the empty-rules, web-component panel is created only
			// when none exists yet.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("SELDAZOConversionDummyObject"));

			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = "SELDAZOConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}

			// Validation, action reference updates and global replacement run on the flat
			// document, before levels are restructured.
			GlobalPreInstanceValidation(documentXml);

			ObjectsInActionsUpdate(documentXml.DocumentElement, objectTransformationList);

			GlobalReplacement(documentXml);

			// Takes the first instance element anywhere in the document as the root for the rest
			// of the conversion.
			XmlNode documentElement = documentXml.DocumentElement.SelectSingleNode("//instance");
			XmlElement transactionElement = (XmlElement)(documentElement.SelectSingleNode("transaction"));

			UpdateTransactionNodeProperties(documentElement, transactionElement);

			XmlNodeList nodeList = documentElement.SelectNodes("level");

			foreach (XmlElement levelNode in nodeList)
			{
				ConvertLevelNode(documentElement, levelNode, Path.GetFileName(oldInstanceFile.FileName));

				XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

				if (workWithNode != null)
				{
					// Appending a node that is already in this document moves it out of the level,
					// so it is not lost when the level is removed below.
					transactionElement.AppendChild(workWithNode);
				}

				if (entityManagerNode != null)
				{
					transactionElement.AppendChild(entityManagerNode);

					XmlNode levelDescriptionAttribute = levelNode.SelectSingleNode("descriptionAttribute");

					// Warns only when both description attributes exist and their names differ by
					// case-sensitive comparison.
					if ((levelDescriptionAttribute != null) && (_mainTransactionObject.Structure.Root.DescriptionAttribute != null) && (levelDescriptionAttribute["name"].InnerText != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name))
					{
						LogInstanceWarning(transactionElement, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", levelDescriptionAttribute["name"].InnerText, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelNode["name"].InnerText)
				{
					// A level with no entityManager that names the main transaction gets one
					// generated from the level.
					transactionElement.AppendChild(this.GenerateSingleEntityManager(levelNode));
				}

				// The level's description attribute is stripped and the level detached once its
				// useful children have been moved.
				RemoveNodes(levelNode, "descriptionAttribute");
				documentElement.RemoveChild(levelNode);
			}

			this.PostActionConversionFixReservedWords(documentElement);

			// View and prompt nodes are removed anywhere in the document, and only after the
			// levels have been flattened.
			RemoveNodes(documentXml.DocumentElement, "//view");
			RemoveNodes(documentXml.DocumentElement, "//prompt");
			FixNodes(documentXml.DocumentElement, "//*");

			PostConversionMain(documentXml, objectTransformationList);

			// Prunes the append instance first, so transactions already converted from this file
			// are not merged twice.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FileName));

			if (patternInstanceToAppend != null)
			{
				XmlDocument appendDocument = patternInstanceToAppend.PatternPart.Instance.ToXml().OwnerDocument;

				// Captured before the loops, so every imported node is inserted before the same
				// existing element and keeps its source order. If none exists, the imported nodes
				// go at the end.
				XmlNode workWithNode2 = transactionElement.SelectSingleNode("workWith");
				XmlNode entityManagerNode2 = transactionElement.SelectSingleNode("entityManager");

				foreach (XmlElement appendWorkWith in appendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode2 != null)
					{
						transactionElement.InsertBefore(documentXml.ImportNode(appendWorkWith, true), workWithNode2);
						continue;
					}

					transactionElement.AppendChild(documentXml.ImportNode(appendWorkWith, true));
				}

				foreach (XmlElement appendEntityManager in appendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode2 != null)
					{
						transactionElement.InsertBefore(documentXml.ImportNode(appendEntityManager, true), entityManagerNode2);
						continue;
					}

					transactionElement.AppendChild(documentXml.ImportNode(appendEntityManager, true));
				}

				XmlNode appendTransactionNode = appendDocument.SelectSingleNode("//transaction");

				// Only the "Apply ES Style" value is carried over. Any other value leaves the
				// converted transaction's setting unchanged.
				if ((appendTransactionNode != null) && (appendTransactionNode["updateTransaction"].InnerText == "Apply ES Style"))
				{
					transactionElement["updateTransaction"].InnerText = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
			{
				return;
			}

			PatternInstanceElement transactions = (PatternInstanceElement)patternInstanceToAppend.PatternPart.Instance.GetChild("transaction");

			if (transactions == null)
			{
				return;
			}

			// Matches are collected first and removed afterwards, so Children is not changed while
			// it is enumerated.
			BaseCollection<PatternInstanceElement> transactionsList = new BaseCollection<PatternInstanceElement>();

			foreach (PatternInstanceElement transaction in transactions.Children)
			{
				if (transaction.PatternType == "GeneXus90ErrorToFixInConversion")
				{
					continue;
				}
				else if (transaction.PatternType == "GeneXus90WaringInConversion")
				{
					continue;
				}

				if (string.IsNullOrEmpty(transaction.Properties["ConvertedFrom90InstanceName"].ToString()) || (transaction.Properties["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower()))
				{
					transactionsList.Add(transaction);
				}
			}

			foreach (PatternInstanceElement transaction in transactionsList)
			{
				transactions.Children.Remove(transaction);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] == null || (ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) == null))
			{
				return;
			}

			string objectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);

			if (objectName == string.Empty)
			{
				return;
			}

			if ((KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null) || (KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(objectName)) != null) || (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) != null) || (KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(objectName)) != null))
			{
				return;
			}

			// look for current name
			bool flag = false;

			// Every matching entry is applied with a case-insensitive compare, so with duplicates
			// the last one wins.
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				if (objectTransformation.OldName.ToLower() == objectName.ToLowerInvariant())
				{
					actionNode.Attributes["gxobject"].Value = objectTransformation.NewName;
					flag = true;
				}
			}

			if (!flag)
			{
				// Falls back on naming patterns. "CustomerView" is tried as
				// "CustomerEntityManager", then as "CustomerEntityManagerT", while "WWCustomer" is
				// tried as "WWTCustomer".
				objectName = objectName.Replace("View", "EntityManager");

				if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
				{
					actionNode.Attributes["gxobject"].Value = objectName;
					return;
				}

				// look for objects with the new naming convention
				objectName = objectName.Replace("WW", "WWT");
				objectName = objectName.Replace("EntityManager", "EntityManagerT");

				if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(objectName)) != null)
				{
					actionNode.Attributes["gxobject"].Value = objectName;
					return;
				}

				string message = "Object " + objectName + " referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";

				LogWarning(message);
				// The error is attached to the action's grandparent, the element that holds the
				// actions list.
				LogInstanceError(actionNode.ParentNode.ParentNode, message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement eventSubNode in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventSubNode.Attributes["beginCode"] != null)
				{
					eventSubNode.Attributes["beginCode"].Value = base.UpdateUserCode(eventSubNode.Attributes["beginCode"].Value, objectTransformationList, eventSubNode.ParentNode.ParentNode);
				}

				if (eventSubNode.Attributes["endCode"] != null)
				{
					eventSubNode.Attributes["endCode"].Value = base.UpdateUserCode(eventSubNode.Attributes["endCode"].Value, objectTransformationList, eventSubNode.ParentNode.ParentNode);
				}
			}
		}
	}
}
