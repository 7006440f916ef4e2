/*
 * Defines a family of string properties, each holding the name a designer node uses for one of its
 * generated variables. Every concrete class is a private-constructor singleton that passes a
 * property name, a description and a variable id to VariableNamePropertyBase. That base attaches
 * one resolver object that both supplies the default name and validates edits. The default is
 * looked up on the owning designer node by the id, so the id, not the property name, selects the
 * variable: AxesVariable, for example, asks the node for id "Axes".
 */
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    public class AxesVariableProperty : VariableNamePropertyBase
    {
        private AxesVariableProperty()
            : base("AxesVariable", "Elements", "Axes")
        {
        }
        /// <summary>
        /// Exposed as a constant so callers can refer to the property by name; it matches the first
        /// argument passed to the base constructor.
        /// </summary>
        public const string Name = "AxesVariable";
        public static readonly AxesVariableProperty Instance = new AxesVariableProperty();
    }
    public class ParametersVariableProperty : VariableNamePropertyBase
    {
        private ParametersVariableProperty()
            : base("ParametersVariable", "Parameters", "Parameters")
        {
        }
        public const string Name = "ParametersVariable";
        public static readonly ParametersVariableProperty Instance = new ParametersVariableProperty();
    }
    public class ItemClickDataVariableProperty : VariableNamePropertyBase
    {
        private ItemClickDataVariableProperty()
            : base("ItemClickData", "Item click cata", "ItemClickData")
        {
        }
        public const string Name = "ItemClickData";
        public static readonly ItemClickDataVariableProperty Instance = new ItemClickDataVariableProperty();
    }
    public class ItemDoubleClickDataVariableProperty : VariableNamePropertyBase
    {
        private ItemDoubleClickDataVariableProperty()
            : base("ItemDoubleClickData", "Item double click cata", "ItemDoubleClickData")
        {
        }
        public const string Name = "ItemDoubleClickData";
        public static readonly ItemDoubleClickDataVariableProperty Instance = new ItemDoubleClickDataVariableProperty();
    }
    public class DragAndDropDataVariableProperty : VariableNamePropertyBase
    {
        private DragAndDropDataVariableProperty()
            : base("DragAndDropData", "Drag and drop data", "DragAndDropData")
        {
        }
        public const string Name = "DragAndDropData";
        public static readonly DragAndDropDataVariableProperty Instance = new DragAndDropDataVariableProperty();
    }
    public class FilterChangedDataVariableProperty : VariableNamePropertyBase
    {
        private FilterChangedDataVariableProperty()
            : base("FilterChangedData", "Filter changed data", "FilterChangedData")
        {
        }
        public const string Name = "FilterChangedData";
        public static readonly FilterChangedDataVariableProperty Instance = new FilterChangedDataVariableProperty();
    }
    public class ItemExpandDataVariableProperty : VariableNamePropertyBase
    {
        private ItemExpandDataVariableProperty()
            : base("ItemExpandData", "Item expand data", "ItemExpandData")
        {
        }
        public const string Name = "ItemExpandData";
        public static readonly ItemExpandDataVariableProperty Instance = new ItemExpandDataVariableProperty();
    }
    public class ItemCollapseDataVariableProperty : VariableNamePropertyBase
    {
        private ItemCollapseDataVariableProperty()
            : base("ItemCollapseData", "Item collapse data", "ItemCollapseData")
        {
        }
        public const string Name = "ItemCollapseData";
        public static readonly ItemCollapseDataVariableProperty Instance = new ItemCollapseDataVariableProperty();
    }

    public abstract class VariableNamePropertyBase: Property<string>
    {
        /// <summary>
        /// Serves as both the default and the validity resolver, so the single instance assigned to
        /// Resolvers covers both roles.
        /// </summary>
        private class LocalDefaultResolver : IDefaultResolver, IValidResolver
        {
            private readonly string VariableId;
            public LocalDefaultResolver(string variableId)
            {
                this.VariableId = variableId;
            }
            #region IResolver Members

            /// <summary>
            /// No dependencies are declared, so the default is not tied to changes in any other
            /// property of the bag.
            /// </summary>
            private static readonly string[] dependencies = new string[] {};
            /// <summary>
            /// Returns false with value null when the bag has no owning designer node or the node
            /// has no name for this id; otherwise the node's name for the id becomes the default.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                BaseDesignerNode node = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);
                if(node != null)
                {                   
                    value = node.GetVariableNameFromId(VariableId);
                }
                return value != null;

            }

            #endregion

            #region IValidResolver Members

            /// <summary>
            /// Accepts a letter followed by at least one letter, digit or underscore. "Axes1" and
            /// "a_b" pass, while "A" fails because the pattern needs two or more characters, and
            /// "_x" fails because it must start with a letter.
            /// </summary>
            public bool IsValid(IPropertyBag propertyBag, object value)
            {
                return Regex.IsMatch((string)value, @"^[a-zA-Z][a-zA-Z0-9_]+$");
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }

            #endregion
        }

        /// <summary>
        /// The variableId is kept only by the resolver; name and description go to
        /// Property&lt;string&gt;.
        /// </summary>
        public VariableNamePropertyBase(string name, string description, string variableId)
            : base(name, description)
        {
            Category = "item\\Variables names";
            this.Resolvers = new LocalDefaultResolver(variableId);
        }
    }
}
