using System;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework.Exceptions;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework;
using System.Xml;
using Artech.Udm.Framework.References;
using Artech.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Properties;
using System.IO;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Import helper that rewrites older pattern XML into the current layout, turning image names
    /// into image object references and grouping screen components under formSection nodes.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// The image name is the file name with no directory and no extension, for example
        /// "icons\\print.gif" gives "print". An image already found under that name is returned as
        /// is and nothing is read from disk.
        /// </summary>
        private Image CreateImage(KBModel model, string src)
        {
            string imageName = Path.GetFileNameWithoutExtension(Path.GetFileName(src));
            Image image = CreateImageByName(model, imageName);
            if (image != null)
            {
                return image;
            }
            if (GetFileSource(model, src, out var fileSource))
            {
                image = CreateImageBySource(model, fileSource);
            }
            else
            {
                image = CreateImageFromFile(model, src);
            }
            image.Name = imageName;
            // If the name is rejected as invalid, the save is retried once under a generated name,
            // so the returned image may not carry the file's name.
            try
            {
                image.Save();
            }
            catch (EntityInvalidNameException)
            {
                KBObjectDescriptor descriptor = KBObjectDescriptor.Get(image.Type);
                image.Name = GetNewObjectName(descriptor.Name, image.Model, descriptor);
                image.Save();
            }
            return image;
        }

        /// <summary>
        /// Looks for the file first under the model image path, then under the KB IMAGE_PATH plus
        /// the base image path, and finally falls back to the instance base path. The result is
        /// always true, so the fallback path is returned even when no file exists there.
        /// </summary>
        private bool GetFileSource(KBModel model, string src, out string fileSource)
        {
            string modelImagePath, imageDirectory, imagePath;
            modelImagePath = GetModelImagePathProperty(model);
            if (!string.IsNullOrEmpty(modelImagePath))
            {
                imageDirectory = Path.GetFullPath(modelImagePath);
                if (((PropertiesObject)model.KB.DesignModel.Properties).GetPropertyValue<bool>("ConvertingFrom90"))
                {
                    // When the model is flagged as converting from 90, the lookup goes one
                    // directory above the model image path. The string is joined directly, so the
                    // path property must end with a separator for this to resolve.
                    imageDirectory = imageDirectory + "..\\";
                }
                fileSource = imageDirectory + src;
                if (File.Exists(fileSource)) return true;
            }
            imagePath = ((PropertiesObject)model.KB.Properties).GetPropertyValue<string>("IMAGE_PATH");
            if (imagePath != null)
            {
                imagePath = imagePath + GetBaseImagePath();
                fileSource = imagePath + src;
                if (File.Exists(fileSource)) return true;
            }
            fileSource = instanceBasePath + GetBaseImagePath();
            fileSource = fileSource + src;
            return true;
        }

        /// <summary>
        /// Funcion para transformar las imagenes de valores a objeto
        /// Esta funcion va a tomar los atributos que se pasan de parametro
        /// con el xpath y el documento pasados por parametro, buscaran en la escructura del 
        /// documento principal y trabajará con los atributos en especificos, toma el valor
        /// en texto de la imagen y llama a la funcion CreateImage que crea la imagen y retorna
        /// el objeto imagen en el xml
        /// </summary>
        /// <param name="documentElement">Documento xml donde se le hara el trabajo</param>
        /// <param name="xpath">El xpath: "Action/Comboaction"</param>
        /// <param name="attribute">El nombre del atributo: "Image"</param>
        public void ConvertImagesToReference(XmlElement documentElement, string xpath, string attribute)
        {
            foreach (XmlNode node in documentElement.SelectNodes(xpath))
            {
                try
                {
                    // Empty values are skipped, so an action with no image gets no image object.
                    if (node.Attributes[attribute].Value != "")
                    {
                        // The attribute value is replaced by the string form of the image's entity
                        // key, so after this call it holds a reference rather than a file name.
                        // Any exception, including a missing attribute on the node, is swallowed
                        // and the node keeps its old value.
                        node.Attributes[attribute].Value = EntityReference.FromEntityKey(this.CreateImage((KBModel)this.currentModel, (string)node.Attributes[attribute].Value)).ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void ConvertActions(XmlDocument instanceFile)
        {
            XmlElement rootElement = instanceFile.DocumentElement;
            // Print and Excel actions are handled first, before the general per-action rewrites
            // below run on what is left.
            ReplaceNodeValue(rootElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            ReplaceNodeValue(rootElement, "//actions/action", "gxobject", Guid.Empty);
            // Each image conversion must run before the ReplaceNodeValue for the same attribute,
            // because that step works on the reference that ConvertImagesToReference writes.
            ConvertImagesToReference(rootElement, "//actions/action", "image");
            ReplaceNodeValue(rootElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(rootElement, "//actions/action", "disabledImage");
            ReplaceNodeValue(rootElement, "//actions/action", "disabledImage", ObjClass.Image);
            // The parameter "name" attribute is handled first and then renamed to "value", and
            // only after that are parameter elements renamed to "argument" and their container to
            // "arguments". The later xpaths still use the old element names, so this order
            // matters.
            ReplaceAttribute(rootElement, "//actions/action/parameters/parameter", "name");
            ReplaceAttribute(rootElement, "//actions/action/parameters/parameter", "name", "value");
            ReplaceNodeValueByAtribute(rootElement, "//actions/action/parameters/parameter", "argument");
            ReplaceNodeValueByAtribute(rootElement, "//actions/action/parameters", "arguments");
            ReplaceNodeValue(rootElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            // Actions inside a combo become actionInCombo elements, and the lines below select
            // them by that new name.
            ReplaceNodeValueByAtribute(rootElement, "//actions/comboAction/action", "actionInCombo");
            ReplaceAttribute(rootElement, "//actions/action", "Layout", "layout");
            ReplaceAttribute(rootElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            ReplaceAttribute(rootElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            ReplaceAttribute(rootElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            ReplaceNodeValueByAtribute(rootElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            ReplaceNodeValueByAtribute(rootElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            ReplaceAttribute(rootElement, "//actions/comboAction", "Layout", "layout");
        }
        /// <summary>
        /// Se le envía la estructura xml currentNode que contiene los componentes de una pantalla.
        /// path es la ruta xpath de los componentSection (attributes, FreeStyleGrid, WebComponent);
        /// los WebComponent reciben un nombre según su layout (Top o Bottom) y todos los
        /// componentes se mueven a un nuevo nodo formSection
        /// </summary>
        /// <param name="currentNode">Es la estructura xml donde se encuentra la pantalla </param>
        /// <param name="path">Ruta del xml que se quiere recorrer </param>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            // The formSection is created lazily on the first match, so a parent with no matching
            // children gets no formSection. The loop after ReplaceNodeValue then has nothing to
            // move.
            bool isFirst = true;
            int Contador_WC = 0;
            int Contador_wcbot = 0;
            XmlNode formSectionNode = null;
            BaseCollection<XmlNode> WC_Bottom = new BaseCollection<XmlNode>();
            foreach (XmlNode c in currentNode.SelectNodes(path))
            {
                if (isFirst)
                {
                    formSectionNode = c.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", c.OwnerDocument.NamespaceURI);
                    isFirst = false;
                    c.ParentNode.AppendChild(formSectionNode);
                }
                if (c.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute attribute = c.OwnerDocument.CreateAttribute("name");
                    c.Attributes.Append(attribute);
                    if (c.Attributes["layout"].Value == "Top")
                    {
                        // Numbering is kept separately for Top and Bottom. The first of each kind
                        // has no suffix and later ones count from 1, for example WebComponentTop,
                        // WebComponentTop1, WebComponentTop2. Any layout other than Top counts as
                        // Bottom.
                        c.Attributes["name"].Value = "WebComponentTop" + (Contador_WC > 0 ? Contador_WC.ToString() : "");
                        Contador_WC++;
                    }
                    else
                    {
                        c.Attributes["name"].Value = "WebComponentBottom" + (Contador_wcbot > 0 ? Contador_wcbot.ToString() : "");
                        Contador_wcbot++;
                    }
                }
                // Every matched node is collected, not only WebComponents, so attribute and grid
                // sections are also moved under formSection.
                WC_Bottom.Add(c);
            }
            ReplaceNodeValue(currentNode, path);
            foreach (XmlNode c in WC_Bottom)
            {
                // AppendChild moves each node into formSection, taking it out of its current
                // parent.
                formSectionNode.AppendChild(c);
            }
        }
        /// <summary>
        /// Esta función es para transformar parte del XML , especificamente el Align = "<default>"
        /// si layout es "Bottom" va a ser Center
        /// si no es Bottom va a ser Rigth
        /// le envía el documento Xml y la ruta xpath
        /// </summary>
        /// <param name="documentElement">estructura del documento</param>
        /// <param name="xpath">ruta del nodo</param>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                // Nodes with no align attribute are left untouched. Only the literal "<default>"
                // value is rewritten.
                if (node.Attributes["align"]?.Value == null)
                {
                    continue;
                }
                if (node.Attributes["align"].Value != "<default>")
                {
                    continue;
                }
                // A node whose align is "<default>" must carry a layout attribute, otherwise this
                // line throws.
                if ((node.Attributes["layout"].Value == "Bottom"))
                {
                    node.Attributes["align"].Value = "Center";
                }
                else
                {
                    node.Attributes["align"].Value = "Rigth";
                }
            }
        }
        /// <summary>
        /// Este es uno de los Task donde se hace la conversión de las pantallas
        /// este mira los datos de las pantallas y va metiendo a la estructura instanceFile
        /// </summary>
        /// <param name="instanceFile">El xml de proceso con sus propiedades</param>
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ReplaceAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            ReplaceAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            ReplaceNodeValueByAtribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            ReplaceNodeValueByAtribute(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            // The domain value is rewritten before the attribute is renamed to basedOn, because
            // the rename step would otherwise no longer find "domain".
            ReplaceNodeValue(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
            ReplaceAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            ReplaceNodeValue(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
            // Align is converted while components are still componentSection elements, since the
            // xpath depends on that element name.
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Grouping runs for both selection and tab screens before the renames below, which
            // select components by their formSection parent.
            foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }
            foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }
            ReplaceNodeValueByAtribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            ReplaceNodeValueByAtribute(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
    }
}
