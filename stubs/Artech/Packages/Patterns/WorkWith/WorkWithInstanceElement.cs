// Stand-in for the host IDE's own Work With pattern: the base of its elements, each reading its values from an element of the pattern instance.
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;

namespace Artech.Packages.Patterns.WorkWith
{
    public abstract class WorkWithInstanceElement : IWorkWithInstanceElement
    {
        protected WorkWithInstanceElement(PatternInstanceElement element, WorkWithInstance instance)
        {
            Element = element;
            Instance = instance;
        }

        public PatternInstanceElement Element { get; }
        public WorkWithInstance Instance { get; }

        protected string Str(string name) => Element.Attributes.GetPropertyValue(name)?.ToString();
        protected bool Bool(string name) => bool.TryParse(Str(name), out bool value) && value;
        protected T Ref<T>(string name) where T : class => Element.Attributes.GetPropertyValue(name) as T;

        protected T Child<T>(string name, Func<PatternInstanceElement, WorkWithInstance, T> make) where T : class
        {
            PatternInstanceElement child = Element.Children.FirstOrDefault(c => c.Name == name);
            return child == null ? null : make(child, Instance);
        }

        protected IEnumerable<T> All<T>(string name, Func<PatternInstanceElement, WorkWithInstance, T> make) =>
            Element.Children.Where(c => c.Name == name).Select(c => make(c, Instance)).ToList();
    }
}
