/*
 * Renders GeneXus object parts from the .dkt templates of a pattern definition. The constructor
 * finds the pattern object definition that produces the given instance element. It keeps that
 * definition's WebForm and Variables template paths, resolved against the folder of the definition
 * file. The content getters pass those paths to the static GetPartContent, which hands the object,
 * part, instance and element to the template generator and returns the rendered text.
 * AddVariablesToObject goes one step further and loads the rendered variables into the object's
 * own VariablesPart.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Templates;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Jalnora.SELDAZO.Common
{
    public class GeneratedObject
    {
        private readonly PatternInstance m_patternInstance;
        private readonly PatternInstanceElement m_instanceElement;

        private readonly string m_definitionBasePath;

        /// <summary>
        /// Both template paths stay null when no object definition matches or the matching one has
        /// no template for that part, and are passed on to GetPartContent as they are.
        /// </summary>
        private readonly string m_webformTemplatePath;
        private readonly string m_variablesTemplatePath;

        public GeneratedObject(PatternInstanceElement instanceElement)
        {
            m_patternInstance = (PatternInstance)instanceElement.Instance;
            m_instanceElement = instanceElement;

            m_definitionBasePath = Path.GetDirectoryName(m_patternInstance.Definition.DefinitionFile);
            foreach (PatternObject objectDefinition in m_patternInstance.Definition.Objects)
            {
                // Needs the element type to equal the definition Id and the element name to appear
                // in the query expression as a whole word, ignoring case: for the name Grid,
                // "(Grid)" matches but "MyGrid" does not; both branches below break, so only the
                // first match is used.
                if (m_instanceElement.Type == objectDefinition.Id && Regex.IsMatch(objectDefinition.QueryExpression, "\\W" + m_instanceElement.Name + "(\\W|\\s|$)", RegexOptions.IgnoreCase))
                {
                    // Part names are compared exactly and case-sensitively; a missing part gives a
                    // null template.
                    PatternObjectPart webFormPart = objectDefinition.Parts.Find(x => string.Equals(x.Name, "WebForm"));
                    m_webformTemplatePath = webFormPart?.Template;
                    if (m_webformTemplatePath != null)
                    {
                        // Template paths in the definition are relative to the directory of the
                        // definition file.
                        m_webformTemplatePath = Path.Combine(m_definitionBasePath, m_webformTemplatePath);
                    }

                    PatternObjectPart variablesPart = objectDefinition.Parts.Find(x => string.Equals(x.Name, "Variables"));
                    m_variablesTemplatePath = variablesPart?.Template;
                    if (m_variablesTemplatePath == null)
                        break;

                    m_variablesTemplatePath = Path.Combine(m_definitionBasePath, m_variablesTemplatePath);
                    break;
                }
            }
        }


        public string GetWebFormPartContent(KBObject obj)
        {
            return GetPartContent(obj, obj.Parts.Get<WebFormPart>(), m_webformTemplatePath);
        }

        public string GetVariablesPartContent(KBObject obj)
        {
            return GetPartContent(obj, obj.Parts.Get<VariablesPart>(), m_variablesTemplatePath);
        }

        public void AddVariablesToObject(KBObject obj)
        {
            string ConditionsFileContent = GetVariablesPartContent(obj);
            string VariableXMLContent = string.Format("<Part type=\"{0}\">", PartType.Variables);
            // The rendered template is wrapped as a Part element, so the wrapper is renamed for
            // the deserializer: "<Part type=...>x</Part>" becomes "<Variables>x</Variables>";
            // every "</Part>" in the text is replaced, not only the last one.
            string ConditionsXMLContent = ConditionsFileContent.Replace(VariableXMLContent, "<Variables>");
            ConditionsXMLContent = ConditionsXMLContent.Replace("</Part>", "</Variables>");

            // Deserializes into the VariablesPart already held by obj, so the variables land on
            // the object itself.
            Artech.Genexus.Common.VariableTransformation.Deserialize<KMString>(ConditionsXMLContent, obj.Parts.Get<VariablesPart>());
        }


        public string GetPartContent(KBObject obj, KBObjectPart part, string dktFilePath)
        {
            return GeneratedObject.GetPartContent(obj, part, m_patternInstance, m_instanceElement, dktFilePath);
        }

        public static string GetPartContent(KBObject obj, KBObjectPart part, PatternInstance instance, PatternInstanceElement element, string path, string dktName)
        {
            // The template name gets the .dkt extension added, so path "Templates" and dktName
            // "Grid" give "Templates\Grid.dkt".
            string dktFilePath = Path.Combine(path, dktName + ".dkt");
            return GetPartContent(obj, part, instance, element, dktFilePath);
        }

        public static string GetPartContent(KBObject obj, KBObjectPart part, PatternInstance instance, PatternInstanceElement element, string dktFilePath)
        {
            // The four property keys are the names the template reads its inputs by: Object, Part,
            // Instance and Element.
            Generator.GeneratorParameters parameters = new Generator.GeneratorParameters();
            parameters.Properties = new Dictionary<string, object>();
            parameters.Properties.Add("Object", obj);
            parameters.Properties.Add("Part", part);
            parameters.Properties.Add("Instance", instance);
            parameters.Properties.Add("Element", element);

            List<string> exceptions;
            string dktResult = Generator.GenerateToString(dktFilePath, parameters, out exceptions);

            // Generator errors are only reported, joined one per line; the method still returns
            // whatever text was produced.
            if (exceptions.Count > 0)
            {
                // obj may be null here, in which case the error is logged with a null model.
                ErrorHandler.ErrorToEventViewer(string.Join(Environment.NewLine, exceptions), null, obj?.Model);
            }
            return dktResult;
        }
    }
}
