/*
 * Converts an older pattern instance file into the current instance XML layout and merges it with
 * an existing instance, if one is set. It reads the file, opens a log, loads the old settings and
 * builds a list of object renames. It then renames model objects and makes sure a placeholder web
 * panel exists. Next it rewrites the XML: it moves each level's workWith and entityManager nodes
 * under the transaction element and strips obsolete nodes. Finally it imports nodes from the
 * instance to append, after pruning that instance's stale transaction children. The log is created
 * near the start and released only at the very end.
 */
using System;
using System.Xml;

using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Declares no fields of its own; the base path, model, settings file, log and instance to
	/// append come from PatternImportHelper and are shared by the steps below.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = System.IO.Path.GetDirectoryName(oldInstanceFile.FileName);
			string instanceName = System.IO.Path.GetFileNameWithoutExtension(oldInstanceFile.FileName);

			// Trims the folder to end at "Templates" when that word occurs after the start, e.g.
			// "C:\a\Templates\x" gives index 5 and keeps the first 5 + 9 characters,
			// "C:\a\Templates".
			int actPosition = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (actPosition > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, actPosition + 9);
			}
			XmlDocument instanceDocument = oldInstanceFile.ToXmlDocument();
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);
			FindOldSettingsFile();
			// Each transformation pairs an old qualified name and class with a new name; the same
			// list drives the renames below, the action updates and PostConversionMain.
			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, (PatternSettings)K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			#region Replacement
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				// Skips entries whose old object is gone; a repeated entry for the same old name
				// is therefore skipped once the first rename succeeds.
				var kbObj = (KBObject)currentModel.Objects.Get(objectTransformation.OldClType, new QualifiedName(objectTransformation.OldQName));
				if (kbObj == null)
				{
					continue;
				}
				// Leaves the object alone if an object of the same class already has the new name,
				// so a rename never collides.
				if (currentModel.Objects.Get(objectTransformation.OldClType, new QualifiedName(objectTransformation.NewName)) != null)
				{
					continue;
				}
				kbObj.Name = objectTransformation.NewName;
				// A structured type's collection item name follows the new name, e.g. "Order"
				// becomes "OrderItem".
				if (objectTransformation.OldClType == ObjClass.SDT)
				{
					(kbObj as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
				}
				Log("Renaming object " + objectTransformation.OldQName + " to " + objectTransformation.NewName);
				kbObj.Save();
			}
			#endregion

			#region : Dummy WebPanelObject Creation
			// Looking the panel up by its fixed name lets repeated conversions reuse one
			// placeholder instead of creating another each time.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel((KBModel)currentModel);
				_dummyWebPanelObject.Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}
			#endregion

			// Validation, action renaming and global replacement run on the raw document, before
			// any level nodes are moved.
			GlobalPreInstanceValidation(instanceDocument);
			ObjectsInActionsUpdate(instanceDocument.DocumentElement, objectTransformationList);
			GlobalReplacement(instanceDocument);
			// The search for "//instance" covers the whole document, not just children of the
			// root.
			XmlElement instanceElement = instanceDocument.DocumentElement.SelectSingleNode("//instance") as XmlElement;
			XmlElement transactionElement = (XmlElement)instanceElement.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(instanceElement, transactionElement);

			#region Level Conversion
			foreach (XmlElement levelElement in instanceElement.SelectNodes("level"))
			{
				ConvertLevelNode(instanceElement, levelElement, instanceName);
				XmlNode workWithElement = levelElement.SelectSingleNode("workWith");
				XmlNode singleEntityManagerElement = levelElement.SelectSingleNode("entityManager");
				if (workWithElement != null)
				{
					// AppendChild on a node of the same document moves it, so the node survives
					// when its level is removed below.
					transactionElement.AppendChild(workWithElement);
				}
				if (singleEntityManagerElement != null)
				{
					transactionElement.AppendChild(singleEntityManagerElement);
					XmlNode descriptionAttributeElement = levelElement.SelectSingleNode("descriptionAttribute");
					// A differing description attribute is only logged as a warning; conversion
					// carries on.
					if (descriptionAttributeElement != null
						&& _mainTransactionObject.Structure.Root.DescriptionAttribute != null
						&& descriptionAttributeElement.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(
							transactionElement
							, String.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
								descriptionAttributeElement.Attributes["name"].Value
								, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelElement.Attributes["name"].Value)
				{
					transactionElement.AppendChild(GenerateSingleEntityManager(levelElement));
				}
				RemoveNodes(levelElement, "descriptionAttribute");
				// Once its useful children are moved, the level node itself is dropped from the
				// instance.
				instanceElement.RemoveChild(levelElement);
			}
			PostActionConversionFixReservedWords(instanceElement);
			#endregion

			// These paths match view and prompt nodes anywhere in the document.
			RemoveNodes(instanceDocument.DocumentElement, "//view");
			RemoveNodes(instanceDocument.DocumentElement, "//prompt");
			RemoveReservedWordsPartialAttributes(instanceDocument.DocumentElement, "//*");

			PostConversionMain(instanceDocument, objectTransformationList);

			// Called before the null check below, because the method itself returns early when
			// there is nothing to append.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, instanceName);

			if (patternInstanceToAppend != null)
			{
				// The instance to append lives in a separate document, so its nodes are
				// deep-copied with ImportNode before insertion.
				XmlDocument documentToAppend = (XmlDocument)((PatternInstance)patternInstanceToAppend).PatternPart.RootElement.ToXml().OwnerDocument;
				// Captured once, so imported nodes go before the original ones in their own order,
				// e.g. imported A and B with existing C give A, B, C.
				XmlNode currentWorkWithElement = transactionElement.SelectSingleNode("workWith");
				XmlNode currentEntityManagerElement = transactionElement.SelectSingleNode("entityManager");

				#region WorkWith Append
				foreach (XmlElement workWithToAppend in documentToAppend.DocumentElement.SelectNodes("//workWith"))
				{
					if (currentWorkWithElement != null)
					{
						transactionElement.InsertBefore(instanceDocument.ImportNode(workWithToAppend, true), currentWorkWithElement);
					}
					else
					{
						transactionElement.AppendChild(instanceDocument.ImportNode(workWithToAppend, true));
					}
				}
				#endregion

				#region EntityManager Append
				foreach (XmlElement entityManagerToAppend in documentToAppend.DocumentElement.SelectNodes("//entityManager"))
				{
					if (currentEntityManagerElement != null)
					{
						transactionElement.InsertBefore(instanceDocument.ImportNode(entityManagerToAppend, true), currentEntityManagerElement);
					}
					else
					{
						transactionElement.AppendChild(instanceDocument.ImportNode(entityManagerToAppend, true));
					}
				}
				#endregion

				XmlNode appendTransactionElement = documentToAppend.SelectSingleNode("//transaction");
				// Only switches the setting to "Apply ES Style"; it never switches it back.
				if (appendTransactionElement != null
					&& appendTransactionElement.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionElement.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		#region Private Methods

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
			{
				return;
			}

			// Only children of the transaction element are considered for removal.
			PatternInstanceElement patternInstanceToRemove = patternInstanceToAppend.PatternPart.RootElement.GetChild("transaction");
			if (patternInstanceToRemove == null)
			{
				return;
			}

			BaseCollection<PatternInstanceElement> patternInstancesToRemove = new BaseCollection<PatternInstanceElement>();

			foreach (PatternInstanceElement pi in patternInstanceToRemove.Children)
			{
				// Children carrying either conversion comment are kept as they are.
				if (pi.Comment == "GeneXus90WaringInConversion")
				{
					continue;
				}

				if (pi.Comment == "GeneXus90ErrorToFixInConversion")
				{
					continue;
				}

				// Children with an empty source instance name are removed.
				if (string.IsNullOrEmpty(pi.ExtendedProperties["ConvertedFrom90InstanceName"].ToString()))
				{
					patternInstancesToRemove.Add(pi);
					continue;
				}

				// Children converted earlier from a file of the same name are removed, compared
				// case-insensitively, e.g. "Customer" and "customer".
				if (pi.ExtendedProperties["ConvertedFrom90InstanceName"].ToString().ToLower() == instanceFileName.ToLower())
				{
					patternInstancesToRemove.Add(pi);
				}
			}
			// Removal happens in a second loop so the child list is not changed while it is being
			// enumerated.
			foreach (PatternInstanceElement pi in patternInstancesToRemove)
			{
				patternInstanceToRemove.Children.Remove(pi);
			}
		}
		#endregion

		#region Overrides


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// "//actions/action" matches only actions directly under an actions node, so actions
			// inside comboAction need the second query.
			foreach (XmlNode action in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(action, objectTransformationList);
			}
			foreach (XmlNode action in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(action, objectTransformationList);
			}
		}
		#endregion
	}
}
