// Stand-in for Xamarin.Forms' Element: the parent/children tree, BindingContext inheritance down the tree,
// x:Name scopes and resource lookup up to Application.Current.Resources.
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public interface IResourcesProvider
    {
        bool IsResourcesCreated { get; }
        ResourceDictionary Resources { get; set; }
    }

    public abstract class Element : BindableObject
    {
        Element _parent;
        readonly List<Element> _owned = new List<Element>();
        static readonly IReadOnlyList<Element> NoChildren = new Element[0];

        public string StyleId { get; set; }
        public string AutomationId { get; set; }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent = value;
                OnParentSet();
                OnPropertyChanged(nameof(Parent));
            }
        }

        // The visible children in order (used to walk and print the tree).
        public virtual IReadOnlyList<Element> LogicalChildren => NoChildren;

        // Children that are not views (gesture recognizers, spans, the title view...) but follow BindingContext and resources.
        internal void AddOwned(Element element)
        {
            if (element == null || _owned.Contains(element)) return;
            _owned.Add(element);
            element.Parent = this;
        }

        internal void RemoveOwned(Element element)
        {
            if (element != null && _owned.Remove(element) && element.Parent == this) element.Parent = null;
        }

        IEnumerable<Element> AllChildren()
        {
            foreach (var child in LogicalChildren) yield return child;
            foreach (var child in _owned) yield return child;
        }

        internal INameScope NameScope { get; set; }

        internal INameScope FindNameScope()
        {
            for (var e = this; e != null; e = e.Parent)
                if (e.NameScope != null) return e.NameScope;
            return null;
        }

        /// <summary>
        /// With no name scope this returns null; Xamarin.Forms throws InvalidOperationException
        /// when the element is in no name scope.
        /// </summary>
        public object FindByName(string name) => FindNameScope()?.FindByName(name);

        protected virtual void OnParentSet()
        {
            SetInheritedBindingContext(this, _parent?.BindingContext);
            OnParentResourcesChanged();
        }

        /// <summary>
        /// Only sets Parent here; Xamarin.Forms also raises ChildAdded and DescendantAdded, and
        /// ChildRemoved and DescendantRemoved on removal, events this stub lacks.
        /// </summary>
        protected virtual void OnChildAdded(Element child) => child.Parent = this;

        protected virtual void OnChildRemoved(Element child, int oldLogicalIndex)
        {
            if (child.Parent == this) child.Parent = null;
        }

        protected override void OnBindingContextChanged()
        {
            var context = BindingContext;
            foreach (var child in new List<Element>(AllChildren())) SetInheritedBindingContext(child, context);
            base.OnBindingContextChanged();
        }

        // A single-child property changed (Content, Header...): unparent the old child, parent the new one.
        internal void ReplaceChild(Element oldChild, Element newChild)
        {
            if (oldChild != null && oldChild.Parent == this) OnChildRemoved(oldChild, 0);
            if (newChild != null) OnChildAdded(newChild);
        }

        // Resource lookup: this element's resources, then its ancestors', then the application's.
        public bool TryGetResource(string key, out object value)
        {
            for (var e = this; e != null; e = e.Parent)
                if (e is IResourcesProvider p && p.IsResourcesCreated && p.Resources.TryGetValue(key, out value)) return true;
            value = null;
            var app = Application.Current;
            return app != null && !IsAncestor(app) && app.Resources.TryGetValue(key, out value);
        }

        bool IsAncestor(Element element)
        {
            for (var e = this; e != null; e = e.Parent) if (e == element) return true;
            return false;
        }

        // Resources in scope changed: re-resolve implicit styles here and below.
        internal virtual void OnParentResourcesChanged(ICollection<string> keys = null)
        {
            foreach (var child in new List<Element>(AllChildren())) child.OnParentResourcesChanged(keys);
        }
    }

}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        public object FindByName(string name) => name != null && _names.TryGetValue(name, out var value) ? value : null;

        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = scopedElement;
        }

    }
}

namespace Xamarin.Forms
{
    public static class NameScopeExtensions
    {
        /// <summary>
        /// A value of another type gives default here; Xamarin.Forms casts it and throws
        /// InvalidCastException.
        /// </summary>
        public static T FindByName<T>(this Element element, string name) => element.FindByName(name) is T t ? t : default;
    }
}
