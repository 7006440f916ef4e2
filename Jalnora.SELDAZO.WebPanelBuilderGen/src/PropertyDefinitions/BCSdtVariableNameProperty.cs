/*
 * Provides the "SdtOrBcVariableName" string property in two variants that differ only in when they
 * are shown. Both pass "InternalName" to the base, whose default resolver lists it as its only
 * dependency, so the default is recomputed when that property changes. Validation reuses the
 * control-name resolver. Each derived constructor runs after the base one, so its VisibleResolver
 * assignment replaces the one the base sets.
 */
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class SdtOrBcVariableNameProperty : SdtOrBcVariableNamePropertyBase
	{
        private SdtOrBcVariableNameProperty()
            : base("InternalName")
        {
            this.VisibleResolver = GridSdtOrBcProperty.VisibleRelatedProperty;
        }

        public static readonly SdtOrBcVariableNameProperty Instance = new SdtOrBcVariableNameProperty();
	}
    public class BasedOnSdtOrBcVariableNameProperty : SdtOrBcVariableNamePropertyBase
    {
        private BasedOnSdtOrBcVariableNameProperty()
            : base("InternalName")
        {
            // Replaces the grid-related visibility rule with one tied to the attributes node's
            // BasedOnSDT value.
            this.VisibleResolver = new LocalVisibleResolver();
        }
        
        public static readonly BasedOnSdtOrBcVariableNameProperty Instance = new BasedOnSdtOrBcVariableNameProperty();
        
        private class LocalVisibleResolver : IVisibleResolver
        {
            static readonly string[] dependencies = new string[]
            {
               "BasedOnSDT"
            
            };

            #region IResolver Members

            public string[] GetDependencies()
            {
                return dependencies;
            }

            /// <summary>
            /// Visible only when the owner is an AttributesNode with a BasedOnSDT set and
            /// SDTHandlingHelper reports that the parent does not have to inherit that SDT; a
            /// missing node or BasedOnSDT hides it.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                AttributesNode attrNode = ObjectDesignerResolverHelper.GetOwnerNode<AttributesNode>(properties);
                if (attrNode != null && attrNode.BasedOnSDT != null && !SDTHandlingHelper.MustInheritedSDT(attrNode.Parent, attrNode.BasedOnSDT))
                    return true;
                else
                    return false;
            }
            #endregion
        }

    }
    public class SdtOrBcVariableNamePropertyBase : Property<string>
    {
		public const string Name = "SdtOrBcVariableName";
        
		protected SdtOrBcVariableNamePropertyBase(string dependsOnProperty)
            : base(SdtOrBcVariableNameProperty.Name, "SDT or BC variable name")
		{
			this.ValidResolver = ControlNameProperty.ControlNameValidResolver;
			this.DefaultResolver = new LocalDefaultResolver(dependsOnProperty);
			this.ReturnDefault = ReturnDefaultOption.Inmediate;
			VisibleResolver = GridSdtOrBcProperty.VisibleRelatedProperty;
		}

        private class LocalDefaultResolver : IDefaultResolver
        {
            private readonly string[] dependencies;
            public LocalDefaultResolver(string dependsOnProperty)
            {
                dependencies = new string[] { dependsOnProperty };
            }
            #region IResolver Members
            /// <summary>
            /// The dependency's value is not read here. The default is always the owner node's name
            /// for "SDTVariable", and false is returned when there is no owner node or no such
            /// name.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;
                Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node = ObjectDesignerResolverHelper.GetOwnerNode<Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode>(properties);
                if (node != null)
                {
                    value = node.GetVariableNameFromId("SDTVariable");
                }
                return value != null;
            }

            public string[] GetDependencies()
            {
                return dependencies;
            }
            #endregion

        }
    }
}
