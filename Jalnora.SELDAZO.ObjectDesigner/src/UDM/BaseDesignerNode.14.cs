/*
 * Maps a node's child types to their child definition attributes, taken from the generator
 * manager's type info for the node's runtime type. GetChildNodeDefinitions covers each type from
 * GetChildTypes, GetMissingRequiredChildNodeDefinitions keeps only required ones the node lacks,
 * and GetSupportChildsDefinitions walks GetSupportChildsTypes instead. All three are iterators, so
 * no lookup runs until a caller enumerates the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.XPath;
using Artech.Architecture.UI.Framework.UDM;
using Artech.Architecture.UI.Framework.Composition;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.BL.Framework.Model;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Nodes;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Media;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Language.Services;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Language.Services.Parser;
using System.Diagnostics;
using Artech.Architecture.Common.Objects.CrossPlatform;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Descriptors;



namespace Jalnora.SELDAZO.ObjectDesigner.UDM
{
    [DebuggerDisplay("InternalName={_Id}")]
    public abstract partial class BaseDesignerNode : IBaseDesignerNode, IXPathNavigable, IMethodNode
    {
        /// <summary>
        /// Yields one definition per child type, in the order GetChildTypes returns them.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetChildNodeDefinitions()
        {
            foreach (Type childType in GetChildTypes())
            {
                // The info depends only on GetType(), so each pass fetches the same entry; the
                // direct cast throws InvalidCastException if a non-null entry of another type is
                // registered.
                BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType());
                yield return typeInfo.ChildDefinitionAttributes[childType];
            }
        }

        public IEnumerable<ChildDefinitionAttribute> GetMissingRequiredChildNodeDefinitions()
        {
            foreach (Type childType in GetChildTypes())
            {
                BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType());
                ChildDefinitionAttribute info = typeInfo.ChildDefinitionAttributes[childType];
                // A required type that is absent yields its definition; an optional type never
                // yields, present or not.
                if (!info.Optional && !HasChildNodeType(childType))
                    yield return info;
            }
        }

        /// <summary>
        /// Reads the same ChildDefinitionAttributes map, keyed by each supported child type rather
        /// than each child type.
        /// </summary>
        public IEnumerable<ChildDefinitionAttribute> GetSupportChildsDefinitions()
        {
            foreach (Type childType in GetSupportChildsTypes())
            {
                BaseDesignerNodeTypeInfo typeInfo = (BaseDesignerNodeTypeInfo)FormDesignerPart.GeneratorManager.GetNodeInfo(GetType());
                yield return typeInfo.ChildDefinitionAttributes[childType];
            }
        }
    }
}
