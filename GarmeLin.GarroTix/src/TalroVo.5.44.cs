/*
 * Converts parts of an imported pattern instance XML document into references to objects in a
 * knowledge-base model. ConvertActions and ConvertComponentSection each run a fixed sequence of
 * inherited conversions over XPath matches. ConvertActions first swaps image file names for image
 * GUIDs through ConvertImagesToReference, which calls CreateImage, which calls GetFileSource.
 * ConvertComponentSection also rewrites default alignment values and moves componentSection
 * elements under a new formSection element, after which its formSection paths can match.
 */
using System;
using System.IO;
using System.Linq;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Architecture.Common.Descriptors;
using System.Reflection;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using GarmeLin.SELDAZO.Common;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.Architecture.Common.IO;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Types;
using Jalnora.Architecture.Language.CustomProperties;
using Jalnora.Udm.Framework.Exceptions;


namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Relies on PatternImportHelper for RemoveNodes, ConvertControl, ConvertBuildingBlock,
	/// ConvertAttributeReference, GetBaseImagePath and currentModel, and declares no fields of its
	/// own.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{		
		/// <summary>
		/// Returns the image named after src's file name, reusing an existing one so repeated
		/// references to one file share one image; otherwise it creates and saves a new image. For
		/// "img/logo.gif" the lookup name is the valid-name form of "logo".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Image CreateImage(KBModel model, string src)
		{
			string        fileSource;
			Image         image = null;
			string imageName = NameHelper.GetValidName(Path.GetFileNameWithoutExtension(src));
			
			image = Image.Get(model, imageName);
			if (image != null)
				return image;
			
			if (GetFileSource(model, src, out fileSource))
				image = Image.CreateFromFile(model, fileSource);
			else
				image = Image.Create(model, src);
			
			// The name is set after creation so both creation branches end with the same name used
			// for the lookup, letting later calls find this image through Image.Get.
			image.Name = imageName;
			
			try{
				image.Save();
			}
			catch(EntityInvalidNameException)
			{
				//If the name is not valid, use a unique one
				KBObjectDescriptor kbDesc = KBObjectDescriptor.Get(image.Type);
				// The second save has no handler, so a further failure propagates to the caller;
				// in ConvertImagesToReference that exception is caught per node.
				image.Name = NameHelper.GetUniqueName(kbDesc.Name, image.Name, kbDesc);
				image.Save();
			}			
			
			return image;
		}
		
		/// <summary>
		/// Builds a full path for src, trying model.Location first and then the module's IMAGE_PATH
		/// property joined with GetBaseImagePath. Either of these candidates is used only when the
		/// file exists there.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool GetFileSource(KBModel model, string src, out string fileSource)
		{
			string picturePath;
			string instanceBasePath = model.Location;
			
			if (!string.IsNullOrEmpty(instanceBasePath))
			{
				picturePath = PathHelper.AddBackslash(instanceBasePath);
				//ConvertingFrom90 ==> the images are one level up
				if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
					picturePath = picturePath + "..\\";
				
				fileSource = picturePath + src;
				if (File.Exists(fileSource))
					return true;
			}
			
			//Try with Image Path property of the Module
			string modulePictureProperty = ((PropertiesObject)model.Parent.Properties).GetPropertyValue<string>("IMAGE_PATH");
			
			// IMAGE_PATH is used as given, with no separator added before GetBaseImagePath.
			if (modulePictureProperty != null)
			{
				modulePictureProperty = modulePictureProperty + GetBaseImagePath();
				fileSource = modulePictureProperty + src;
				if(File.Exists(fileSource))
					return true;
			}
			
			// The last candidate joins model.Location and GetBaseImagePath and is returned without
			// a File.Exists check.
			fileSource = instanceBasePath + GetBaseImagePath();
			fileSource = fileSource + src;
			return true;
		}
		
		
		/// <summary>
		/// Replaces each non-empty attribute value, read as an image file path, with the GUID
		/// string of the matching image in currentModel. Any exception is caught per node,
		/// including the NullReferenceException from a node without the attribute, so that node
		/// keeps its value and the loop continues.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
		{
			foreach (XmlNode controlNode in documentElement.SelectNodes(xpath))
			{
				try
				{
					if (controlNode.Attributes[attribute].Value != "")
						controlNode.Attributes[attribute].Value= CreateImage(currentModel, controlNode.Attributes[attribute].Value).Guid.ToString();				
				}
				catch (Exception) {}
			}
		}

		
		/// <summary>
		/// Rewrites action and comboAction elements in place. Print and Excel actions are removed
		/// first, in both spellings, so no later step creates images or references for them.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertActions(XmlDocument instanceFile)
		{
			this.RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
			this.ConvertBuildingBlock(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

			// image and disabledImage already hold GUIDs when ConvertBuildingBlock sees them with
			// ObjClass.Image, so each reference conversion must stay before its building-block
			// call.
			this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
			this.ConvertBuildingBlock(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
			this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
			this.ConvertBuildingBlock(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

			this.ConvertAttributeReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
			this.ConvertControl(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
			this.ConvertControl(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
			this.ConvertControl(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
			this.ConvertBuildingBlock(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
			this.ConvertControl(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
			this.ConvertControl(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
			
			// This path uses "actionInCombo" like the others; XPath names are
			// case-sensitive, so it only matches elements spelled that way.
			this.ConvertControl(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
			this.ConvertAttributeReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
			this.ConvertControl(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
			this.ConvertControl(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
			this.ConvertControl(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
			this.ConvertControl(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
		}
		
		
		/// <summary>
		/// Wraps every match of path under currentNode in one new formSection element appended to
		/// the first match's parent, naming WebComponent matches along the way. With no match, no
		/// formSection is created and nothing moves.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
		{
			bool first = true;
			int firstCounter = 0;
			int secondCounter = 0;
			XmlNode formSection = null;
			IBaseCollection<XmlNode> sections = new BaseCollection<XmlNode>();
			foreach (XmlNode node in currentNode.SelectNodes(path))
			{
				if (first)
				{
					formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
					first = false;
					node.ParentNode.AppendChild(formSection);
				}

				if (node.Attributes["type"].Value == "WebComponent")
				{
					//Calculate name of WebComponent
					XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
					// Appending replaces any existing name attribute, since
					// XmlAttributeCollection.Append removes an attribute with the same name.
					node.Attributes.Append(nameAttribute);
					// Top and non-Top layouts are counted separately: three Top components become
					// WebComponentTop, WebComponentTop1 and WebComponentTop2, while the first
					// Bottom one is WebComponentBottom. Every match needs a type attribute and
					// every WebComponent a layout attribute, or a NullReferenceException escapes.
					if (node.Attributes["layout"].Value == "Top")
					{
						node.Attributes["name"].Value = "WebComponentTop" + (firstCounter > 0 ? firstCounter.ToString() : "");
						firstCounter++;
					}
					else
					{
						node.Attributes["name"].Value = "WebComponentBottom" + (secondCounter > 0 ? secondCounter.ToString() : "");
						secondCounter++;
					}
				}

				sections.Add(node);
			}

			// Nodes are collected before RemoveNodes runs and appended again afterwards, so
			// formSection receives them in the document order of the matches.
			this.RemoveNodes(currentNode, path);

			foreach (XmlNode section in sections)
			{
				formSection.AppendChild(section);
			}
		}
		
		
		/// <summary>
		/// Replaces an align of "&lt;default&gt;" with "Center" for Bottom layout and "Rigth"
		/// otherwise. Elements without align, and any other align value, are left unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
		{	
			foreach (XmlElement controlNode in documentElement.SelectNodes(xpath))
			{
				if (controlNode.Attributes["align"] != null)
				{
					// A "<default>" align requires a layout attribute, because layout is read
					// before the else branch is tried.
					if ((controlNode.Attributes["align"].Value == "<default>") && (controlNode.Attributes["layout"].Value=="Bottom"))
						controlNode.Attributes["align"].Value="Center";
					else if(controlNode.Attributes["align"].Value=="<default>")
						controlNode.Attributes["align"].Value="Rigth";
				}
			}
			
		}
		
		/// <summary>
		/// Converts componentSection parameters, attribute domains and the gxobject reference, then
		/// fixes alignment and groups sections into formSection elements.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void ConvertComponentSection(XmlDocument instanceFile)
		{
			this.ConvertAttributeReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
			this.ConvertControl(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
			this.ConvertControl(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");

			this.ConvertControl(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
			this.ConvertBuildingBlock(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
			this.ConvertControl(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
			this.ConvertBuildingBlock(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

			this.ConvertComponentSectionAlignProperty((XmlElement)instanceFile.DocumentElement, "//componentSection");

			// Each selection element gets its own formSection holding its direct componentSection
			// children.
			foreach (XmlElement subNode in instanceFile.SelectNodes("//selection"))
			{
				this.CreateAttributeInFormAndWebComponentInFormFromPath(subNode, "componentSection");
			}
			//for WebComponentPane
			foreach (XmlElement subNode in instanceFile.SelectNodes("//tab"))
			{
				this.CreateAttributeInFormAndWebComponentInFormFromPath(subNode, "componentSection");
			}

			//WebComponentPanel
			this.ConvertControl(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
			// These two paths only match after the loops above have moved componentSection
			// elements under formSection, so they must stay after the grouping.
			this.ConvertControl(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
		}
	}
}
