using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace GarmeLin.SELDAZO.Common.CommonElements
{
    /// <summary>
    /// Base for reusable layout content placed in a generated panel. Generated names are prefixed
    /// with GetCode() so that several contents in one panel don't collide.
    /// </summary>
    public abstract class CommonLayoutContent : IPopOverGenerator
    {
        #region abstract methods and propeties
        public abstract string PopOverUCName
        {
            get;
        }

        public abstract string PopOverWebComponentName
        {
            get;
        }

        public abstract string PopOverSectionName
        {
            get;
        }

        public abstract string PopOverControlsSDT
        {
            get;
        }

        public abstract string PopOverControlsSDTITem
        {
            get;
        }

        public abstract string PopOverSelectedUrl
        {
            get;
        }

        public abstract bool HasParent
        {
            get;
        }

        public abstract string GetCode();

        public abstract int GetPageSize();

        public abstract string GetPagingMode();

        public abstract string GetScrollBar();

        public abstract string GetPageOptions();

        public abstract IEnumerable<CommonLayoutVariable> GetLayoutVariables();

        public abstract IEnumerable<CommonVariableInFormSection> GetVariablesInFormSection();

        public abstract int GetColumnsLarge();

        public abstract int GetColumnsMedium();

        public abstract int GetColumnsSmall();

        public abstract int GetColumnsExtraSmall();

        protected abstract LayoutDefinitionRootNode GetLayoutDefinitionRoot();

        public abstract void AppendLayoutEvents(StringBuilder sb);

        public abstract string GetContainerControlName();

        public abstract bool IsPrimaryGrid();

        public abstract bool ContainsInGridActionSlots();

        public abstract IEnumerable<IPopOverGenerator> GetPopOverGenerators();

        /// <summary>
        /// Gets the pop over direct elements for this component only, without considering the pop over generators included in it
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerable<IPopOverNode> GetPopOverDirectElements();
        #endregion

        #region aux methods
        /// <summary>
        /// Gets the generated name for the given auxiliar id
        /// </summary>
        /// <param name="id">the auxiliari id</param>
        /// <returns>the generated name</returns>
        public string GetGeneratedPanelAuxiliarVariableNameFromId(string id)
        {
            // Example: code "Grid1" and id "Aux" give "Grid1_Aux".
            return GetCode() + "_" + id;
        }

        /// <summary>
        /// Gets the given control name in the given layout
        /// </summary>
        /// <param name="layoutName">the control name inside the layout</param>
        /// <returns>the generated control name inside the geneated grid</returns>
        public string GetGeneratedPanelControlNameFromLayoutName(string layoutName)
        {
            // Example: code "Grid1" and layout name "Title" give "DLControl_Grid1_Title".
            return "DLControl_" + GetCode() + "_" + layoutName;
        }
        #endregion

        #region layout inheritance
        /// <summary>
        /// Appends the code of the given layout event id to the given stringbuilder
        /// </summary>
        /// <param name="sb">the stringbuilder where the code should be appended</param>
        /// <param name="eventId">the event id</param>
        internal void AppendLayoutStandardEventCode(StringBuilder sb, string eventId)
        {
            // No null check here, unlike DefineVariablesInGridView, so a missing layout root
            // throws.
            LayoutDefinitionRootNode baseLayout = GetLayoutDefinitionRoot();
            sb.AppendLine();
            // The start and end marker comments delimit the inherited code block in the generated
            // source.
            sb.AppendLine("//+ Code inherited form layout " + baseLayout.FormDesignerPart.KBObject.Name + " start");
            // The layout's event source is mapped against this content, so its names follow the
            // generated naming rather than the layout's own.
            sb.AppendLine(baseLayout.GetMappedSource(baseLayout.GetStandardEventNameSourceFromId(eventId), this as ILayoutContent));
            sb.AppendLine("//- Code inherited form layout " + baseLayout.FormDesignerPart.KBObject.Name + " end");
        }

        /// <summary>
        /// Defines the required variables in the grid view
        /// </summary>
        /// <param name="varDefinitions">the dictionary containing the variable definitions</param>
        internal void DefineVariablesInGridView(IDictionary<string, string> varDefinitions)
        {
            LayoutDefinitionRootNode baseLayout = GetLayoutDefinitionRoot();
            if (baseLayout != null)
            {
                //1. Define layout variables
                foreach (CommonLayoutVariable layoutVariable in GetLayoutVariables().Where(lv => lv.GetSource() == CommonLayoutVariable.LayoutVariableSource.Variable && lv.GetBasedOn() != null))
                {
                    Helper.AddVariable(varDefinitions, layoutVariable.GetName(), Helper.ItemHelper.DefineVariable(layoutVariable.GetName(), Helper.TypeInfo(layoutVariable.GetName(), layoutVariable.GetBasedOn(), baseLayout.FormDesignerPart.Model)));
                }

                //2. Define variables in form section
                foreach (CommonVariableInFormSection variableInForm in GetVariablesInFormSection())
                {
                    variableInForm.DefineVariable(varDefinitions);
                }


                //3. Define auxiliar variables
                IEnumerable<Artech.Genexus.Common.Variable> auxiliarVariables = baseLayout.GetAuxiliarVariables();
                // All auxiliary variables are assumed to belong to the part of the first one,
                // whose serialized XML serves as the template for every definition.
                if (auxiliarVariables.FirstOrDefault() != null)
                {
                    Artech.Genexus.Common.Parts.VariablesPart variablesPart = auxiliarVariables.FirstOrDefault().Part;
                    StringBuilder sb = new StringBuilder();
                    
                    using (TextWriter tw = new StringWriter(sb))
                    {
                        (variablesPart).Serialize(tw);
                    }

                    XmlDocument doc = new XmlDocument();
                    // Nodes in this document are renamed in place, so the XML is only a working
                    // copy of the part.
                    doc.LoadXml(sb.ToString()); //doc is the variables part on the layout

                    foreach (Artech.Genexus.Common.Variable auxiliarVariable in auxiliarVariables)
                    {
                        // The name is inserted directly into the XPath, so a name containing an
                        // apostrophe would break the query.
                        XmlNode variableNode = doc.SelectSingleNode("//Variable[@Name='" + auxiliarVariable.Name + "']");
                        if (variableNode != null)
                        {
                            // The Name attribute and the matching Value text are both rewritten to
                            // the prefixed name, which keeps the definition self-consistent.
                            variableNode.Attributes["Name"].Value = GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVariable.Name);
                            // Throws if the node has no Value element whose text equals the
                            // original name.
                            variableNode.SelectSingleNode(".//Value[text() = '" + auxiliarVariable.Name + "']").InnerText = GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVariable.Name);
                            // Dictionary Add throws on a duplicate key, so a prefixed name that is
                            // already defined fails here instead of being overwritten.
                            varDefinitions.Add(GetGeneratedPanelAuxiliarVariableNameFromId(auxiliarVariable.Name), variableNode.OuterXml);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the name of the associated freestyle grid item root control,
        /// in case it's a freestyle grid, and that this layout should be rendered as the
        /// freestyle item layout
        /// </summary>
        /// <returns>the name of the control; null if none or not freestyle</returns>
        internal String GetFreeStyleGridItemRootControlName()
        {
            // Throws if there is no layout definition root.
            return GetLayoutDefinitionRoot().GetFreeStyleGridItemRootControlName(this as ILayoutContent);
        }

        /// <summary>
        /// Gets the associated freestyle grid item root classes,
        /// in case it's a freestyle grid, and that this layout should be rendered as the
        /// freestyle item layout
        /// </summary>
        /// <returns>the name of the control; null if none or not freestyle</returns>
        internal IEnumerable<string> GetFreeStyleGridItemRootClasses()
        {
            return GetLayoutDefinitionRoot().GetFreeStyleGridItemRootClasses();
        }
        #endregion

        #region variables in form section load
        /// <summary>
        /// Appends the variables in form section load code to the given string builder
        /// </summary>
        /// <param name="sb">the stringbuilder</param>
        internal void AppendVariablesInFormSectionLoadCode(StringBuilder sb)
        {
            foreach (CommonVariableInFormSection variable in GetVariablesInFormSection())
            {
                variable.ItemLoadCode(sb);
            }
        }
        #endregion
    }
}
