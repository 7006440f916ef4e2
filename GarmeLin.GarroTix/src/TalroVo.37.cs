/*
 * Converts a legacy pattern instance XML document into the newer layout and merges it with any
 * instance already present in the model. ConvertDocument first renames model objects listed in the
 * transformation collection and makes sure a placeholder web panel exists. It then rewrites action
 * object references, hoists the workWith and entityManager nodes of each level into the
 * transaction node, and strips obsolete nodes. Finally it prepends the matching nodes from the
 * existing instance after dropping the elements that an earlier conversion of the same file
 * produced. The helper methods repair gxobject references in actions and rewrite user code stored
 * on eventOrSub nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Artech.Packages.Patterns.Web;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using System.Xml;
using Artech.Common.Helpers.Languages;
using Artech.Packages.Patterns.Extensions;
using Artech.Packages.Patterns.Import;
using Artech.Common.Collections;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			//Calculate instance base path
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);
			// "Templates" is 9 characters long, so the path is cut just after that folder:
			// "C:\KB\Templates\Sub" gives i = 6 and becomes "C:\KB\Templates". A match at position
			// 0 is not trimmed.
			int i = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (i > 0)
				instanceBasePath = instanceBasePath.Substring(0, i + 9);

			XmlDocument OxInstance = (XmlDocument)oldInstanceFile.FileXmlSource;

			CreateLog();
			Log("Converting instance: " + oldInstanceFile.FileName);

			FindOldSettingsFile();

			// Obtain object transformation collections
			BaseCollection<ObjectTransformation> objectTransformations =
				GetObjectsTransformationFromOldInstance((XmlDocument)oldSettingsFile,
				(PatternSettings)K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);
			// Renaming happens before the action references are checked, so the lookups in
			// ObjectInActionUpdate can already find objects under their new names.
			foreach (var objectTransformation in objectTransformations)
			{
				KBObject kbObject = currentModel.Get(objectTransformation.ClassName,
					new QualifiedName(objectTransformation.OldName));

				// An object is renamed only when the old name exists and the new name is still
				// free, so running the conversion again does not collide with an earlier rename.
				if (kbObject != null &&
					currentModel.Get(objectTransformation.ClassName, new QualifiedName(objectTransformation.NewName)) == null)
				{
					kbObject.Name = objectTransformation.NewName;
					// The root item of a structured data type follows the type name, so a new name
					// of "Customer" gives a root item named "CustomerItem".
					if (objectTransformation.ClassName == ObjClass.SDT)
						(kbObject as SDT).SDTStructure.Root.Name = objectTransformation.NewName + "Item";
					Log("Renaming object " + objectTransformation.OldName +
						" to " + objectTransformation.NewName);
					kbObject.Save();
				}
			}

			// The placeholder web panel is reused when it already exists and is created and saved
			// only on the first conversion.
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

			GlobalPreInstanceValidation(OxInstance);

			// Clean erroneous objects in instance actions
			ObjectsInActionsUpdate((XmlElement)OxInstance.DocumentElement, objectTransformations);

			// First, general changes, not specific for an object
			GlobalReplacement(OxInstance);

			XmlNode xnInstance = OxInstance.DocumentElement.SelectSingleNode("//instance");
			XmlElement xeTransaction = (XmlElement)xnInstance.SelectSingleNode("transaction");

			UpdateTransactionNodeProperties(xnInstance, xeTransaction);

			// Each level is flattened into the transaction node and then removed, so after this
			// loop the instance holds no level elements.
			foreach (XmlElement xeLevel in xnInstance.SelectNodes("level"))
			{
				ConvertLevelNode(xnInstance, xeLevel, Path.GetFileName(oldInstanceFile.FileName));
				XmlNode xnWorkWith = xeLevel.SelectSingleNode("workWith");
				XmlNode xnEntityManager = xeLevel.SelectSingleNode("entityManager");
				// AppendChild moves a node that already has a parent, so the workWith node leaves
				// the level and becomes a child of the transaction.
				if (xnWorkWith != null)
					xeTransaction.AppendChild(xnWorkWith);
				if (xnEntityManager != null)
				{
					xeTransaction.AppendChild(xnEntityManager);
					XmlNode xnDescription = xeLevel.SelectSingleNode("descriptionAttribute");
					// The description attribute is compared only for levels that had an
					// entityManager, and a mismatch is logged as a warning rather than changed.
					if (xnDescription != null &&
						_mainTransactionObject.Structure.Root.DescriptionAttribute != null &&
						xnDescription.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
						LogInstanceWarning(xeTransaction,
							string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}",
							xnDescription.Attributes["name"].Value,
							_mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
				}
				else if (mainTransactionName == xeLevel.Attributes["name"].Value)
				{
					xeTransaction.AppendChild(GenerateSingleEntityManager(xeLevel));
				}
				RemoveNodes(xeLevel, "descriptionAttribute");
				xnInstance.RemoveChild(xeLevel);
			}

			PostActionConversionFixReservedWords(xnInstance);

			// View and prompt nodes are removed anywhere in the document, after the levels have
			// already been flattened.
			RemoveNodes(OxInstance.DocumentElement, "//view");
			RemoveNodes(OxInstance.DocumentElement, "//prompt");
			ChangeObjectReferencesInNode(OxInstance.DocumentElement, "//*");

			PostConversionMain(OxInstance, objectTransformations);

			// This is called before the null check below because the method returns early when
			// there is no instance to append.
			FixPatternInstanceToAppend((PatternInstance)patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FileName));

			if (patternInstanceToAppend != null)
			{
				// The serialized root is cloned, so importing nodes from it leaves the existing
				// instance object untouched.
				XmlDocument instanceToAppend = (XmlDocument)patternInstanceToAppend.GetRoot().Serialize().Clone();
				XmlNode xnWorkWith = xeTransaction.SelectSingleNode("workWith");
				XmlNode xnEntityManager = xeTransaction.SelectSingleNode("entityManager");

				// Every appended node goes in front of the same first converted workWith, so the
				// existing order is kept. Existing A and B with converted W1 become A, B, W1. When
				// no converted node exists, they are added at the end.
				foreach (XmlElement xeWorkWith in instanceToAppend.DocumentElement.SelectNodes("//workWith"))
				{
					if (xnWorkWith != null)
						xeTransaction.InsertBefore(OxInstance.ImportNode(xeWorkWith, true), xnWorkWith);
					else
						xeTransaction.AppendChild(OxInstance.ImportNode(xeWorkWith, true));
				}

				foreach (XmlElement xeEntityManager in instanceToAppend.DocumentElement.SelectNodes("//entityManager"))
				{
					if (xnEntityManager != null)
						xeTransaction.InsertBefore(OxInstance.ImportNode(xeEntityManager, true), xnEntityManager);
					else
						xeTransaction.AppendChild(OxInstance.ImportNode(xeEntityManager, true));
				}

				XmlNode xnTransactionToAppend = instanceToAppend.SelectSingleNode("//transaction");
				// The "Apply ES Style" setting of the existing instance carries over to the
				// converted transaction. Any other value keeps the converted one.
				if (xnTransactionToAppend != null &&
					xnTransactionToAppend.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					xeTransaction.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			PatternInstanceElement xmlElementTransaction = null;
			BaseCollection<PatternInstanceElement> instanceElementsToDelete = null;
			if (patternInstanceToAppend == null)
				return;

			// The elements of the existing instance's transaction node are the ones filtered
			// below. Without that node there is nothing to drop.
			xmlElementTransaction = (PatternInstanceElement)patternInstanceToAppend.GetRoot().GetValue("transaction");

			if (xmlElementTransaction == null)
				return;

			// Matches are collected first and removed in a second loop, because removing items
			// from the collection during the foreach would break the enumeration.
			instanceElementsToDelete = new BaseCollection<PatternInstanceElement>();
			foreach (PatternInstanceElement instanceElementToDelete in (BaseCollection<PatternInstanceElement>)xmlElementTransaction.GetCollection())
			{
				// files with errors after convertion
				if (instanceElementToDelete.ID == "GeneXus90ErrorToFixInConversion" ||
					instanceElementToDelete.ID == "GeneXus90WaringInConversion")
				{
					continue;
				}
				// An element is dropped when it has no source instance name or when it came from
				// this same file, compared case-insensitively, so reconverting a file replaces its
				// earlier output instead of duplicating it.
				if (string.IsNullOrEmpty(instanceElementToDelete.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString()) ||
					instanceElementToDelete.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString().ToLower() == instanceFileName.ToLower())
				{
					instanceElementsToDelete.Add(instanceElementToDelete);
				}
			}

			foreach (PatternInstanceElement instanceElementToDelete in instanceElementsToDelete)
			{
				((BaseCollection<PatternInstanceElement>)xmlElementTransaction.GetCollection()).Remove(instanceElementToDelete);
			}
		}


		/// <summary>
		/// Actions are scanned in two passes: those placed directly under actions, and those nested
		/// in a comboAction.
		/// </summary>
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// Verify in this instance objects reference in GxObject and replace some that were renamed, and log warnings for those that don't exist
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}

			// Same as before but for actions inside comboAcion elements
			foreach (XmlNode actionNode in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
		}

		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			// The reference is resolved to a name and only repaired when that name is non-empty
			// and exists as no web panel, transaction or procedure.
			if (actionNode.Attributes["gxobject"] != null &&
				ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{
				string gxObjectReferenceName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
				if (gxObjectReferenceName != string.Empty &&
					KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectReferenceName)) == null &&
					KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(gxObjectReferenceName)) == null &&
					KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObjectReferenceName)) == null &&
					KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(gxObjectReferenceName)) == null)
				{
					bool renamed = false;
					// Chequear que alguno de los objetos de instance transformation se haya renombrado
					foreach (ObjectTransformation objt in objectTransformationList)
					{
						// The comparison ignores case and does not stop at the first match, so a
						// later matching transformation overwrites the value set by an earlier
						// one.
						if (objt.OldName.ToLower() == gxObjectReferenceName.ToLowerInvariant())
						{
							actionNode.Attributes["gxobject"].Value = objt.NewName;
							renamed = true;
						}
					}
					//Si el objeto no se renombró, puede que exista con el mismo nombre
					if (!renamed)
					{
						//Si no existe, fijarse de nuevo en las transformaciones, porque puede ser del tipo K2BTRN015_View000
						//pero ya cambiado a EntityManager. Si es así cambiar el nombre a EntityManager.
						gxObjectReferenceName = gxObjectReferenceName.Replace("View", "EntityManager");
						if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectReferenceName)) != null)
						{
							actionNode.Attributes["gxobject"].Value = gxObjectReferenceName;
						}
						else
						{
							//Si todavía no se encontró, probar cambiar el nombre a una WW
							gxObjectReferenceName = gxObjectReferenceName.Replace("WW", "WWT");

							//Si todovía no se encontró, probar cambiar el nombre a una EntityManagerT
							gxObjectReferenceName = gxObjectReferenceName.Replace("EntityManager", "EntityManagerT");
							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(gxObjectReferenceName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxObjectReferenceName;
							}
							else
							{
								// The message names the last candidate tried, which carries the T
								// suffixes, not the name that was in the action.
								string logWarning = "Object " + gxObjectReferenceName +
									"referenced in property GXObject does not exists. Action " +
									actionNode.Attributes["name"].Value + ".";
								LogWarning(logWarning);
								// The error is attached two levels above the action: the element
								// holding the actions list, or the actions node itself for combo
								// actions.
								LogInstanceError(actionNode.ParentNode.ParentNode, logWarning);

							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs during post-conversion to rewrite the code text of every event or subroutine node
		/// with the object transformations.
		/// </summary>
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement xeEventOrSub in documentElement.SelectNodes("//eventOrSub"))
			{
				// Only attributes that are present are rewritten. The node two levels up is passed
				// along, presumably so UpdateUserCode can log against it.
				if (xeEventOrSub.Attributes["beginCode"] != null)
					xeEventOrSub.Attributes["beginCode"].Value = UpdateUserCode(xeEventOrSub.Attributes["beginCode"].Value, objectTransformationList, xeEventOrSub.ParentNode.ParentNode);
				if (xeEventOrSub.Attributes["endCode"] != null)
					xeEventOrSub.Attributes["endCode"].Value = UpdateUserCode(xeEventOrSub.Attributes["endCode"].Value, objectTransformationList, xeEventOrSub.ParentNode.ParentNode);
			}
		}
	}
}
