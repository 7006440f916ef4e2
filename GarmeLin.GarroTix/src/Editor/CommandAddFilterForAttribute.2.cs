/*
 * Adds a filter entry for the attribute selected in a pattern instance tree under a WorkWith or
 * SubWorkWith node. Query shows the command only when the selected element sits in an Attributes
 * list directly under such a node. It disables the command when a matching filter already exists.
 * Exec finds the Filter node among the Attributes list's siblings, creating one if needed, then
 * appends a filterAttribute based on the selected attribute. ConfigureFilter and
 * FilterExistsForAttribute are virtual hooks a subclass can override to adjust the new entry or
 * the duplicate test.
 */
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Commands;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using GarmeLin.GarroTix.Resources;
using LanviRa.Utils.UI.Log;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        ///<inheritdoc/>
        public override string Text
        {
            get { return Messages.CmdAddFilterForAttribute; }
        }

        ///<inheritdoc/>
        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement currentInterface = this.BaseElement as PatternInstanceElement;
            PatternInstanceElement filterElement = null;
            // The Filter node is looked up as a sibling of the Attributes list, that is among the
            // grandparent's children, with each link null-checked first.
            if (currentInterface.Parent != null && currentInterface.Parent.Parent != null && currentInterface.Parent.Parent.Children != null)
                filterElement = currentInterface.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            // A Filter node is created only when none exists and the layout matches what Query
            // requires; otherwise Exec adds nothing.
            if (filterElement == null && currentInterface.Parent.Type == "Attributes")
            {
                if (currentInterface.Parent.Parent.Type == "WorkWith" || currentInterface.Parent.Parent.Type == "SubWorkWith")
                    filterElement = currentInterface.Parent.Parent.Children.AddNewElement("filter") as PatternInstanceElement;
            }

            if (filterElement != null)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = currentInterface.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
                if (attribute != null)
                {
                    PatternInstanceElement whereDefinition = filterElement.Children.AddNewElement("filterAttribute") as PatternInstanceElement;
                    // For an attribute named CustomerName the entry is named CustomerName_Filter.
                    whereDefinition.Attributes["name"] = attribute.Name + "_Filter";
                    whereDefinition.Attributes["basedOn"] = attribute;

                    // Runs after name and basedOn are set, so an override can read them, and
                    // before the allValue and filterType settings, which may then overwrite its
                    // values.
                    ConfigureFilter(whereDefinition);

                    if (attribute.GetPropertyValue<int>("ControlType") == 0)
                        whereDefinition.Attributes["allValue"] = true;

                    if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                        whereDefinition.Attributes["filterType"] = FilterType.DateRange.ToString();
                }
            }
        }

        /// <summary>
        /// Inicializa las propiedades del filtro (filtro)
        /// </summary>
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }

        ///<inheritdoc/>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            PatternInstanceElement currentInterface = this.BaseElement as PatternInstanceElement;
            if (currentInterface.Parent.Type == "Attributes" &&
                (currentInterface.Parent.Parent.Type == "WorkWith" || currentInterface.Parent.Parent.Type == "SubWorkWith"))
            {
                status.Visible(true);
                status.Enable(!this.FilterExistsForAttribute()); // No puedo tener dos filtros para el mismo atributo
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }

        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement currentInterface = this.BaseElement as PatternInstanceElement;
            // Unlike Exec, this dereferences Parent and Parent.Parent without null checks; Query
            // calls it only after checking their types.
            PatternInstanceElement filterElement = currentInterface.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (filterElement == null)
                return false;

            var attKey = currentInterface.Attributes["attributeReference"] as KBObjectReference;

            // Only filterAttribute entries whose displayIn holds the enum's default value count. A
            // match needs both references non-null with equal entity key Id and Type, so entries
            // lacking a reference never disable the command.
            bool exists = filterElement.SelectElements("//filterAttribute")
                                 .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == default(FilterDisplayIn_Enum))
                                 .Select(new System.Func<PatternInstanceElement, KBObjectReference>(f => f.Attributes["basedOnReference"] as KBObjectReference))
                                 .Any(k => k != null && attKey != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);

            return exists;
        }
    }
}
