/*
 * Defines a KB object reference property whose default value points to the model's design system
 * options object. The static constructor fills the shared m_dependencies array and then creates
 * the single Instance. The nested LocalDefaultResolver reads the model from the property bag,
 * looks up that options object, and wraps it in a KBObjectReference. The resolver reports
 * m_dependencies as its dependencies, so the same array set in the static constructor is what the
 * resolver hands out.
 */
using System;
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Destinations;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using GxControls = Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Architecture.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties.ValueResolvers;
using Artech.Genexus.Common.Properties.ValueResolvers.ExpressionValueResolvers;
using Artech.Common.Framework.Commands;
using GeneXus.Application;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers;
using Artech.Architecture.UI.Framework;
using Artech.Packages.Patterns;
using Artech.Udm.Framework.Activities.TypeDescriptors;
using Artech.Common.Collections;
using Artech.Genexus.Common.Resolvers;
using Artech.Common.Utils;
using Artech.Architecture.UI.Framework.RepositoryControls;
using GxRAbstractions = GeneXus.Application.RAbstractions;
using JR = Jayrock.Json;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public partial class GetDesignSystemOptionsObjectProperty : KBObjectReferenceProperty
    {
        public static GetDesignSystemOptionsObjectProperty Instance { get; private set; }

        static GetDesignSystemOptionsObjectProperty()
        {
            // m_dependencies is filled before Instance is built, so it is already set when the
            // constructor and the resolver run.
            m_dependencies = new String[] { "Model" };

            Instance = new GetDesignSystemOptionsObjectProperty();
        }


        /// <summary>
        /// Computes the default from the model instead of from a stored value, so the default
        /// follows whichever options object the model currently has.
        /// </summary>
        private class LocalDefaultResolver : IDefaultResolver
        {
            /// <summary>
            /// Returns true only when a reference was built; with no model, or no options object in
            /// it, value stays null and the result is false.
            /// </summary>
            public Boolean GetDefaultValue(IPropertyBag properties, out Object value)
            {
                value = null;
                KBModel model = ResolverHelper.GetModel(properties);
                if (model != null)
                {
                    // The result of Get is cast to KBObject, so anything that is not a KBObject
                    // throws here rather than yielding null.
                    KBObject optionsObject = (KBObject)LanviRa.Utils.CommonObjects.GetDesignSystemOptions.Get(model);
                    if (optionsObject != null)
                    {
                        value = new KBObjectReference(optionsObject);
                    }
                }

                return (value != null);
            }

            /// <summary>
            /// Returns the shared array itself, the one naming "Model", not a copy.
            /// </summary>
            public String[] GetDependencies()
            {
                return m_dependencies;
            }
        }


    }
}
