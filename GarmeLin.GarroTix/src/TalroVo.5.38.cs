/*
 * Rewrites the action and component-section markup of a pattern instance XML document in place. It
 * drops Print and Excel actions, turns object and image names into qualified names, renames
 * parameter elements to arguments, and groups component sections under new formSection elements.
 * Image attributes go through CreateImage, which reuses an image already in the model or adds one,
 * either from a file found by GetFileSource or as a reference by name. Many steps select nodes by
 * names that earlier steps produce, so the call order inside ConvertActions and
 * ConvertComponentSection matters.
 */
using System;
using System.IO;
using System.Xml;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Collections.GxTreeList;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Udm.Framework.Exceptions;

namespace GarmeLin.GarroTix
{
  class TalroVo : Packages.Patterns.Custom.PatternImportHelper
  {
    /// <summary>
    /// Returns the model's image whose qualified name matches the converted src, or creates and
    /// saves one; a new image is loaded from a file when GetFileSource finds one and is otherwise a
    /// reference by name.
    /// </summary>
    private Image CreateImage(KBModel model, string src)
    {
      Image image = null;
      string imgName = null, fileSource;

      imgName = ConvertName(src, true, false);
      image = (Image)model.GetKBObjectByQualifiedName(Genexus.Common.ObjClass.Image, imgName);
      if (image == null)
      {
        if (GetFileSource(model, src, out fileSource))
          image = (Image)AddImageFromFile(model, fileSource);
        else
          image = (Image)CreateReferenceByName(model, src);
        image.Name = imgName;

        // If the converted name is rejected, the descriptor's default name is used instead; the
        // second AddOrUpdate is not guarded, so a further failure reaches the caller, where
        // ConvertImagesToReference swallows it.
        try
        {
          AddOrUpdate(image);
        }
        catch (EntityInvalidNameException)
        {
          KBObjectDescriptor descriptor = image.Descriptor;
          image.Name = GetDefaultKBObjectPropertyValue(descriptor, KBObjectPropertyType.Name, image, descriptor);
          AddOrUpdate(image);
        }
      }
      return image;
    }

    /// <summary>
    /// Tries three locations in order and stops at the first existing file: the KB location, then
    /// the top object's IMAGE_PATH plus the base image path, then instanceBasePath plus the base
    /// image path. Parts are joined by plain concatenation, so each prefix must end in a separator.
    /// </summary>
    private bool GetFileSource(KBModel model, string src, out string fileSource)
    {
      string imgPath;
      string modelPath = model.KB.Location;

      if (!string.IsNullOrEmpty(modelPath))
      {
        string basePath = Path.GetFullPath(modelPath);
        // Moves up one directory, e.g. "C:\KB\" becomes "C:\KB\..\", so src is resolved against
        // the parent folder.
        if (model.GetPropertyValue<bool>("ConvertingFrom90"))
          basePath = basePath + "..\\";
        fileSource = basePath + src;
        if (File.Exists(fileSource))
          return true;
      }

      imgPath = model.TopObject.GetPropertyValue<string>("IMAGE_PATH");
      if (imgPath != null)
      {
        imgPath = imgPath + GetBaseImagePath();
        fileSource = imgPath + src;
        if (File.Exists(fileSource))
          return true;
      }

      // On the last candidate the result is just File.Exists, and fileSource keeps this path even
      // when it is false.
      fileSource = instanceBasePath + GetBaseImagePath();
      fileSource = fileSource + src;
      return File.Exists(fileSource);
    }

    /// <summary>
    /// Replaces each non-empty attribute value on the matched nodes with the name of the image
    /// CreateImage finds or creates. Any exception, including one from a matched node that lacks
    /// the attribute, is swallowed, so that node keeps its value and the loop moves on.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
    {
      foreach (XmlNode node in documentElement.SelectNodes(xpath))
        try
        {
          if (node.Attributes[attribute].Value != "")
            node.Attributes[attribute].Value = CreateImage((KBModel)currentModel, node.Attributes[attribute].Value).Name;
        }
        catch (Exception) { }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ConvertActions(XmlDocument instanceFile)
    {
      //Remove action because 'Print' and 'Excel' are keyword not fully supported for Draw.
      RemoveAttributes((XmlElement)XPath(instanceFile), "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

      // Guid.Empty is passed where image and domain calls pass an object class.
      ConvertObjectNameAttributeToFullyQualifiedName((XmlElement)XPath(instanceFile), "//actions/action", "gxobject", Guid.Empty);

      // Images are created before the image names are qualified, so qualification sees the names
      // CreateImage returned.
      ConvertImagesToReference((XmlElement)XPath(instanceFile), "//actions/action", "image");
      ConvertObjectNameAttributeToFullyQualifiedName((XmlElement)XPath(instanceFile), "//actions/action", "image", Genexus.Common.ObjClass.Image);
      ConvertImagesToReference((XmlElement)XPath(instanceFile), "//actions/action", "disabledImage");

      ConvertObjectNameAttributeToFullyQualifiedName((XmlElement)XPath(instanceFile), "//actions/action", "disabledImage", Genexus.Common.ObjClass.Image);

      // Children are renamed before their parent, because the later paths still rely on the
      // element name "parameters".
      ConvertAttributeValue(XPath(instanceFile), "//actions/action/parameters/parameter", "name");
      RenameAttributes(XPath(instanceFile), "//actions/action/parameters/parameter", "name", "value");
      RenameNodes(XPath(instanceFile), "//actions/action/parameters/parameter", "argument");
      RenameNodes(XPath(instanceFile), "//actions/action/parameters", "arguments");

      ConvertObjectNameAttributeToFullyQualifiedName((XmlElement)XPath(instanceFile), "//actions/comboAction/action", "gxobject", Guid.Empty);
      // The gxobject qualification runs before this rename, and every later combo path uses the
      // new name actionInCombo.
      RenameNodes(XPath(instanceFile), "//actions/comboAction/action", "actionInCombo");

      RenameAttributes(XPath(instanceFile), "//actions/action", "Layout", "layout");
      RenameAttributes(XPath(instanceFile), "//actions/comboAction/actionInCombo", "Layout", "layout");

      ConvertAttributeValue(XPath(instanceFile), "//actions/comboAction/actionInCombo/parameters/parameter", "name");
      RenameAttributes(XPath(instanceFile), "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
      RenameNodes(XPath(instanceFile), "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
      RenameNodes(XPath(instanceFile), "//actions/comboAction/actionInCombo/parameters", "arguments");

      RenameAttributes(XPath(instanceFile), "//actions/comboAction", "Layout", "layout");
    }

    /// <summary>
    /// Moves every node matched by path under one new formSection, appended to the first match's
    /// parent, and gives each WebComponent a generated name. Each match needs a type attribute, and
    /// each WebComponent also a layout attribute. With no matches, no formSection is created.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
    {
      bool isDisconinuosTop = true;
      int top = 0;
      int bottom = 0;
      XmlNode node = null;
      IBaseCollection<XmlNode> newWebComponentNodeList = new BaseCollection<XmlNode>();

      foreach (XmlNode child in currentNode.SelectNodes(path))
      {
        // The flag is true only on the first pass, so one formSection serves all matches.
        if (isDisconinuosTop)
        {
          node = child.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", child.OwnerDocument.NamespaceURI);
          isDisconinuosTop = false;
          child.ParentNode.AppendChild(node);
        }

        if (child.Attributes["type"].Value == "WebComponent")
        {
          XmlAttribute nameAttribute = child.OwnerDocument.CreateAttribute("name");
          child.Attributes.Append(nameAttribute);
          if (child.Attributes["layout"].Value == "Top")
          {
            // Three Top components get the suffixes "", "1" and "2". Any layout other than Top
            // counts as Bottom and has its own counter.
            child.Attributes["name"].Value = UniqueKBObjectPropertyValueGenerator.Create("WebComponentTop", (top > 0) ? top.ToString() : "");
            top++;
          }
          else
          {
            child.Attributes["name"].Value = UniqueKBObjectPropertyValueGenerator.Create("WebComponentBottom", (bottom > 0) ? bottom.ToString() : "");
            bottom++;
          }
        }
        newWebComponentNodeList.Add(child);
      }

      // AppendChild moves a node out of any parent it still has, so each collected node ends up
      // only under the formSection.
      RemoveAttributes(currentNode, path);
      foreach (XmlNode child in newWebComponentNodeList)
        node.AppendChild(child);
    }

    /// <summary>
    /// A node without align is skipped. An align of "&lt;default&gt;" becomes "Center" when layout
    /// is Bottom and the other literal below in all other cases.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
    {
      foreach (XmlElement node in documentElement.SelectNodes(xpath))
      {
        if (node.Attributes["align"] == null)
          continue;
        else if (node.Attributes["align"].Value == "<default>")
          if (node.Attributes["layout"].Value == "Bottom")
            node.Attributes["align"].Value = "Center";
          else
            node.Attributes["align"].Value = "Rigth";
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void ConvertComponentSection(XmlDocument instanceFile)
    {
      ConvertAttributeValue(XPath(instanceFile), "//componentSection/parameters/parameter", "name");
      RenameAttributes(XPath(instanceFile), "//componentSection/parameters/parameter", "name", "value");
      RenameNodes(XPath(instanceFile), "//componentSection/parameters/parameter", "argument");
      RenameNodes(XPath(instanceFile), "//componentSection/parameters", "arguments");

      // Domains are qualified while the attribute is still named domain, before it is renamed to
      // basedOn.
      ConvertObjectNameAttributeToFullyQualifiedName((XmlElement)XPath(instanceFile), "//componentSection/attributes/attribute", "domain", Genexus.Common.ObjClass.Domain);
      RenameAttributes(XPath(instanceFile), "//componentSection/attributes/attribute", "domain", "basedOn");

      ConvertObjectNameAttributeToFullyQualifiedName((XmlElement)XPath(instanceFile), "//componentSection", "gxobject", Guid.Empty);

      ConvertComponentSectionAlignProperty((XmlElement)XPath(instanceFile), "//componentSection");

      // Component sections under each selection and each tab are grouped into their own
      // formSection.
      foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
        CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");

      foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
        CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");

      // These renames run after grouping because both paths require a formSection parent. Sections
      // of any other type keep the name componentSection.
      RenameNodes(XPath(instanceFile), "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
      RenameNodes(XPath(instanceFile), "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
    }
  }
}
