/*
 * Rewrites a pattern instance XML document in place. Action nodes and component sections pass
 * through a fixed sequence of attribute and parameter conversions. Image attributes are swapped
 * for the name of a knowledge base Image object, which CreateImage finds or creates from a file
 * located by GetFileSource. Component sections under each selection and tab are regrouped into a
 * new formSection element. Later steps select nodes by paths and values that earlier steps
 * produce, so the call order matters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
   internal partial class TalroVo : PatternImportHelper
   {
      #region ConvertActions

      /// <summary>
      /// Converts the k2b entity services actions.
      /// </summary>
      /// <param name="instanceFile">The instance file.</param>
      public void ConvertActions(XmlDocument instanceFile)
      {
         // Print and Excel actions, in either capitalization, are dropped first, so none of the
         // later conversions touch them.
         RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
         ConvertGXObject(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
         // The image reference must be resolved before the ConvertGXObject call on the same
         // attribute, because that call then sees the image name that CreateImage returned rather
         // than the raw file path.
         ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
         ConvertGXObject(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
         ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
         ConvertGXObject(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
         ConvertWSParameter(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
         ConvertWSParameterToParameter(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
         // Each parameter is converted before its enclosing parameters element, so the inner nodes
         // are handled first.
         ConvertParameterToParameters(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
         ConvertParameterToParameters(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
         #region convertComboAction

         ConvertGXObject(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
         ConvertParameterToParameters(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
         ConvertWSParameterToParameter(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
         ConvertWSParameterToParameter(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
         ConvertWSParameter(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
         ConvertWSParameterToParameter(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
         ConvertParameterToParameters(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
         ConvertParameterToParameters(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
         ConvertWSParameterToParameter(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
         #endregion
      }

      #endregion
      #region CreateAttributeInFormAndWebComponentInFormFromPath and Sort methods

      /// <summary>
      /// Creates the attribute in form and web component in form from path.
      /// </summary>
      /// <param name="currentNode">The current node.</param>
      /// <param name="path">The path.</param>
      public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
      {
         // The first matching node triggers creation of the grouping element, so parent stays null
         // when nothing matches. In that case the final loop has nothing to append.
         bool isFirst = true;
         int indexFreeStyleGridTop = 0;
         int indexFreeStyleGridBottom = 0;
         XmlNode parent = null;
         IBaseCollection<XmlNode> listaToSort = new BaseCollection<XmlNode>();

         IEnumerator formSectionNodes = currentNode.SelectNodes(path).GetEnumerator();
         while (formSectionNodes.MoveNext())
         {
            XmlNode formSectionNode = (XmlNode)formSectionNodes.Current;
            if (isFirst)
            {
               // The new formSection is appended to the parent of the first match. All matches
               // under currentNode are later moved into this one element, in document order.
               parent = formSectionNode.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", formSectionNode.OwnerDocument.NamespaceURI);
               isFirst = false;
               formSectionNode.ParentNode.AppendChild(parent);
            }

            // Every matched node must carry a type attribute, and WebComponent nodes must also
            // carry layout. A missing attribute throws here, because nothing catches the
            // exception.
            if (formSectionNode.Attributes["type"].Value == "WebComponent")
            {
               XmlAttribute name = formSectionNode.OwnerDocument.CreateAttribute("name");
               // XmlAttributeCollection.Append replaces any existing attribute with the same name,
               // so a previous name value is discarded.
               formSectionNode.Attributes.Append(name);

               if (formSectionNode.Attributes["layout"].Value == "Top")
               {
                  // The Top and Bottom counters are kept separately and only the first of each
                  // kind has no suffix. For example, WebComponent nodes laid out Top, Bottom, Top
                  // become WebComponentTop, WebComponentBottom and WebComponentTop1.
                  formSectionNode.Attributes["name"].Value = "WebComponentTop" + (indexFreeStyleGridTop > 0 ? indexFreeStyleGridTop.ToString() : "");
                  indexFreeStyleGridTop++;
               }
               else
               {
                  formSectionNode.Attributes["name"].Value = "WebComponentBottom" + (indexFreeStyleGridBottom > 0 ? indexFreeStyleGridBottom.ToString() : "");
                  indexFreeStyleGridBottom++;
               }
            }
            listaToSort.Add(formSectionNode);
         }

         RemoveNodes(currentNode, path);

         // AppendChild moves each collected node under the new formSection, keeping the order in
         // which SelectNodes returned them.
         IEnumerator<XmlNode> moveListToSort = listaToSort.GetEnumerator();
         while (moveListToSort.MoveNext())
         {
            XmlNode formSectionNode = moveListToSort.Current;
            parent.AppendChild(formSectionNode);
         }
      }

      #endregion
      #region ConvertImagesToReference

      /// <summary>
      /// Converts the images to reference.
      /// </summary>
      /// <param name="documentElement">The document element.</param>
      /// <param name="xpath">The xpath.</param>
      /// <param name="attribute">The attribute.</param>
      public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
      {
         foreach (XmlNode actionNode in documentElement.SelectNodes(xpath))
         {
            try
            {
               // Empty values are left alone. A missing attribute throws a NullReferenceException,
               // which is caught below like any other failure.
               if (actionNode.Attributes[attribute].Value != "")
               {
                  // CreateImage may return an existing image, or a newly saved one whose name
                  // differs from the file name if the first save was rejected.
                  actionNode.Attributes[attribute].Value = CreateImage(currentModel, actionNode.Attributes[attribute].Value).Name;
               }
            }
            catch (Exception)
            {
               // Any exception, including one from image creation or saving, leaves that node's
               // value unchanged and moves on to the next node.
               continue;
            }
         }
      }

      #endregion
      #region ConvertComponentSectionAlignProperty

      /// <summary>
      /// Converts the default align property of the component sections.
      /// </summary>
      /// <param name="documentElement">The document element.</param>
      /// <param name="xpath">The xpath.</param>
      public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
      {
         foreach (XmlElement componentSectionNode in documentElement.SelectNodes(xpath))
         {
            if (componentSectionNode.Attributes["align"] == null)
               continue;
            // Only the placeholder value is rewritten. Explicit alignments and nodes without an
            // align attribute stay as they are.
            if (componentSectionNode.Attributes["align"].Value != "<default>")
               continue;

            // A layout attribute is required on every node whose align is the placeholder. Bottom
            // maps to Center and every other layout to the other value.
            if (componentSectionNode.Attributes["layout"].Value == "Bottom")
               componentSectionNode.Attributes["align"].Value = "Center";
            else
               componentSectionNode.Attributes["align"].Value = "Rigth";
         }
      }

      #endregion
      #region ConvertComponentSection

      /// <summary>
      /// Converts the component section.
      /// </summary>
      /// <param name="instanceFile">The instance file.</param>
      public void ConvertComponentSection(XmlDocument instanceFile)
      {
         ConvertWSParameter(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
         ConvertWSParameterToParameter(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
         ConvertParameterToParameters(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
         ConvertParameterToParameters(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
         // The domain is converted before it is also rewritten as basedOn on the same attribute
         // nodes.
         ConvertGXObject(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
         ConvertWSParameterToParameter(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
         ConvertGXObject(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
         ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

         // The grouping must run before the next two calls, because their paths only match
         // componentSection nodes once they sit under the new formSection elements.
         IEnumerator selectionNodes = instanceFile.SelectNodes("//selection").GetEnumerator();
         while (selectionNodes.MoveNext())
         {
            XmlElement selectionNode = (XmlElement)selectionNodes.Current;
            CreateAttributeInFormAndWebComponentInFormFromPath(selectionNode, "componentSection");
         }

         IEnumerator tabNodes = instanceFile.SelectNodes("//tab").GetEnumerator();
         while (tabNodes.MoveNext())
         {
            XmlElement tabNode = (XmlElement)tabNodes.Current;
            CreateAttributeInFormAndWebComponentInFormFromPath(tabNode, "componentSection");
         }

         // WebComponent sections and Attributes or FreeStyleGrid sections are converted to
         // different parameter kinds, selected by their type attribute.
         ConvertParameterToParameters(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
         ConvertParameterToParameters(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
      }

      #endregion
      #region GetFileSource

      /// <summary>
      /// Gets the file source.
      /// </summary>
      /// <param name="model">The model.</param>
      /// <param name="src">The source.</param>
      /// <param name="fileSource">The file source.</param>
      /// <returns></returns>
      private bool GetFileSource(KBModel model, string src, out string fileSource)
      {
         //Get the image relative to the model path
         string modelPath = model.TargetPath;
         // Candidates are tried in order: the model target directory, then IMAGE_PATH, then the
         // instance base path. Each candidate is src appended to a base by plain concatenation,
         // with no separator inserted.
         if (!string.IsNullOrEmpty(modelPath))
         {
            string basePath = Path.GetDirectoryName(modelPath);
            // For a knowledge base marked ConvertingFrom90, the search moves one level up. For
            // example, a base of C:\KB\Model becomes C:\KB\Model\..\ through Path.Combine.
            if (model.KB.DesignModel.Properties.GetPropertyValue<bool>("ConvertingFrom90"))
               basePath = Path.Combine(basePath, "..\\");

            fileSource = basePath + src;
            if (File.Exists(fileSource))
               return true;
         }

         //Get the images from the IMAGE_PATH
         string imagesPath = model.KB.Properties.GetPropertyValue<string>("IMAGE_PATH");
         if (imagesPath != null)
         {
            imagesPath = imagesPath + GetBaseImagePath();
            fileSource = imagesPath + src;
            if (File.Exists(fileSource))
               return true;
         }

         //We couldn't find the image, so we just use the instance base path
         fileSource = instanceBasePath + GetBaseImagePath();
         fileSource = fileSource + src;
         return true;
      }
      #endregion
      
      #region Create Image

      /// <summary>
      /// Creates the image.
      /// </summary>
      /// <param name="model">The model.</param>
      /// <param name="src">The source.</param>
      /// <returns></returns>
      private Image CreateImage(KBModel model, string src)
      {
         string imageName, source;
         Image image = null;

         // The lookup name comes from the file name alone, without directory or extension. For
         // example, images\logo.png looks up the cleaned form of logo.
         imageName = CleanObjectName(Path.GetFileNameWithoutExtension(src));
         image = Image.Get(model, imageName);

         // An existing image with that name is reused as is, so no file is read and nothing is
         // saved.
         if (image != null) return image;

         // GetFileSource as shown always returns true, so the image is always created from the
         // path it built.
         if (GetFileSource(model, src, out source))
            image = K2BImportUtils.CreateImage(model, source);
         else
            image = K2BImportUtils.SearchImage(model, src);

         image.Name = imageName;
         try
         {
            image.Save();
         }
         catch (EntityInvalidNameException)
         {
            KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
            image.Name = GetIndividualObjectName(descriptor.Name, image.Model, descriptor);
            image.Save();
         }

         return image;
      }

      #endregion
   }
}
