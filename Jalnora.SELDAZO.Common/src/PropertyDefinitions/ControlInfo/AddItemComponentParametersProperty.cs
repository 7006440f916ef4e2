/*
 * Declares the parameter list for the object opened to add a new item. Only web panels and
 * transactions can be picked, and AddItemComponentParametersResolver decides when the list shows.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using System;
using Artech.Udm.Framework.References;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
    public abstract class AddItemComponentParametersProperty : Property<ObjectParametersType>
    {

        protected AddItemComponentParametersProperty(IControlInfoResolverProxy proxy) : base("NewItemParameters", "Add item parameters")
        {
            ObjectTypes = new Guid[] { ObjClass.WebPanel, ObjClass.Transaction };
            // No references are declared for the parameter values.
            ReferenceAttribute.DeclareReferences = ReferenceType.None;
            Category = "item\\Dynamic combo box LanviRa";
            VisibleResolver = new AddItemComponentParametersResolver(proxy);
        }
    }
}
