/*
 * Builds the parameter list for an entity manager pattern element and turns it into the argument
 * lists and variable definitions other generators use. The constructor fills _parametersElement
 * from the related transaction's parm rule, or from its primary key, only when the element
 * declares no parameters of its own. getParametersList wraps the ordinary list with &Mode first
 * and &TabCode last, DefineVariables declares those same two variables, and containParamenter
 * reports them as present. ParametersToCondition keeps only the attribute-named entries, which can
 * be matched directly against transaction attributes.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.Arg_Par;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using TransactionAttribute = Artech.Genexus.Common.Parts.TransactionAttribute;
using ValueDataType = GarmeLin.SELDAZO.Common.Helpers.Arg_Par.ValueDataType;

namespace GarmeLin.GarroTix.Helpers.Parameters_Arguments.Parameters
{
    public class EntityManagerParameters : GarmeLin.SELDAZO.Common.Helpers.Arg_Par.Parameters
    {
        /// <summary>
        /// Kept so ParametersToCondition can return an empty list when the element has no related
        /// transaction.
        /// </summary>
        protected Artech.Genexus.Common.Objects.Transaction _relatedTransaction;

        /// <summary>
        /// Parameters are derived here only when the element has none; otherwise nothing is added
        /// and _parametersElement keeps whatever the base constructor loaded.
        /// </summary>
        public EntityManagerParameters(EntityManagerElement entityManager) : base(entityManager)
        {
            Artech.Genexus.Common.Objects.Transaction relatedTransaction = entityManager.RelatedTransaction;
            _relatedTransaction = relatedTransaction;

            // A null collection and an empty one are treated alike, so in the null case each
            // derived parameter gets a null Parent.
            if (entityManager.Parameters == null || entityManager.Parameters.Parameters.Count == 0)
            {
                // A transaction with several parm rules gives no single signature to copy, so it
                // is rejected rather than picking one.
                if (relatedTransaction.Rules.Signatures.Count > 1)
                {
                    throw new PatternApplicationException(string.Format(Messages.K2BESTransactionHasMoreThanOneParmRuleExceptionMessage, relatedTransaction.Name));
                }
                else if (relatedTransaction.Rules.Signatures.Count == 0)
                {
                    // With no parm rule, the root level's primary key attributes become the
                    // parameters, by plain attribute name and in key order.
                    foreach (TransactionAttribute attr in relatedTransaction.Structure.Root.PrimaryKey)
                    {
                        ParameterElement parmElement = new ParameterElement(attr.Name);
                        parmElement.Parent = entityManager.Parameters;
                        _parametersElement.Add(parmElement);
                    }
                }
                else
                {
                    // With exactly one parm rule, its parameters are copied in order; attributes
                    // keep their bare name.
                    foreach (Parameter param in relatedTransaction.Rules.Signatures[0].Parameters)
                    {
                        if (param.IsAttribute)
                        {
                            ParameterElement parmElement = new ParameterElement();
                            parmElement.Name = (param.Object as Artech.Genexus.Common.Objects.Attribute).Name;
                            parmElement.Parent = entityManager.Parameters;
                            _parametersElement.Add(parmElement);
                        }
                        else
                        {
                            // Mode is skipped because getParametersList always inserts &Mode
                            // itself at position 0, so copying it would pass it twice.
                            Variable var = param.Object as Variable;
                            //Ignore Mode parameter
                            if (String.Compare(var.Name, "Mode", true) != 0)
                            {
                                ParameterElement parmElement = new ParameterElement();
                                // A variable whose name matches its base attribute ignoring case
                                // is stored under the attribute name, so it is treated as an
                                // attribute later (no leading "&", included by
                                // ParametersToCondition).
                                if (var.AttributeBasedOn != null && String.Compare(var.AttributeBasedOn.Name, var.Name, true) == 0)
                                {
                                    parmElement.Name = var.AttributeBasedOn.Name;
                                    parmElement.Parent = entityManager.Parameters;
                                }
                                else
                                {
                                    // Every other variable needs a type source; a domain takes
                                    // precedence over an attribute, and a variable with neither
                                    // stops pattern application with an exception.
                                    parmElement.Name = Variables.VariableName(var.Name);
                                    parmElement.Parent = entityManager.Parameters;
                                    if (var.DomainBasedOn != null)
                                    {
                                        parmElement.BasedOn = var.DomainBasedOn;
                                    }
                                    else if (var.AttributeBasedOn != null)
                                    {
                                        parmElement.BasedOn = var.AttributeBasedOn;
                                    }
                                    else
                                    {
                                        throw new PatternApplicationException(string.Format(Messages.EMVariableNotBasedOnAttributeOrDomainExceptionMessage, var.Name));
                                    }
                                }
                                _parametersElement.Add(parmElement);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// &amp;Mode and &amp;TabCode are never in _parametersElement, but they are always added by
        /// getParametersList and DefineVariables, so they are reported as present; the check
        /// ignores case ("&amp;MODE" matches).
        /// </summary>
        public override bool containParamenter(string paramenter)
        {
            if (paramenter.ToLowerInvariant() == "&mode" || paramenter.ToLowerInvariant() == "&tabcode")
            {
                return true;
            }
            return base.containParamenter(paramenter);
        }


        /// <summary>
        /// The base definitions come first, then Mode based on its domain and TabCode as a basic
        /// numeric variable, matching the two extra entries in getParametersList.
        /// </summary>
        public override void DefineVariables(IDictionary<string, string> varDefinitions, Artech.Architecture.Common.Objects.KBModel model)
        {
            base.DefineVariables(varDefinitions, model);
            varDefinitions.AddVariable("Mode", Artech.Genexus.Common.Helpers.Variables.BasedOnDomain("Mode", "K2BTrnMode"));
            varDefinitions.AddVariable("TabCode", Artech.Genexus.Common.Helpers.Variables.Basic("TabCode", "Tab Code", Artech.Genexus.Common.eDBType.NUMERIC));
        }

        /// <summary>
        /// Produces one value per stored parameter, in stored order, with neither &amp;Mode nor
        /// &amp;TabCode.
        /// </summary>
        public IBaseCollection<IValue> getCorrectParameterList(bool onlyVariables, string prefix)
        {
            IBaseCollection<IValue> parameters = new BaseCollection<IValue>();

            foreach (CommonParameter param in _parametersElement)
            {
                string paramName = param.GetName();
                if (param.GetBasedOn() != null)
                {
                    // Only a difference in case triggers the swap: a parameter "customerid" based
                    // on "CustomerId" is emitted as "CustomerId", while a truly different name is
                    // left as it is.
                    if (param.GetName() != param.GetBasedOn().Name && param.GetName().ToLower() == param.GetBasedOn().Name.ToLower())
                    {
                        paramName = param.GetBasedOn().Name;
                    }
                }

                ValueDataType parameterValue = new ValueDataType();
                // Every entry is forced to a variable: with prefix "P", "CustomerId" becomes
                // "P&CustomerId" and "&Total" becomes "P&Total".
                if (onlyVariables)
                {
                    parameterValue.SetValue(string.Format("{0}{1}{2}", prefix, paramName.StartsWith("&") ? string.Empty : "&", paramName));
                }
                else
                {
                    // Here only variables get the prefix; attribute names such as "CustomerId" are
                    // emitted bare, without prefix or "&".
                    if (paramName.StartsWith("&"))
                    {
                        parameterValue.SetValue(string.Format("{0}{1}", prefix, paramName));
                    }
                    else
                    {
                        parameterValue.SetValue(paramName);
                    }

                }
                parameters.Add(parameterValue);
            }
            return parameters;
        }

        /// <summary>
        /// Example with one parameter CustomerId, onlyVariables true and prefix "": the result is
        /// "&amp;Mode", "&amp;CustomerId", "&amp;TabCode"; Mode and TabCode always take the prefix
        /// whatever onlyVariables says.
        /// </summary>
        public override IBaseCollection<IValue> getParametersList(bool onlyVariables, string prefix)
        {
            IBaseCollection<IValue> parameters = getCorrectParameterList(onlyVariables, prefix);

            ArgumentElement args = new ArgumentElement();
            args.Value = string.Format("{0}&Mode", prefix);
            parameters.Insert(0, args);

            args = new ArgumentElement();
            args.Value = string.Format("{0}&TabCode", prefix);
            parameters.Add(args);

            return parameters;
        }

        /// <summary>
        /// Returns the parameters usable as conditions on transaction attributes; variables are
        /// left out.
        /// </summary>
        public override IBaseCollection<CommonParameter> ParametersToCondition()
        {
            BaseCollection<CommonParameter> parameters = new BaseCollection<CommonParameter>();
            if (_relatedTransaction != null)
            {
                foreach (ParameterElement pm in _parametersElement)
                {
                    // A leading "&" marks a variable, so only attribute-named entries pass,
                    // including variables that were stored under their base attribute's name.
                    if (!pm.Name.StartsWith("&"))
                    {
                        parameters.Add(pm);
                    }

                }
            }

            return parameters;
        }
    }
}
