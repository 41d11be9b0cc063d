// Stand-in for Xamarin.Forms.Platform.Android's renderers: ViewRenderer and the renderer each element gets from the ExportRenderer registrations.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;

namespace Xamarin.Forms
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    /// <summary>Renders a Forms view with a native view: Element and Control, OnElementChanged when the element is set.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) { Context = context; }

        public Context Context { get; }
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected void SetNativeControl(TNativeView control) => Control = control;
        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }
    }

    /// <summary>The renderers of the elements shown: made on first request from the [assembly: ExportRenderer] registrations.</summary>
    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();

        /// <summary>The element's renderer (registered for its type or the nearest base type), made and set on first call; null when none is registered.</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            lock (renderers)
            {
                if (renderers.TryGetValue(element, out var renderer)) return renderer;
                var type = RendererType(element.GetType());
                if (type == null) return null;
                renderer = (IVisualElementRenderer)Activator.CreateInstance(type, Forms.Context);
                renderers.Add(element, renderer);
                renderer.SetElement(element);
                return renderer;
            }
        }

        /// <summary>ExportRenderer(handler: the element type, target: the renderer type).</summary>
        static Type RendererType(Type elementType)
        {
            var exports = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => a.GetCustomAttributes<ExportRendererAttribute>()).ToList();
            for (var t = elementType; t != null; t = t.BaseType)
            {
                var export = exports.FirstOrDefault(x => x.Handler == t);
                if (export != null) return export.Target;
            }
            return null;
        }
    }
}
