/*
 * Converts an old pattern instance XML document into the current instance layout and applies
 * matching renames to knowledge base objects. ConvertDocument drives a fixed sequence: it reads a
 * transformation list from the old settings file, renames objects, and makes sure a shared dummy
 * web panel exists. It then rewrites action references, folds each level node into the transaction
 * node, and prunes and converts the remaining nodes. When patternInstanceToAppend is set, its
 * workWith and entityManager elements are merged in after FixPatternInstanceToAppend has pruned
 * its transaction children. The log is opened at the start of ConvertDocument and released at its
 * end.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Extensions;
using System.Linq;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.UserControls;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Its methods share state such as currentModel, instanceBasePath, patternInstanceToAppend and
	/// _mainTransactionObject, so the order in which ConvertDocument calls them matters.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			int indexOf;
			XmlDocument oldInstanceDocument;
			BaseCollection<ObjectTransformation> transformationList;
			XmlNode dataSourceNode;
			XmlElement transactionNode;

			this.instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Filename);
			// A match at index 0 is ignored because of the > 0 test; for example,
			// "C:\Kb\Templates\Old" gives 6, so the path is cut to "C:\Kb\Templates".
			indexOf = this.instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (indexOf > 0)
			{
				this.instanceBasePath = this.instanceBasePath.Substring(0, indexOf + 9); //9 is the length of "Templates"
			}

			oldInstanceDocument = oldInstanceFile.Document;
			CreateLog();
			Log("Converting instance: " + oldInstanceFile.Filename);
			// This must run before the next call, which casts oldSettingsFile to an XmlDocument.
			FindOldSettingsFile();
			transformationList = GetObjectsTransformationFromOldInstance((XmlDocument)this.oldSettingsFile, (PatternSettings)Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			foreach (ObjectTransformation transformation in transformationList)
			{
				// A rename happens only when the old object exists and the new name is free;
				// otherwise it is skipped with no log. If the same old name appears twice, the
				// second entry no longer finds the object.
				KBObject objectToRename = KBObject.Get(this.currentModel, transformation.ObjClass, new QualifiedName(transformation.OldName));
				if (null != objectToRename)
				{
					if (null == KBObject.Get(this.currentModel, transformation.ObjClass, new QualifiedName(transformation.NewName)))
					{
						objectToRename.Name = transformation.NewName;
						// The SDT's collection item name follows the new name, so "Customers"
						// becomes "CustomersItem".
						if (transformation.ObjClass == ObjClass.SDT)
						{
							(objectToRename as SDT).SDTStructure.Root.CollectionItemName = transformation.NewName + "Item";
						}
						Log("Renaming object " + transformation.OldName + " to " + transformation.NewName);
						objectToRename.Save();
					}
				}
			}

			// The lookup is by name only, not by class, so any object with this name stops a new
			// one from being created.
			_dummyWebPanelObject = KBObject.Get(currentModel, new QualifiedName("K2BConversionDummyObject"));

			if (null == _dummyWebPanelObject)
			{
				// A web component with empty rules and events, created only once per model and
				// saved into the LanviRa folder.
				_dummyWebPanelObject = new WebPanel(currentModel);
				((WebPanel)_dummyWebPanelObject).Name = "K2BConversionDummyObject";
				_dummyWebPanelObject.Description = "Dummy Object using in 9.0 instance convertion process";
				((WebPanel)_dummyWebPanelObject).Rules.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).Events.Source = string.Empty;
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("Folder", "LanviRa");
				((WebPanel)_dummyWebPanelObject).SetPropertyValue("WEB_COMP", "Yes");
				_dummyWebPanelObject.Save();
			}

			// The renames above are already saved, so ObjectsInActionsUpdate checks action
			// references against the renamed objects.
			GlobalPreInstanceValidation(oldInstanceDocument);
			ObjectsInActionsUpdate(oldInstanceDocument.DocumentElement, transformationList);
			GlobalReplacement(oldInstanceDocument);

			// An instance node with a transaction child must exist, because neither result is
			// checked for null.
			dataSourceNode = oldInstanceDocument.DocumentElement.SelectSingleNode("//instance");
			transactionNode = (XmlElement)dataSourceNode.SelectSingleNode("transaction");
			UpdateTransactionNodeProperties(dataSourceNode, transactionNode);

			foreach (XmlElement documentElement in dataSourceNode.SelectNodes("level"))
			{
				XmlNode workWith;
				XmlNode entityManager;
				XmlNode menu;

				ConvertLevelNode(dataSourceNode, documentElement, Path.GetFileName(oldInstanceFile.Filename));
				// workWith and entityManager are read only after ConvertLevelNode has processed
				// the level.
				workWith = documentElement.SelectSingleNode("workWith");
				entityManager = documentElement.SelectSingleNode("entityManager");

				if (workWith != null)
				{
					// AppendChild moves the node out of the level, so it is kept when the level is
					// removed further down.
					transactionNode.AppendChild(workWith);
				}

				if (entityManager != null)
				{
					transactionNode.AppendChild(entityManager);
					menu = documentElement.SelectSingleNode("descriptionAttribute");
					// A different description attribute only logs an instance warning; the
					// conversion continues.
					if (menu != null && _mainTransactionObject.Structure.Root.DescriptionAttribute != null)
					{
						if (menu.Attributes["name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
						{
							LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", menu.Attributes["name"].Value, _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
						}
					}
				}
				else if (mainTransactionName == documentElement.Attributes["name"].Value)
				{
					transactionNode.AppendChild(GenerateSingleEntityManager(documentElement));
				}

				RemoveNodes(documentElement, "descriptionAttribute");
				dataSourceNode.RemoveChild(documentElement);
			}
            
            this.PostActionConversionFixReservedWords(dataSourceNode);

            // view and prompt nodes are removed first, so ConvertNodes never visits them.
            RemoveNodes(oldInstanceDocument.DocumentElement, "//view");
            RemoveNodes(oldInstanceDocument.DocumentElement, "//prompt");
            ConvertNodes(oldInstanceDocument.DocumentElement, "//*");

            PostConversionMain(oldInstanceDocument, transformationList);

			// This is called before the null check below because it returns at once when there is
			// nothing to append.
			FixPatternInstanceToAppend(this.patternInstanceToAppend, Path.GetFileName(oldInstanceFile.Filename));

			if (this.patternInstanceToAppend != null)
			{
				XmlDocument instanceToAppendDocument = (XmlDocument)this.patternInstanceToAppend.PatternInstanceProperties.RootInstance.Node.OwnerDocument;
				XmlNode workWithNode = transactionNode.SelectSingleNode("workWith");
				XmlNode entityManagerNode = transactionNode.SelectSingleNode("entityManager");

				// "//workWith" searches the whole appended document, not just its transaction
				// node.
				foreach (XmlElement workWithElement in instanceToAppendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (workWithNode != null)
					{
						// The first workWith in the appended instance replaces the converted one;
						// any later ones are appended below.
						transactionNode.ReplaceChild(oldInstanceDocument.ImportNode(workWithElement, true), workWithNode);
						// Clearing the reference means only the first match replaces; later
						// matches fall through to AppendChild.
						workWithNode = null;
					}
					else
					{
						transactionNode.AppendChild(oldInstanceDocument.ImportNode(workWithElement, true));
					}
				}

				foreach (XmlElement entityManagerElement in instanceToAppendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (entityManagerNode != null)
					{
						transactionNode.ReplaceChild(oldInstanceDocument.ImportNode(entityManagerElement, true), entityManagerNode);
						entityManagerNode = null;
					}
					else
					{
						transactionNode.AppendChild(oldInstanceDocument.ImportNode(entityManagerElement, true));
					}
				}

				XmlNode transactionToAppendNode = instanceToAppendDocument.SelectSingleNode("//transaction");
				// When the appended transaction has this value, it is copied to the converted
				// transaction. The attribute must be present on both nodes.
				if (transactionToAppendNode != null && transactionToAppendNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
			}

			ReleaseLog();
		}

		/// <summary>
		/// Drops transaction children of the appended instance that came from this same file or
		/// have no source name. The comparison ignores case, and both marker elements are always
		/// kept. Matches are first collected in a separate list and then removed, so the collection
		/// is not changed while it is being enumerated.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(Jalnora.Packages.Patterns.Objects.PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
				return;

			Jalnora.Packages.Patterns.Objects.PatternInstanceElement transactionElement =
				(Jalnora.Packages.Patterns.Objects.PatternInstanceElement)patternInstanceToAppend.PatternInstanceProperties.RootInstance.Elements["transaction"];

			if (transactionElement != null)
			{
				Jalnora.Common.Collections.BaseCollection<Jalnora.Packages.Patterns.Objects.PatternInstanceElement> transactionElementsToRemove =
					new Jalnora.Common.Collections.BaseCollection<Jalnora.Packages.Patterns.Objects.PatternInstanceElement>();

				foreach (Jalnora.Packages.Patterns.Objects.PatternInstanceElement transactionInstanceElement in transactionElement.Elements)
				{
					if (transactionInstanceElement.Name == "GeneXus90WaringInConversion")
						continue;

					if (transactionInstanceElement.Name == "GeneXus90ErrorToFixInConversion")
						continue;

					string convertedFromInstanceName = transactionInstanceElement.Attributes.GetPropertyValue("ConvertedFrom90InstanceName").ToString();
					if (string.IsNullOrEmpty(convertedFromInstanceName) ||
						convertedFromInstanceName.ToLowerInvariant() == instanceFileName.ToLowerInvariant())
						transactionElementsToRemove.Add(transactionInstanceElement);
				}

				foreach (Jalnora.Packages.Patterns.Objects.PatternInstanceElement transactionInstanceElement in transactionElementsToRemove)
				{
					transactionElement.Elements.Remove(transactionInstanceElement);
				}
			}
		}

		/// <summary>
		/// Direct actions and actions inside combo actions are handled the same way, one node at a
		/// time.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlNode node in documentElement.SelectNodes("//actions/action"))
			{
				ObjectInActionUpdate(node, objectTransformationList);
			}

			foreach (XmlNode node in documentElement.SelectNodes("//actions/comboAction/action"))
			{
				ObjectInActionUpdate(node, objectTransformationList);
			}
		}

		/// <summary>
		/// A reference is left alone when its name matches an existing web panel, transaction or
		/// procedure. Otherwise the name is resolved in order: first the transformation list, then
		/// a "View" to "EntityManager" rename, then the "WW" to "WWT" and "EntityManager" to
		/// "EntityManagerT" renames. If none of these matches a web panel, a warning is logged and
		/// an error is attached to the element above the actions node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] != null)
			{
				if (base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
				{
					string gxobjectName = base.ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);
					if ((gxobjectName != string.Empty &&
						KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(gxobjectName)) == null &&
						KBObject.Get(this.currentModel, ObjClass.Transaction, new QualifiedName(gxobjectName)) == null) &&
						(KBObject.Get(this.currentModel, ObjClass.Procedure, new QualifiedName(gxobjectName)) == null &&
						KBObject.Get(this.currentModel, ObjClass.Procedure, new QualifiedName(gxobjectName)) == null))
					{
						bool transFormationFound = false;
						foreach (ObjectTransformation transformation in objectTransformationList)
						{
							// Every matching transformation is applied, so if several match, the
							// last one wins.
							if (transformation.OldName.ToLower() == gxobjectName.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = transformation.NewName;
								transFormationFound = true;
							}
						}

						if (!transFormationFound)
						{
							// Replace changes every occurrence, so "CustomerView" becomes
							// "CustomerEntityManager", and at the next step
							// "CustomerEntityManagerT".
							gxobjectName = gxobjectName.Replace("View", "EntityManager");
							if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(gxobjectName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxobjectName;
								return;
							}

							// This builds on the name from the step above, so "WWCustomerView"
							// ends up as "WWTCustomerEntityManagerT".
							gxobjectName = gxobjectName.Replace("WW", "WWT");
							gxobjectName = gxobjectName.Replace("EntityManager", "EntityManagerT");
							if (KBObject.Get(this.currentModel, ObjClass.WebPanel, new QualifiedName(gxobjectName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = gxobjectName;
								return;
							}

							string warningMsg = "Object " + gxobjectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
							LogWarning(warningMsg);
							LogInstanceError(actionNode.ParentNode.ParentNode, warningMsg);
						}
					}
				}

			}
		}
		/// <summary>
		/// Rewrites the beginCode and endCode attributes of every eventOrSub element through
		/// UpdateUserCode, passing the element two levels up as context. An attribute that is
		/// absent is left untouched.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlElement userCodeActionElement in documentElement.SelectNodes("//eventOrSub"))
			{
				if (userCodeActionElement.Attributes["beginCode"] != null)
				{
					userCodeActionElement.Attributes["beginCode"].Value = UpdateUserCode(userCodeActionElement.Attributes["beginCode"].Value, objectTransformationList, userCodeActionElement.ParentNode.ParentNode);
				}

				if (userCodeActionElement.Attributes["endCode"] != null)
				{
					userCodeActionElement.Attributes["endCode"].Value = UpdateUserCode(userCodeActionElement.Attributes["endCode"].Value, objectTransformationList, userCodeActionElement.ParentNode.ParentNode);
				}
			}
		}
	}
}
