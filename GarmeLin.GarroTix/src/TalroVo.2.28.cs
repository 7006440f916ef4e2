/*
 * Converts one old pattern instance file into the current instance format. The instance XML is
 * edited in place. ConvertDocument first renames knowledge base objects listed in the
 * transformation list and makes sure a dummy web panel exists. It then runs the validation and
 * replacement passes, and moves each level's workWith and entityManager nodes under the
 * transaction node. Last, it merges in nodes from an existing pattern instance to append, if there
 * is one. The log must be opened with CreateLog before any Log call and is closed with ReleaseLog
 * at the end.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Diagram;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Layout;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;

using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;

using Jalnora.SELDAZO.Common.K2BPattern;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import helper whose steps share inherited state such as currentModel, mainTransactionName,
	/// _mainTransactionObject, patternInstanceToAppend and the log.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Runs the full conversion of one instance file; the order of passes matters because later
		/// passes read nodes and objects produced by earlier ones.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.Name);

			// Cuts the base path so it ends just after "Templates" (9 characters). For example,
			// "C:\A\Templates\B" becomes "C:\A\Templates". A match at index 0 or no match leaves
			// the path unchanged.
			int oldInstallationIndex = instanceBasePath.IndexOf("Templates", StringComparison.InvariantCulture);
			if (oldInstallationIndex > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, oldInstallationIndex + 9);
			}

			XmlDocument instanceDocument = oldInstanceFile.InstanceDocument;

			CreateLog();
			Log("Converting instance: " + oldInstanceFile.Name);
			FindOldSettingsFile();

			BaseCollection<ObjectTransformation> objectTransformationList = GetObjectsTransformationFromOldInstance(oldSettingsFile, EntityServices.Instance.Settings, oldInstanceFile);

			#region Rename transformed objects
			foreach (ObjectTransformation objectTransformation in objectTransformationList)
			{
				KBObject oldObject = KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
				if (oldObject == null)
					continue;

				// Renames only when the new name is still free, so an object that already exists
				// under the new name is never overwritten.
				if (KBObject.Get(currentModel, objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) == null)
				{
					oldObject.Name = objectTransformation.NewName;
					// Renamed SDTs get a collection item name derived from the new name, e.g.
					// "Customer" gets "CustomerItem".
					if (objectTransformation.Type == ObjClass.SDT)
						(oldObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";

					Log("Renaming object " + objectTransformation.OldName + " to " + objectTransformation.NewName);
					oldObject.Save();
				}
			}
			#endregion

			#region Dummy web panel
			// Reuses the dummy web panel when one with this name exists; otherwise creates and
			// saves it once.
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
			#endregion

			GlobalPreInstanceValidation(instanceDocument);

			this.ObjectsInActionsUpdate(instanceDocument.DocumentElement, objectTransformationList);

			this.GlobalReplacement(instanceDocument);

			#region Updated TransactionNode
			XmlNode instanceNode = instanceDocument.DocumentElement.SelectSingleNode("//instance");
			XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode("transaction");

			this.UpdateTransactionNodeProperties(instanceNode, transactionNode);

			foreach (XmlElement levelNode in instanceNode.SelectNodes("level"))
			{
				this.ConvertLevelNode(instanceNode, levelNode, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

				// These lookups run after ConvertLevelNode, so they see the nodes it produced.
				XmlNode workWithWebNode = levelNode.SelectSingleNode("workWith");
				XmlNode entityManagerWebNode = levelNode.SelectSingleNode("entityManager");

				// AppendChild moves the node out of the level, so it survives the level's removal
				// below.
				if (workWithWebNode != null)
					transactionNode.AppendChild(workWithWebNode);

				if (entityManagerWebNode != null)
				{
					transactionNode.AppendChild(entityManagerWebNode);

					XmlNode transactionDescriptionNode = levelNode.SelectSingleNode("descriptionAttribute");
					// Only warns when both description attributes exist and their names differ;
					// nothing is changed.
					if (transactionDescriptionNode != null && ((Transaction)_mainTransactionObject).Structure.Root.DescriptionAttribute != null &&
						 transactionDescriptionNode.Attributes["name"].Value != ((Transaction)_mainTransactionObject).Structure.Root.DescriptionAttribute.Attribute.Name)
						this.LogInstanceWarning(transactionNode, string.Format("Description attribute in instance:{0} is different from transaction description attribute {1}", transactionDescriptionNode.Attributes["name"].Value, ((Transaction)_mainTransactionObject).Structure.Root.DescriptionAttribute.Attribute.Name));
				}
				else if (mainTransactionName == levelNode.Attributes["name"].Value)
				{
					transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
				}

				RemoveNodes(levelNode, "descriptionAttribute");
				// The level node is removed once its useful children have been moved to the
				// transaction node.
				instanceNode.RemoveChild(levelNode);
			}
			#endregion

			PostActionConversionFixReservedWords(instanceNode);

			RemoveNodes(instanceDocument.DocumentElement, "//view");
			RemoveNodes(instanceDocument.DocumentElement, "//prompt");
			ProcessNodes(instanceDocument.DocumentElement, "//*");

			this.PostConversionMain(instanceDocument, objectTransformationList);

			#region Fix Patterninstance to append
			// Prunes the instance to append first so levels converted from this same file are not
			// merged in twice.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileNameWithoutExtension(oldInstanceFile.Name));

			if (patternInstanceToAppend != null)
			{
				XmlDocument appendDocument = patternInstanceToAppend.Root.ToXml().OwnerDocument;

				XmlNode currentWorkWithNode = transactionNode.SelectSingleNode("workWith");
				XmlNode currentEntityManagerNode = transactionNode.SelectSingleNode("entityManager");

				// Appended workWith nodes go before the workWith node that was current before
				// merging, or at the end if there was none.
				foreach (XmlElement workWithNode in appendDocument.DocumentElement.SelectNodes("//workWith"))
				{
					if (currentWorkWithNode != null)
						transactionNode.InsertBefore(instanceDocument.ImportNode(workWithNode, true), currentWorkWithNode);
					else
						transactionNode.AppendChild(instanceDocument.ImportNode(workWithNode, true));
				}

				foreach (XmlElement entityManagerNode in appendDocument.DocumentElement.SelectNodes("//entityManager"))
				{
					if (currentEntityManagerNode != null)
						transactionNode.InsertBefore(instanceDocument.ImportNode(entityManagerNode, true), currentEntityManagerNode);
					else
						transactionNode.AppendChild(instanceDocument.ImportNode(entityManagerNode, true));
				}

				#region ApplyESStyle
				XmlNode appendTransactionNode = appendDocument.SelectSingleNode("//transaction");
				// The "Apply ES Style" setting is copied from the appended transaction to the
				// converted one.
				if (appendTransactionNode != null && appendTransactionNode.Attributes["updateTransaction"].Value == "Apply ES Style")
				{
					transactionNode.Attributes["updateTransaction"].Value = "Apply ES Style";
				}
				#endregion
			}
			#endregion

			ReleaseLog();
		}

		/// <summary>
		/// Removes, from the instance to append, items that came from the file being converted or
		/// that record no source instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{

			if (patternInstanceToAppend != null)
			{
				PatternInstanceElement instanceNode = patternInstanceToAppend.Root.Items["transaction"];
				if (instanceNode == null)
					return;

				BaseCollection<PatternInstanceElement> levelNodesToRemove = new BaseCollection<PatternInstanceElement>();

				foreach (PatternInstanceElement levelNode in instanceNode.Items)
				{
					// Error and warning marker items are kept as they are.
					if (levelNode.Name == "GeneXus90ErrorToFixInConversion" || levelNode.Name == "GeneXus90WaringInConversion")
						continue;

					string convertedFromInstanceName = levelNode.Attributes["ConvertedFrom90InstanceName"].ToString();
					// The name comparison ignores case. An empty source name also marks the item
					// for removal.
					if (string.IsNullOrEmpty(convertedFromInstanceName) ||
						 convertedFromInstanceName.ToLower() == instanceFileName.ToLower())
					{
						levelNodesToRemove.Add(levelNode);
					}
				}

				// Removal happens in a second loop so the collection is not changed while it is
				// being enumerated.
				foreach (PatternInstanceElement levelNodeToRemove in levelNodesToRemove)
				{
					instanceNode.Items.Remove(levelNodeToRemove);
				}
			}

		}

		/// <summary>
		/// Remaps gxobject references for plain actions and for actions nested in combo actions.
		/// </summary>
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

		/// <summary>
		/// Replaces a gxobject reference that names no existing web panel, transaction or
		/// procedure. The replacement is a transformed name or a guessed existing web panel; if no
		/// replacement is found, a warning and an instance error are logged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectInActionUpdate(XmlNode actionNode, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			if (actionNode.Attributes["gxobject"] != null && ConvertReferenceToName(actionNode.Attributes["gxobject"].Value) != null)
			{

				string oldObjectName = ConvertReferenceToName(actionNode.Attributes["gxobject"].Value);



				// Nothing is changed when the referenced name already resolves to one of the
				// object types checked here.
				if (oldObjectName != string.Empty)
					if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(oldObjectName)) == null &&
						KBObject.Get(currentModel, ObjClass.Transaction, new QualifiedName(oldObjectName)) == null &&
						KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(oldObjectName)) == null &&
						KBObject.Get(currentModel, ObjClass.Procedure, new QualifiedName(oldObjectName)) == null)
					{
						bool found = false;

						// The match ignores case. The loop does not stop at the first hit, so the
						// last matching transformation wins.
						foreach (ObjectTransformation objTransformation in objectTransformationList)
						{
							if (objTransformation.OldName.ToLower() == oldObjectName.ToLowerInvariant())
							{
								actionNode.Attributes["gxobject"].Value = objTransformation.NewName;
								found = true;
							}
						}

						if (!found)
						{
							// Fallback guesses. "CustomerView" is tried as "CustomerEntityManager"
							// and then as "CustomerEntityManagerT". A name such as "WWCustomer" is
							// tried as "WWTCustomer".
							oldObjectName = oldObjectName.Replace("View", "EntityManager");

							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(oldObjectName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = oldObjectName;
								return;
							}

							oldObjectName = oldObjectName.Replace("WW", "WWT");
							oldObjectName = oldObjectName.Replace("EntityManager", "EntityManagerT");

							if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName(oldObjectName)) != null)
							{
								actionNode.Attributes["gxobject"].Value = oldObjectName;
								return;
							}

							// The message names the last variant tried, not the original
							// reference. The error is attached to the grandparent of the action
							// node.
							string logWarning = "Object " + oldObjectName + "referenced in property GXObject does not exists. Action " + actionNode.Attributes["name"].Value + ".";
							this.LogWarning(logWarning);
							this.LogInstanceError(actionNode.ParentNode.ParentNode, logWarning);
						}

					}
			}

		}


		/// <summary>
		/// Rewrites the beginCode and endCode of every eventOrSub node through UpdateUserCode,
		/// using the transformation list. The event's grandparent node is passed as context.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void PostConversionGlobalUserCodeUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{

			foreach (XmlElement eventNode in documentElement.SelectNodes("//eventOrSub"))
			{
				if (eventNode.Attributes["beginCode"] != null)
				{
					eventNode.Attributes["beginCode"].Value = this.UpdateUserCode(eventNode.Attributes["beginCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
				}

				if (eventNode.Attributes["endCode"] != null)
				{
					eventNode.Attributes["endCode"].Value = this.UpdateUserCode(eventNode.Attributes["endCode"].Value, objectTransformationList, eventNode.ParentNode.ParentNode);
				}
			}
		}
	}
}
