/*
 * Converts an old pattern instance XML document in place and updates the model around it.
 * ConvertDocument renames model objects from a transformation list and makes sure a dummy web
 * panel exists. It then moves each level node's settings onto the transaction node and runs the
 * conversion passes. Last, it imports workWith and entityManager nodes from
 * patternInstanceToAppend after trimming that instance. Model, log and path state are kept in
 * fields, and CreateLog must run before any Log call, with ReleaseLog closing it at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Artech.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common;
using System.Windows.Forms;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.IO;
using GarmeLin.K2B.Common.Transformations;
using GarmeLin.K2B.Common.Helpers;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Pattern import helper whose ConvertDocument drives the whole conversion of one old instance
    /// file.
    /// </summary>
    internal class TalroVo : PatternImportHelper
	{
		#region ConvertDocument method
		/// <summary>
		/// Steps run in a fixed order: renames, dummy object, document passes, level moves, node
		/// conversion, then merging with the instance to append.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ConvertDocument(OldInstanceFile oldInstanceFile)
		{
			instanceBasePath = Path.GetDirectoryName(oldInstanceFile.FileName);

			// Cuts the path just after the first "Templates" (9 characters), so
			// "C:\Kb\Templates\Sub" becomes "C:\Kb\Templates"; a match at index 0 leaves the path
			// unchanged.
			int removeTemplatesPosition = instanceBasePath.IndexOf(@"Templates", StringComparison.InvariantCulture);
			if (removeTemplatesPosition > 0)
			{
				instanceBasePath = instanceBasePath.Substring(0, removeTemplatesPosition + 9);
			}

			XmlDocument oldInstanceDoc = oldInstanceFile.Document;

			CreateLog();
			Log(@"Converting instance: " + oldInstanceFile.FileName);

			FindOldSettingsFile();

			BaseCollection<ObjectTransformation> objectsTransformationList
				= GetObjectsTransformationFromOldInstance(oldSettingsFile,
					K2BPattern.EntityServices.Instance.Settings, oldInstanceFile);

			foreach (ObjectTransformation objectTransformation in objectsTransformationList)
			{
				// Renames happen only when the old object exists and no object already has the new
				// name, so running again over a converted model changes nothing.
				var oldPatternObject = currentModel.GetObject(objectTransformation.Type, new QualifiedName(objectTransformation.OldName));
				if (oldPatternObject == null)
					continue;

				// An object with the new name already exists, nothing to rename
				if (currentModel.GetObject(objectTransformation.Type, new QualifiedName(objectTransformation.NewName)) != null)
					continue;

				oldPatternObject.Name = objectTransformation.NewName;
				// SDTs also get a collection item name derived from the new name, e.g. "Customer"
				// gives "CustomerItem".
				if (objectTransformation.Type == ObjClass.SDT)
					(oldPatternObject as SDT).SDTStructure.Root.CollectionItemName = objectTransformation.NewName + "Item";

				Log($"Renaming object {objectTransformation.OldName} to {objectTransformation.NewName}");
				oldPatternObject.Save();
			}

			// The panel is looked up by name first, so it is created and saved only once per
			// model.
			_dummyWebPanelObject = WebPanel.Get(currentModel, new QualifiedName(@"K2BConversionDummyObject"));
			if (_dummyWebPanelObject == null)
			{
				_dummyWebPanelObject = new WebPanel(currentModel);
				_dummyWebPanelObject.Name = @"K2BConversionDummyObject";
				_dummyWebPanelObject.Description = @"Dummy Object using in 9.0 instance convertion process";
				_dummyWebPanelObject.Rules.Source = string.Empty;
				_dummyWebPanelObject.Events.Source = string.Empty;
				_dummyWebPanelObject.SetPropertyValue(@"Folder", @"LanviRa");
				_dummyWebPanelObject.SetPropertyValue(@"WEB_COMP", @"Yes");
				_dummyWebPanelObject.Save();
			}

			GlobalPreInstanceValidation(oldInstanceDoc);
			// Receives the same transformation list used for the renames above, and applies it to
			// every action node.
			ObjectsInActionsUpdate(oldInstanceDoc.DocumentElement, objectsTransformationList);
			GlobalReplacement(oldInstanceDoc);

			XmlNode instanceNode = oldInstanceDoc.DocumentElement.SelectSingleNode(@"//instance");
			// The transaction element is taken as a direct child of the first instance element
			// found anywhere in the document.
			XmlElement transactionNode = (XmlElement)instanceNode.SelectSingleNode(@"transaction");

			UpdateTransactionNodeProperties(instanceNode, transactionNode);

			// Level settings are moved to the transaction node and the level node is removed
			foreach (XmlElement levelNode in instanceNode.SelectNodes(@"level"))
			{
				// AppendChild moves a node that is already in the tree, so workWith and
				// entityManager leave the level before the level itself is removed.
				ConvertLevelNode(instanceNode, levelNode, Path.GetFileName(oldInstanceFile.FileName));

				XmlNode workWithInLevel = levelNode.SelectSingleNode(@"workWith");
				XmlNode entityManagerInLevel = levelNode.SelectSingleNode(@"entityManager");

				if (workWithInLevel != null)
					transactionNode.AppendChild(workWithInLevel);

				if (entityManagerInLevel != null)
				{
					transactionNode.AppendChild(entityManagerInLevel);

					XmlNode descriptionAttributeInLevel = levelNode.SelectSingleNode(@"descriptionAttribute");
					// The warning applies only when both description attributes exist and their
					// names differ; the instance value is not copied.
					if (descriptionAttributeInLevel != null
						&& _mainTransactionObject.Structure.Root.DescriptionAttribute != null
						&& descriptionAttributeInLevel.Attributes[@"name"].Value != _mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name)
					{
						LogInstanceWarning(transactionNode, String.Format(@"Description attribute in instance:{0} is different from transaction description attribute {1}",
							descriptionAttributeInLevel.Attributes[@"name"].Value,
							_mainTransactionObject.Structure.Root.DescriptionAttribute.Attribute.Name));
					}
				}
				else if (String.Equals(mainTransactionName, levelNode.Attributes[@"name"].Value))
				{
					transactionNode.AppendChild(GenerateSingleEntityManager(levelNode));
				}

				RemoveNodes(levelNode, @"descriptionAttribute");
				instanceNode.RemoveChild(levelNode);
			}

			PostActionConversionFixReservedWords(instanceNode);

			ConvertNodes(oldInstanceDoc.DocumentElement, @"//view");
			RemoveNodes(oldInstanceDoc.DocumentElement, @"//prompt");
			ConvertNodes(oldInstanceDoc.DocumentElement, @"//*");

			PostConversionMain(oldInstanceDoc, objectsTransformationList);

			// Called before the null check below because the method returns on null by itself.
			FixPatternInstanceToAppend(patternInstanceToAppend, Path.GetFileName(oldInstanceFile.FileName));

			if (patternInstanceToAppend != null)
			{
				XmlDocument newInstanceDoc = patternInstanceToAppend.PatternPart.Instance.Node.OwnerDocument;

				XmlNode workWithInOld = transactionNode.SelectSingleNode(@"workWith");
				XmlNode entityManagerInOld = transactionNode.SelectSingleNode(@"entityManager");

				foreach (XmlElement workWithNode in newInstanceDoc.DocumentElement.SelectNodes(@"//workWith"))
				{
					if (workWithInOld != null)
						transactionNode.InsertAfter(oldInstanceDoc.ImportNode(workWithNode, true), workWithInOld);
					else
						transactionNode.AppendChild(oldInstanceDoc.ImportNode(workWithNode, true));
				}

				foreach (XmlElement entityManagerNode in newInstanceDoc.DocumentElement.SelectNodes(@"//entityManager"))
				{
					if (entityManagerInOld != null)
						transactionNode.InsertAfter(oldInstanceDoc.ImportNode(entityManagerNode, true), entityManagerInOld);
					else
						transactionNode.AppendChild(oldInstanceDoc.ImportNode(entityManagerNode, true));
				}

				XmlNode transactionNodeInNew = newInstanceDoc.SelectSingleNode(@"//transaction");
				// The style value is only copied to the old transaction when the new instance's
				// transaction holds it.
				if (transactionNodeInNew != null && transactionNodeInNew.Attributes[@"updateTransaction"].Value == @"Apply ES Style")
				{
					transactionNode.Attributes[@"updateTransaction"].Value = @"Apply ES Style";
				}
			}

			ReleaseLog();
		}

		#region Methods created by C# Port
		/// <summary>
		/// Strips from the appended instance's transaction the children that came from this same
		/// file or have no origin, so they are not duplicated by the import above. The two
		/// conversion error and warning elements are always kept. Matching lowercases both names,
		/// so "Customer.xml" matches "customer.XML". Removals are collected first and done after
		/// the loop, so Children is not changed while being enumerated.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FixPatternInstanceToAppend(PatternInstance patternInstanceToAppend, string instanceFileName)
		{
			if (patternInstanceToAppend == null)
				return;

			var transactionNodeForInstanceToAppend = patternInstanceToAppend.PatternPart.Instance.SelectSingleNode(@"transaction");
			if (transactionNodeForInstanceToAppend == null)
				return;

			BaseCollection<PatternInstanceElement> collectionToRemove = new BaseCollection<PatternInstanceElement>();
			foreach (var patternInstanceElement in transactionNodeForInstanceToAppend.Children)
			{
				// Conversion errors and warnings are kept
				if (String.Equals(patternInstanceElement.Name, @"GeneXus90ErrorToFixInConversion"))
					continue;

				if (String.Equals(patternInstanceElement.Name, @"GeneXus90WaringInConversion"))
					continue;

				// Elements without origin, or converted from the instance being converted now, are removed
				string convertedFromInstanceName = patternInstanceElement.Attributes.GetPropertyValue(@"ConvertedFrom90InstanceName").ToString();
				if (String.IsNullOrEmpty(convertedFromInstanceName)
					|| String.Equals(convertedFromInstanceName.ToLower(), instanceFileName.ToLower()))
					collectionToRemove.Add(patternInstanceElement);
			}

			foreach (var patternInstanceElementToRemove in collectionToRemove)
			{
				((BaseCollection<PatternInstanceElement>)transactionNodeForInstanceToAppend.Children).Remove(patternInstanceElementToRemove);
			}
		}

		/// <summary>
		/// Passes each action listed directly under an actions element, and each action inside a
		/// comboAction, to ObjectInActionUpdate with the transformation list. The two groups are
		/// handled as separate passes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ObjectsInActionsUpdate(XmlElement documentElement, BaseCollection<ObjectTransformation> objectTransformationList)
		{
			foreach (XmlNode actionNode in documentElement.SelectNodes(@"//actions/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}

			foreach (XmlNode actionNode in documentElement.SelectNodes(@"//actions/comboAction/action"))
			{
				ObjectInActionUpdate(actionNode, objectTransformationList);
			}
		}
		#endregion
		#endregion
	}
}
