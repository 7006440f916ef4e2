/*
 * Converts an old pattern instance XML file into the newer entity-services layout and records each
 * step in a log that is opened at the start and released at the end. ConvertDocument first renames
 * model objects according to transformations read from the old settings file and makes sure a
 * placeholder web panel exists. It then runs validation, action-update and replacement passes, and
 * moves each level's workWith and entityManager nodes under the transaction node before deleting
 * the level. Last, it merges workWith and entityManager nodes from an instance to append, whose
 * transaction children FixPatternInstanceToAppend has already pruned.
 */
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


namespace GarmeLin.GarroTix
{

	class TalroVo :  PatternImportHelper
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			// The base path is cut to end at the first "Templates" segment, so "a\Templates\b"
			// becomes "a\Templates". A match at index 0 is left untouched because the test is
			// greater than zero.
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Name);
			int templatesIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (templatesIndex > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, templatesIndex + "Templates".Length);
			}

			XmlDocument ownerDocument = oldInstanceFile.GetDIAlgorithmAdaptedDocument();

			// The log must be created before the first Log call and is released only at the end of
			// the method.
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.Name);

			FindOldSettingsFile();
			// This relies on FindOldSettingsFile having located oldSettingsFile on the line above.
			BaseCollection<ObjectTransformation> objectTransformations = GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile, (PatternSettings)K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			// Rename the objects referenced by the instance to their new names
			foreach (ObjectTransformation objectTransformation in objectTransformations)
			{
				// A rename is skipped when the old object is missing or the new name is already
				// taken. Running the conversion again therefore neither fails nor overwrites an
				// existing object.
				KBObject objectToRename = currentModel.Objects.Get(objectTransformation.Template, new QualifiedName(objectTransformation.OldName));
				if (objectToRename == null)
				{
					continue;
				}

				if (currentModel.Objects.Get(objectTransformation.Template, new QualifiedName(objectTransformation.NewName)) != null)
				{
					continue;
				}

				objectToRename.Name = objectTransformation.NewName;
				// The SDT collection item name follows the new name, so an SDT renamed to "Orders"
				// gets the item name "OrdersItem".
				if (objectTransformation.Template == ObjClass.SDT)
				{
					(objectToRename as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";
				}

				Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
				objectToRename.Save();
			}

			// Dummy web panel
			_dummyWebPanelObject = currentModel.Objects.Get<WebPanel>(new QualifiedName("K2BConversionDummyObject"));
			// The placeholder web panel is created only once per model and reused by later
			// imports; it is saved as a web component in the LanviRa folder.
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

			// Validation, action updates and global replacement all run before the levels are
			// reshaped, so they see the original level layout.
			GlobalPreInstanceValidation(ownerDocument);

			ObjectsInActionsUpdate(ownerDocument.DocumentElement, objectTransformations);

			GlobalReplacement(ownerDocument);

			// This expects an instance element with a transaction child; if either is absent, a
			// later dereference or the cast will throw.
			XmlNode oldEntityManager = ownerDocument.DocumentElement.SelectSingleNode("//instance");
			XmlElement newEntityManager = (XmlElement)oldEntityManager.SelectSingleNode("transaction");

			UpdateTransactionNodeProperties(oldEntityManager, newEntityManager);

			foreach (XmlElement levelNode in oldEntityManager.SelectNodes("level"))
			{
				// workWith and entityManager are read from the level only after ConvertLevelNode
				// has processed it.
				ConvertLevelNode(oldEntityManager, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

				XmlNode workWithNode = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = levelNode.SelectSingleNode("entityManager");

				if (workWithNode != null)
				{
					// The node already belongs to ownerDocument, so AppendChild moves it out of
					// the level instead of copying it.
					newEntityManager.AppendChild(workWithNode);
				}

				if (entityManagerNode != null)
				{
					newEntityManager.AppendChild(entityManagerNode);

					XmlNode descriptionAttributeNode = levelNode.SelectSingleNode("descriptionAttribute");
					// A mismatch only adds a warning to the instance and does not stop the
					// conversion.
					if (descriptionAttributeNode != null
						&& _mainTransactionObject.Structure.Root.DescriptionAttribute != null
						&& descriptionAttributeNode.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(newEntityManager, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", descriptionAttributeNode.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					// If a level has no entityManager and is the main transaction, a single entity
					// manager is generated for it.
					newEntityManager.AppendChild(GenerateSingleEntityManager(levelNode));
				}

				RemoveNodes(levelNode, "descriptionAttribute");
				// The descriptionAttribute nodes are removed, and then the whole level, once its
				// useful children have been moved.
				oldEntityManager.RemoveChild(levelNode);
			}

			//Fix Reserved Words
			PostActionConversionFixReservedWords(oldEntityManager);

			// The view and prompt nodes are dropped document-wide before ProcessNodes visits every
			// remaining element.
			RemoveNodes(ownerDocument.DocumentElement, "//view");
			RemoveNodes(ownerDocument.DocumentElement, "//prompt");
			ProcessNodes(ownerDocument.DocumentElement, "//*");

			PostConversionMain(ownerDocument, objectTransformations);

			// The call comes before the null check below because FixPatternInstanceToAppend
			// returns on null itself.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

			if (patternInstanceToAppend != null)
			{
				XmlDocument instanceToAppendDocument = ((PatternInstance)patternInstanceToAppend).PatternPart.RootElement.Node.OwnerDocument;

				// The first existing workWith and entityManager are captured before any insertion.
				// Appended nodes are therefore placed ahead of the converted ones, or at the end
				// when none exist.
				XmlNode currentWorkWith = newEntityManager.SelectSingleNode("workWith");
				XmlNode currentEntityManager = newEntityManager.SelectSingleNode("entityManager");

				foreach (XmlElement appendedWorkWith in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (currentWorkWith != null)
					{
						// ImportNode with deep set to true copies the node from the other
						// document, because nodes cannot be inserted across documents.
						newEntityManager.InsertBefore(ownerDocument.ImportNode(appendedWorkWith, true), currentWorkWith);
					}
					else
					{
						newEntityManager.AppendChild(ownerDocument.ImportNode(appendedWorkWith, true));
					}
				}

				foreach (XmlElement appendedEntityManager in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (currentEntityManager != null)
					{
						newEntityManager.InsertBefore(ownerDocument.ImportNode(appendedEntityManager, true), currentEntityManager);
					}
					else
					{
						newEntityManager.AppendChild(ownerDocument.ImportNode(appendedEntityManager, true));
					}
				}

				XmlNode appendedTransaction = instanceToAppendDocument.SelectSingleNode("//transaction");
				// The style is copied only when the appended transaction says "Apply ES Style";
				// any other value leaves the converted setting as it is.
				if (appendedTransaction != null && appendedTransaction.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					newEntityManager.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			//Clean garbage
			ReleaseLog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
			{
				return;
			}
			PatternInstanceElement oldtransaction = patternInstanceToAppend.PatternPart.RootElement.GetChild("transaction");
			if (oldtransaction == null)
			{
				return;
			}

			BaseCollection<PatternInstanceElement> transactionsToRemove = new BaseCollection<PatternInstanceElement>();

			foreach (PatternInstanceElement transaction in oldtransaction.Children)
			{
				// Error and warning entries are always kept.
				if (transaction.Type == "GeneXus90ErrorToFixInConversion")
				{
					continue;
				}

				if (transaction.Type == "GeneXus90WaringInConversion")
				{
					continue;
				}

				// A child with an empty ConvertedFrom90InstanceName is removed, and so is one
				// whose value equals this file's name, compared without regard to case, for
				// example "Customer" against "customer".
				if (string.IsNullOrEmpty(transaction.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()))
				{
					transactionsToRemove.Add(transaction);
				}
				else if (transaction.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
				{
					// transaction added to convert other object
					transactionsToRemove.Add(transaction);
				}
			}

			// Removal happens in a second loop because changing Children while enumerating it
			// would break the first loop.
			foreach (PatternInstanceElement transaction in transactionsToRemove)
			{
				oldtransaction.Children.Remove(transaction);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Both plain actions and actions nested in combo actions get the same renaming update.
			foreach (XmlNode action in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(action, objectTransformationList);
			}

			foreach (XmlNode action in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(action, objectTransformationList);
			}

		}
	}
}
