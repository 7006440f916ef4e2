/*
 * Rewrites an XML pattern instance document in place, moving filter attributes, actions, image
 * references and form sections into a new element and attribute layout. ConvertFilters and
 * ConvertActions each run a fixed sequence of edits over the whole document through inherited
 * helpers such as RenameAttribute, FixAttributesName and RemoveNodes, and later steps depend on
 * names produced by earlier ones. Image attributes become image object names through CreateImage,
 * which reuses a model image or imports one from a file found by GetFileSource. The inherited
 * currentModel and instanceBasePath are the only shared state the code reads.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Exceptions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Collections;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Declares no fields of its own; every method edits the XML it is given, and only the image
	/// methods touch the model.
	/// </summary>
	class TalroVo : PatternImportHelper
	{
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertFilters(XmlDocument instanceFile)
		{
			// The "//filterAttribute" pattern matches at any depth. Each node needs saveState,
			// name and Enable attributes, because a missing one makes the indexer return null and
			// reading Value throws.
			foreach (XmlNode node in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
			{
				// A saveState of "<default>" is made explicit as "True".
				if (node.Attributes["saveState"].Value.Equals("<default>"))
					node.Attributes["saveState"].Value = "True";

				if (node.Attributes["saveState"].Value.Equals("<defautl>"))
					node.Attributes["saveState"].Value = "True";

				// The name is converted here, before the basedOn fix at the end that reads the
				// name attribute, so that step sees the converted name.
				node.Attributes["name"].Value = ConvertVariableName(node.Attributes["name"].Value);

				// Enable is compared case-insensitively, so "False" and "false" both give the node
				// readOnly="True"; the Enable attribute itself is kept.
				if (node.Attributes["Enable"].Value.ToLower().Equals("false"))
				{
					XmlAttribute attribute = node.OwnerDocument.CreateAttribute("readOnly");
					attribute.Value = "True";
					node.Attributes.Append(attribute);
				}

				ConvertFilterControlInfo(node);
			}

			// The domain attribute must be renamed to basedOn before the next call, which reads
			// basedOn as a domain reference.
			RenameAttribute(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
			FixAttributeOrDomainBasedOn(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
			FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");

			//Renames childs of filterAttributes: attributes => filterAttribute
			FixAttributesName(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
		{
			XmlElement controlInfo;
			// Filter attributes without a controlInfo child are left as they are.
			if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
			{
				controlInfo = filterAttributeNode.SelectSingleNode("controlInfo") as XmlElement;
				// The first call takes two names, and the next two take an object class for the
				// itemValue and itemDescription entries.
				FixAttributeOrDomainListItemValueList(controlInfo, "itemValues", "itemValue");
				FixAttributeOrDomainListItemValueList(controlInfo, "itemValue", ObjClass.Attribute);
				FixAttributeOrDomainListItemValueList(controlInfo, "itemDescription", ObjClass.Attribute);
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Image CreateImage(KBModel model, string src)
		{
			// The image name is the file name without directory or extension, so "img/logo.gif"
			// gives "logo".
			string name = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
			// An image with that name already in the model is returned as it is, with no file
			// lookup and no save.
			Image img = Image.Get(model, name);
			if (img != null)
				return img;

			string fileSource;
			// A file found on disk is imported; otherwise the image is created from its base using
			// the raw src value.
			if (GetFileSource(model, src, out fileSource))
			{
				img = (Image)model.Objects.Import(fileSource);
			}
			else
			{
				img = (Image)model.Objects.CreateFromBase(ObjClass.Image, src);
			}
			img.Name = name;
			try
			{
				img.Save();
			}
			catch (EntityInvalidNameException)
			{
				KBObjectDescriptor objectDescriptor = Activator.CreateInstance(img.Descriptor.GetType()) as KBObjectDescriptor;
				img.Name = Util.GetTemporaryName(objectDescriptor.TypeDescriptor, img.Model, objectDescriptor);
				img.Save();
			}
			return img;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			// Locations are tried in order: the model base path's directory, then IMAGE_PATH plus
			// the base image folder, then instanceBasePath plus that folder. The first existing
			// file wins, and when none exists the out value still holds the last candidate.
			string basePath, dir, path;
			basePath = model.BasePath;
			if (!String.IsNullOrEmpty(basePath))
			{
				//Find in the folder of the model
				dir = Path.GetDirectoryName(basePath);
				// With basePath "C:\KB\Data" and src "a.gif" the candidate is "C:\KB\a.gif", or
				// "C:\KB\..\a.gif" when ConvertingFrom90 is set.
				if (model.KB.Version.PropertiesObject.GetPropertyValue<bool>("ConvertingFrom90"))
					//Convert from 9.0
					dir = Path.Combine(dir, "..\\");

				fileSource = Path.Combine(dir, src);
				if (File.Exists(fileSource))
					return true;
			}

			path = model.Version.PropertiesObject.GetPropertyValue<string>("IMAGE_PATH");
			// A missing IMAGE_PATH property skips this location.
			if (path != null)
			{
				path = Path.Combine(path, GetBaseImagePath());
				fileSource = Path.Combine(path, src);
				if (File.Exists(fileSource))
					return true;
			}

			//Find in instance base path
			fileSource = Path.Combine(instanceBasePath, GetBaseImagePath());
			fileSource = Path.Combine(fileSource, src);
			return File.Exists(fileSource);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode node in documentElement.SelectNodes(xpath))
			{
				// Each node is handled on its own, and any exception, such as a missing attribute
				// or a failed image save, leaves that node unchanged and moves on to the next.
				// Empty values are skipped.
				try
				{
					if (node.Attributes[attribute].Value != "")
						node.Attributes[attribute].Value = CreateImage(currentModel, node.Attributes[attribute].Value).QualifiedName;
				}
				catch (Exception)
				{
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertActions(XmlDocument instanceFile)
		{
			// Print and Excel actions, in either capitalization shown, are removed first so that
			// no later step converts them.
			RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

			/* ACTION GXOBJECT */
			FixAttributeOrDomainBasedOn(instanceFile.DocumentElement, "//actions/action", "gxobject", System.Guid.Empty);

			//Convert images
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			// The image value has already been replaced by the image's qualified name, and this
			// call then fixes that name as an image reference; disabledImage follows the same two
			// steps.
			FixAttributeOrDomainBasedOn(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			FixAttributeOrDomainBasedOn(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			//Duplicate attribute arguments in attribute argument
			InsertOneValueFromAnother(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			//Convert parameter argument to parameter, parameterIn
			FixAttributesName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			/* ACTIONIN ARGUMENTS - FIX: argument => arguments */
			FixAttributesName(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

			// Combo actions are fixed while still named "action", then renamed to actionInCombo,
			// and the steps that follow address them only by the new name.
			FixAttributeOrDomainBasedOn(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", System.Guid.Empty);
			FixAttributesName(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

			RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

			InsertOneValueFromAnother(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			FixAttributesName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			FixAttributesName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

			// The comboAction element's own layout is renamed after its children.
			RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}

        /// <summary>
        /// Move the nodes in the path into a new "formSection" node, naming the webcomponent nodes by their layout
        /// </summary>
        /// <param name="currentNode">The parent container node</param>
        /// <param name="path">The path of the nodes to move</param>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			// The first matched node triggers creation of a single formSection on its parent. When
			// the path matches nothing, no section is created and the final loop has nothing to
			// move.
			bool first = true;

            // Current top index
            int top = 0;

            // Current bottom index
            int bottom = 0;
            
            XmlNode generalNode = null;
			XmlAttribute nameAttribute = null;
            
            // Collection to save the nodes to join
            Jalnora.Common.Collections.IBaseCollection<XmlNode> nodesToJoin = new Jalnora.Common.Collections.BaseCollection<XmlNode>();

			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (first)
                {
                    // Create the "formSection" node on the container node to join the nodes inside it
                    generalNode = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);

					first = false;
                    node.ParentNode.AppendChild(generalNode);
                }

				// Every matched node needs a type attribute, and WebComponent nodes also need a
				// layout attribute.
				if (node.Attributes["type"].Value.Equals("WebComponent"))
				{
					// Appending a new name attribute replaces any name the node already had.
					nameAttribute = node.OwnerDocument.CreateAttribute("name");
					node.Attributes.Append(nameAttribute);

					if (node.Attributes["layout"].Value.Equals("Top"))
					{
						// Numbering starts unsuffixed: three Top components are named
						// WebComponentTop, WebComponentTop1 and WebComponentTop2. Any layout other
						// than "Top" is counted as bottom.
						node.Attributes["name"].Value = "WebComponentTop" + (top > 0 ? top.ToString() : "");
                        
                        // Increment the global top count
						top++;
					}
                    else
					{
						node.Attributes["name"].Value = "WebComponentBottom" + (bottom > 0 ? bottom.ToString() : "");
                        
                        // Increment the global bottom count
                        bottom++;
					}
				}

				nodesToJoin.Add(node);
			}

			// The matched nodes are detached from their parents, while nodesToJoin still holds
			// them, so the loop below re-appends them into the section in document order.
			RemoveNodes(currentNode, path);

            // Move every node inside the "formSection" node
            foreach (XmlNode node in nodesToJoin)
                generalNode.AppendChild(node);
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{
            // Only an align of "<default>" is changed, and the node then also needs a layout
            // attribute.
            foreach (XmlNode node in documentElement.SelectNodes(xpath)){
                if (node.Attributes["align"] != null)
                {
                    XmlElement xe = node as XmlElement;
                    if (!xe.Attributes["align"].Value.Equals("<default>"))
                        continue;
                    // A Bottom layout is centered, and any other layout gets the right-alignment
                    // value set below.
                    if (xe.Attributes["layout"].Value.Equals("Bottom"))
                        xe.Attributes["align"].Value = "Center";
                    else
                        xe.Attributes["align"].Value = "Rigth";
                }
            }
		}
	}
}
