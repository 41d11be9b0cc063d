// Stand-in for Xamarin.Forms' run-time XAML loader (Extensions.LoadFromXaml): builds the element tree of a XAML document
// onto its code-behind instance: types from the Forms and clr-namespace xmlns (searched in the loaded assemblies, whatever
// assembly the XAML names), attribute conversion, property elements, attached and content properties, the markup
// extensions the app's XAML uses, event handlers on the code-behind, x:Name scopes, DataTemplates and resource lookup.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        // Loads the XAML whose x:Class is callingType (embedded resource of its assembly) onto view.
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            XamlBuilder.Load(view, XamlSources.Find(callingType));
            return view;
        }
    }

    // Finds a type's XAML: the .xaml resource whose x:Class names the type.
    internal static class XamlSources
    {
        static readonly Dictionary<Assembly, Dictionary<string, string>> ByClass = new Dictionary<Assembly, Dictionary<string, string>>();

        public static string Find(Type type)
        {
            var assembly = type.Assembly;
            string id;
            lock (ByClass)
            {
                if (!ByClass.TryGetValue(assembly, out var map)) ByClass[assembly] = map = IndexResources(assembly);
                map.TryGetValue(type.FullName, out id);
            }
            if (id == null) throw new XamlParseException($"No embedded XAML resource found for {type.FullName}");
            using (var reader = new StreamReader(assembly.GetManifestResourceStream(id))) return reader.ReadToEnd();
        }

        /// <summary>
        /// Every .xaml resource is opened and indexed by its x:Class in this stub, whereas
        /// Xamarin.Forms maps a type to its resource through XamlResourceIdAttribute.
        /// </summary>
        static Dictionary<string, string> IndexResources(Assembly assembly)
        {
            var map = new Dictionary<string, string>();
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
                using (var reader = XmlReader.Create(assembly.GetManifestResourceStream(name)))
                {
                    if (reader.MoveToContent() != XmlNodeType.Element) continue;
                    var cls = reader.GetAttribute("Class", XamlBuilder.XNs) ?? reader.GetAttribute("Class", XamlBuilder.XNs2006);
                    if (cls != null) map[cls] = name;
                }
            return map;
        }
    }

    internal sealed class XamlBuilder
    {
        public const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        public const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        public const string XNs2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] IgnoredNs = { "http://xamarin.com/schemas/2014/forms/design", "http://schemas.openxmlformats.org/markup-compatibility/2006", "http://www.w3.org/XML/1998/namespace" };
        static readonly object Unset = new object();

        sealed class UnresolvedReference : Exception
        {
            public UnresolvedReference(string name) : base($"x:Reference \"{name}\" not found") { }
        }

        // One name scope: the document, or one DataTemplate instance (which also sees its enclosing scope's names).
        readonly object _root;
        readonly INameScope _names;
        readonly XamlBuilder _outer;
        readonly List<object> _ancestors;
        readonly List<Action> _deferred = new List<Action>();

        XamlBuilder(object root, INameScope names, XamlBuilder outer, List<object> ancestors)
        {
            _root = root; _names = names; _outer = outer; _ancestors = ancestors;
        }

        public static void Load(object view, string xaml)
        {
            XDocument doc;
            try { doc = XDocument.Parse(xaml, LoadOptions.SetLineInfo); }
            catch (XmlException e) { throw new XamlParseException("Invalid XAML: " + e.Message, e); }
            var builder = new XamlBuilder(view, new NameScope(), null, new List<object>());
            if (view is Element element) element.NameScope = builder._names;
            builder.Populate(view, doc.Root);
            builder.RunDeferred();
        }

        void RunDeferred()
        {
            var actions = _deferred.ToArray();
            _deferred.Clear();
            foreach (var action in actions) action();
            if (_deferred.Count > 0)
            {
                var again = _deferred.ToArray();
                _deferred.Clear();
                foreach (var action in again) action();
            }
        }

        static XamlParseException Error(XObject node, string message, Exception inner = null)
        {
            var line = node as IXmlLineInfo;
            return new XamlParseException(line != null && line.HasLineInfo() ? $"Position {line.LineNumber}:{line.LinePosition}. {message}" : message, inner);
        }

        // ---- objects ----

        void Populate(object instance, XElement el)
        {
            var name = el.Attribute(XName.Get("Name", XNs)) ?? el.Attribute(XName.Get("Name", XNs2006));
            if (name != null)
            {
                _names.RegisterName(name.Value, instance);
                if (instance is Element e && e.StyleId == null) e.StyleId = name.Value;
            }
            _ancestors.Add(instance);
            try
            {
                foreach (var attribute in el.Attributes()) ApplyAttribute(instance, el, attribute);
                ApplyContent(instance, el);
            }
            finally { _ancestors.RemoveAt(_ancestors.Count - 1); }
        }

        object CreateObject(XElement el)
        {
            var type = ResolveType(el, el.Name.NamespaceName, el.Name.LocalName);
            if (type == typeof(Setter)) return CreateSetter(el);
            object instance;
            var text = Text(el);
            if (type == typeof(Style))
                instance = new Style(ResolveTypeName(el, Attr(el, "TargetType")));
            else if (text != null && !el.HasElements && GetContentProperty(type) == null)
                return TypeConversion.TryConvert(text, type, out var converted) ? converted : throw Error(el, $"Cannot convert \"{text}\" into {type}");
            else
            {
                try { instance = Activator.CreateInstance(type, true); }
                catch (Exception e) { throw Error(el, $"Cannot create an instance of {type}: {(e.InnerException ?? e).Message}", e); }
            }
            if (instance is DataTemplate template)
            {
                PopulateTemplate(template, el);
                return template;
            }
            Populate(instance, el);
            return instance;
        }

        // A value from an element.
        object CreateValue(XElement el) => CreateObject(el);

        // The template's content is built each time an item needs it, in a name scope of its own.
        void PopulateTemplate(DataTemplate template, XElement el)
        {
            foreach (var attribute in el.Attributes()) ApplyAttribute(template, el, attribute);
            var content = el.Elements().FirstOrDefault(c => !c.Name.LocalName.Contains('.'));
            if (content == null) return;
            var ancestors = new List<object>(_ancestors) { template };
            template.LoadTemplate = () =>
            {
                var builder = new XamlBuilder(_root, new NameScope(), this, new List<object>(ancestors));
                var result = builder.CreateObject(content);
                if (result is Element e) e.NameScope = builder._names;
                builder.RunDeferred();
                return result;
            };
        }

        Setter CreateSetter(XElement el)
        {
            var style = _ancestors.OfType<Style>().LastOrDefault();
            var setter = new Setter();
            var propertyName = Attr(el, "Property");
            var targetType = style?.TargetType ?? typeof(VisualElement);
            var member = ResolveMember(targetType, el, "", propertyName);
            setter.Property = member.Property ?? throw Error(el, $"No bindable property {propertyName} on {targetType}");
            object value;
            var valueElement = el.Element(XName.Get("Setter.Value", el.Name.NamespaceName));
            var valueAttr = el.Attribute("Value");
            if (valueElement != null) value = valueElement.Elements().Select(CreateValue).FirstOrDefault() ?? Text(valueElement);
            else if (valueAttr != null) value = Markup.IsMarkup(valueAttr.Value) ? ProvideMarkup(Markup.Parse(valueAttr.Value), el) : Unescape(valueAttr.Value);
            else value = el.Elements().Where(c => !c.Name.LocalName.Contains('.')).Select(CreateValue).FirstOrDefault();
            if (value == Unset) value = setter.Property.DefaultValue;
            if (!(value is BindingBase))
                value = TypeConversion.TryConvert(value, setter.Property.ReturnType, out var converted) ? converted
                    : throw Error(el, $"Cannot convert \"{value}\" into {setter.Property.ReturnType} for {propertyName}");
            setter.Value = value;
            return setter;
        }

        // ---- attributes and content ----

        void ApplyAttribute(object instance, XElement el, XAttribute attribute)
        {
            if (attribute.IsNamespaceDeclaration) return;
            var ns = attribute.Name.NamespaceName;
            if (ns == XNs || ns == XNs2006 || IgnoredNs.Contains(ns)) return;
            var name = attribute.Name.LocalName;
            if (instance is Style && name == "TargetType") return;
            SetFromText(instance, el, ns, name, attribute.Value, attribute);
        }

        void SetFromText(object instance, XElement el, string ns, string name, string text, XObject node)
        {
            var member = ResolveMember(instance.GetType(), el, ns, name);
            if (member.Event != null) { WireEvent(instance, member.Event, text, node); return; }
            if (!member.Found) throw Error(node, $"No property, bindable property, or event found for '{name}' on {instance.GetType()}");
            object value;
            try { value = Markup.IsMarkup(text) ? ProvideMarkup(Markup.Parse(text), el) : Unescape(text); }
            catch (UnresolvedReference)
            {
                _deferred.Add(() =>
                {
                    try { SetFromText(instance, el, ns, name, text, node); }
                    catch (UnresolvedReference e) { throw Error(node, e.Message); }
                });
                return;
            }
            Assign(instance, member, value, node);
        }

        static string Unescape(string text) => text.StartsWith("{}") ? text.Substring(2) : text;

        void ApplyContent(object instance, XElement el)
        {
            var children = new List<XElement>();
            foreach (var child in el.Elements())
            {
                if (child.Name.LocalName.Contains('.')) ApplyPropertyElement(instance, el, child);
                else children.Add(child);
            }
            var text = Text(el);
            if (children.Count == 0 && text == null) return;
            if (instance is ResourceDictionary rd) { foreach (var c in children) AddToCollection(rd, CreateValue(c), c); return; }
            var contentName = GetContentProperty(instance.GetType());
            if (contentName != null)
            {
                ApplyValues(instance, el, ResolveMember(instance.GetType(), el, "", contentName), children, text, el);
                return;
            }
            if (children.Count > 0 && IsCollection(instance)) { foreach (var c in children) AddToCollection(instance, CreateValue(c), c); return; }
            if (children.Count > 0) throw Error(el, $"{instance.GetType()} has no content property for its child elements");
        }

        void ApplyPropertyElement(object instance, XElement parent, XElement propertyElement)
        {
            var local = propertyElement.Name.LocalName;
            int dot = local.LastIndexOf('.');
            var ownerType = ResolveType(propertyElement, propertyElement.Name.NamespaceName, local.Substring(0, dot));
            var property = local.Substring(dot + 1);
            var member = ownerType.IsInstanceOfType(instance)
                ? ResolveMember(instance.GetType(), propertyElement, "", property)
                : ResolveMember(instance.GetType(), propertyElement, propertyElement.Name.NamespaceName, local);
            if (!member.Found) throw Error(propertyElement, $"No property {local} on {instance.GetType()}");
            ApplyValues(instance, propertyElement, member, propertyElement.Elements().ToList(), Text(propertyElement), propertyElement);
        }

        // Values for one property: a single assignable object is set; otherwise the objects are added to the property's collection.
        void ApplyValues(object instance, XElement el, Member member, List<XElement> children, string text, XObject node)
        {
            if (children.Count == 0)
            {
                if (text != null) Assign(instance, member, text, node);
                return;
            }
            var current = member.Get(instance);
            if (children.Count == 1 && !(current is ResourceDictionary && GetElementType(children[0]) != typeof(ResourceDictionary)))
            {
                var value = CreateValue(children[0]);
                if (value == null || member.ValueType.IsInstanceOfType(value) || !IsCollection(current) || value is BindingBase)
                {
                    Assign(instance, member, value, children[0]);
                    return;
                }
                AddToCollection(current, value, children[0]);
                return;
            }
            if (!IsCollection(current)) throw Error(node, $"Property {member.Name} of {instance.GetType()} takes a single value");
            foreach (var child in children) AddToCollection(current, CreateValue(child), child);
        }

        Type GetElementType(XElement el)
        {
            try { return el.Name.NamespaceName == XNs ? null : ResolveType(el, el.Name.NamespaceName, el.Name.LocalName); }
            catch (XamlParseException) { return null; }
        }

        static bool IsCollection(object value) => value is IList || value is ResourceDictionary || (value != null && !(value is string) && AddMethod(value.GetType()) != null);

        static MethodInfo AddMethod(Type type) => type.GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);

        void AddToCollection(object collection, object value, XElement el)
        {
            if (collection is ResourceDictionary rd)
            {
                var key = el.Attribute(XName.Get("Key", XNs))?.Value ?? el.Attribute(XName.Get("Key", XNs2006))?.Value;
                if (key != null) rd.Add(key, value);
                else if (value is Style style) rd.Add(style);
                else if (value is ResourceDictionary merged) rd.MergedDictionaries.Add(merged);
                else throw Error(el, "Resources in a ResourceDictionary need an x:Key");
                return;
            }
            if (collection is IList list && !(collection is Array)) { list.Add(value); return; }
            var add = AddMethod(collection.GetType());
            add.Invoke(collection, new[] { TypeConversion.Convert(value, add.GetParameters()[0].ParameterType) });
        }

        static string Text(XElement el)
        {
            var text = string.Concat(el.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            return text.Length == 0 ? null : text;
        }

        static string GetContentProperty(Type type) => type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;

        static string Attr(XElement el, string name) => el.Attribute(name)?.Value ?? throw Error(el, $"Attribute {name} is required on {el.Name.LocalName}");

        // ---- members ----

        sealed class Member
        {
            public string Name;
            public BindableProperty Property;
            public PropertyInfo Clr;
            public MethodInfo AttachedSetter, AttachedGetter;
            public EventInfo Event;
            public bool Found => Property != null || Clr != null || AttachedSetter != null;
            public Type ValueType => Clr?.PropertyType ?? Property?.ReturnType ?? AttachedSetter?.GetParameters()[1].ParameterType ?? typeof(object);

            public object Get(object instance)
            {
                if (Clr != null && Clr.CanRead) return Clr.GetValue(instance);
                if (Property != null && instance is BindableObject b) return b.GetValue(Property);
                return AttachedGetter?.Invoke(null, new[] { instance });
            }
        }

        // "Name" on the instance's type, or "Owner.Name" (attached, or the type itself), the owner in xmlns ns.
        Member ResolveMember(Type type, XElement el, string ns, string name)
        {
            var member = new Member { Name = name };
            int dot = name.LastIndexOf('.');
            if (dot > 0)
            {
                var owner = ResolveType(el, ns.Length == 0 ? el.GetDefaultNamespace().NamespaceName : ns, name.Substring(0, dot));
                var prop = name.Substring(dot + 1);
                member.Name = prop;
                if (owner.IsAssignableFrom(type)) return ResolveMember(type, el, "", prop);
                member.Property = FindBindableProperty(owner, prop);
                member.AttachedSetter = owner.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static);
                member.AttachedGetter = owner.GetMethod("Get" + prop, BindingFlags.Public | BindingFlags.Static);
                return member;
            }
            member.Property = FindBindableProperty(type, name);
            for (var t = type; t != null && member.Clr == null; t = t.BaseType)
                member.Clr = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (member.Property == null && member.Clr == null) member.Event = type.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
            return member;
        }

        static BindableProperty FindBindableProperty(Type type, string name)
            => type.GetField(name + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty;

        void Assign(object instance, Member member, object value, XObject node)
        {
            if (value == Unset) return;
            var bindable = instance as BindableObject;
            try
            {
                if (value is BindingBase binding && !typeof(BindingBase).IsAssignableFrom(member.ValueType))
                {
                    if (member.Property == null || bindable == null) throw Error(node, $"Cannot bind {member.Name}: it is not a bindable property");
                    bindable.SetBinding(member.Property, binding);
                    return;
                }
                if (!TypeConversion.TryConvert(value, member.ValueType, out var converted))
                    throw Error(node, $"Cannot convert \"{value}\" into {member.ValueType} for {member.Name}");
                if (member.Property != null && bindable != null) bindable.SetValue(member.Property, converted);
                else if (member.AttachedSetter != null) member.AttachedSetter.Invoke(null, new[] { instance, converted });
                else if (member.Clr.CanWrite) member.Clr.SetValue(instance, converted);
                else throw Error(node, $"Property {member.Name} of {instance.GetType()} is read-only");
            }
            catch (XamlParseException) { throw; }
            catch (Exception e) when (e is ArgumentException || e is TargetInvocationException || e is InvalidOperationException)
            {
                throw Error(node, $"Cannot set {member.Name} on {instance.GetType()}: {(e.InnerException ?? e).Message}", e);
            }
        }

        // Event attribute: the code-behind method of that name, adapted to the event's delegate if its signature differs.
        void WireEvent(object instance, EventInfo ev, string handler, XObject node)
        {
            var methods = new List<MethodInfo>();
            for (var t = _root.GetType(); t != null; t = t.BaseType)
                methods.AddRange(t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => m.Name == handler));
            if (methods.Count == 0) throw Error(node, $"No method {handler} found on type {_root.GetType()} for event {ev.Name}");
            Delegate d = null;
            foreach (var method in methods)
                if ((d = Delegate.CreateDelegate(ev.EventHandlerType, _root, method, false)) != null) break;
            d = d ?? Adapter(ev.EventHandlerType, methods[0]);
            ev.AddEventHandler(instance, d);
        }

        Delegate Adapter(Type delegateType, MethodInfo method)
        {
            var invoke = delegateType.GetMethod("Invoke");
            var parameters = invoke.GetParameters().Select(p => Expression.Parameter(p.ParameterType, p.Name)).ToArray();
            var args = method.GetParameters().Select((p, i) =>
            {
                var source = parameters.FirstOrDefault(x => p.ParameterType.IsAssignableFrom(x.Type) && Array.IndexOf(parameters, x) >= i)
                    ?? (i < parameters.Length ? parameters[i] : null);
                if (source == null) return (Expression)Expression.Default(p.ParameterType);
                return p.ParameterType.IsAssignableFrom(source.Type) ? source : (Expression)Expression.Convert(source, p.ParameterType);
            }).ToArray();
            Expression body = Expression.Call(Expression.Constant(_root), method, args);
            if (invoke.ReturnType == typeof(void)) body = Expression.Block(typeof(void), body);
            return Expression.Lambda(delegateType, body, parameters).Compile();
        }

        // ---- markup extensions ----

        object ProvideMarkup(Markup m, XObject node)
        {
            var el = node as XElement ?? node.Parent;
            string First() => m.Positional.Count > 0 ? Value(m.Positional[0], node) as string : null;
            object Named(string key) { foreach (var p in m.Named) if (p.Key == key) return Value(p.Value, node); return null; }
            bool Has(string key) => m.Named.Any(p => p.Key == key);
            var name = m.Name;
            int colon = name.IndexOf(':');
            var ns = colon < 0 ? el.GetDefaultNamespace().NamespaceName : el.GetNamespaceOfPrefix(name.Substring(0, colon))?.NamespaceName;
            var local = colon < 0 ? name : name.Substring(colon + 1);
            bool isX = ns == XNs || ns == XNs2006;
            switch (local)
            {
                case "Binding" when !isX:
                    // Only Path, Mode, Converter, ConverterParameter, StringFormat, Source,
                    // FallbackValue and TargetNullValue are read, and any other named argument is
                    // skipped without an error, while the Forms Binding extension also sets
                    // UpdateSourceEventName.
                    var binding = new Binding(First() ?? (string)Named("Path") ?? Binding.SelfPath);
                    if (Has("Mode")) binding.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), (string)Named("Mode"), true);
                    if (Has("Converter")) binding.Converter = (IValueConverter)Named("Converter");
                    if (Has("ConverterParameter")) binding.ConverterParameter = Named("ConverterParameter");
                    if (Has("StringFormat")) binding.StringFormat = (string)Named("StringFormat");
                    if (Has("Source")) binding.Source = Named("Source");
                    if (Has("FallbackValue")) binding.FallbackValue = Named("FallbackValue");
                    if (Has("TargetNullValue")) binding.TargetNullValue = Named("TargetNullValue");
                    return binding;
                case "StaticResource" when !isX:
                    return LookupStaticResource(node, First() ?? (string)Named("Key"));
                case "Static":
                    return ResolveStatic(el, First() ?? (string)Named("Member"));
                case "Reference":
                    var refName = First() ?? (string)Named("Name");
                    return FindName(refName) ?? throw new UnresolvedReference(refName);
                case "OnPlatform" when !isX:
                    return Has(Device.RuntimePlatform) ? Named(Device.RuntimePlatform) : Has("Default") ? Named("Default") : Unset;
            }
            // Only Binding, StaticResource, x:Static, x:Reference and OnPlatform are handled in
            // this stub, and every other extension throws here, whereas Xamarin.Forms also
            // provides DynamicResource, TemplateBinding, x:Type, x:Null, x:Array and OnIdiom.
            throw Error(node, $"Unsupported markup extension {{{m.Name}}}");
        }

        object Value(object raw, XObject node) => raw is Markup nested ? ProvideMarkup(nested, node) : raw;

        object FindName(string name)
        {
            for (var b = this; b != null; b = b._outer)
            {
                var found = b._names.FindByName(name);
                if (found != null) return found;
            }
            return null;
        }

        // StaticResource: the resources of the objects being built (innermost first), their element tree, then the application.
        object LookupStaticResource(XObject node, string key)
        {
            for (var b = this; b != null; b = b._outer)
                for (int i = b._ancestors.Count - 1; i >= 0; i--)
                {
                    var a = b._ancestors[i];
                    if (a is ResourceDictionary rd && rd.TryGetValue(key, out var v1)) return v1;
                    if (a is IResourcesProvider p && p.IsResourcesCreated && p.Resources.TryGetValue(key, out var v2)) return v2;
                    if (a is Element e && e.Parent != null && e.TryGetResource(key, out var v3)) return v3;
                }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value)) return value;
            throw Error(node, $"StaticResource not found for key {key}");
        }

        object ResolveStatic(XElement el, string member)
        {
            int dot = member.LastIndexOf('.');
            if (dot < 0) throw Error(el, $"x:Static needs Type.Member, got {member}");
            var type = ResolveTypeName(el, member.Substring(0, dot));
            var name = member.Substring(dot + 1);
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var field = type.GetField(name, flags);
            if (field != null) return field.GetValue(null);
            var prop = type.GetProperty(name, flags);
            if (prop != null) return prop.GetValue(null);
            throw Error(el, $"No static member {name} on {type}");
        }

        // ---- types ----

        static readonly Dictionary<string, Type> XTypes = new Dictionary<string, Type> { ["String"] = typeof(string), ["Double"] = typeof(double) };

        static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
        static bool _probedBaseDirectory;

        // "Label", "local:Foo" or "x:Double".
        Type ResolveTypeName(XElement el, string name)
        {
            name = name.Trim();
            int colon = name.IndexOf(':');
            var ns = colon < 0 ? el.GetDefaultNamespace().NamespaceName : el.GetNamespaceOfPrefix(name.Substring(0, colon))?.NamespaceName
                ?? throw Error(el, $"Unknown prefix in {name}");
            return ResolveType(el, ns, colon < 0 ? name : name.Substring(colon + 1));
        }

        Type ResolveType(XElement el, string xmlns, string name)
        {
            if (xmlns == XNs || xmlns == XNs2006)
                return XTypes.TryGetValue(name, out var xt) ? xt : throw Error(el, $"Unknown type x:{name}");
            var key = xmlns + "|" + name;
            Type type;
            lock (TypeCache) TypeCache.TryGetValue(key, out type);
            if (type == null)
            {
                var namespaces = ClrNamespaces(xmlns);
                type = Search(namespaces, name);
                if (type == null) { LoadReferencedAssemblies(); type = Search(namespaces, name); }
                if (type == null) throw Error(el, $"Type {name} not found in xmlns {xmlns}");
                lock (TypeCache) TypeCache[key] = type;
            }
            return type;
        }

        static List<string> ClrNamespaces(string xmlns)
        {
            if (xmlns.StartsWith("clr-namespace:") || xmlns.StartsWith("using:"))
            {
                var ns = xmlns.Substring(xmlns.IndexOf(':') + 1).Split(';')[0].Trim();
                return new List<string> { ns };
            }
            var list = new List<string>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                foreach (var def in assembly.GetCustomAttributes<XmlnsDefinitionAttribute>())
                    if (def.XmlNamespace == xmlns && !list.Contains(def.ClrNamespace)) list.Add(def.ClrNamespace);
            }
            return list;
        }

        static Type Search(List<string> namespaces, string name)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic) continue;
                foreach (var ns in namespaces)
                {
                    var type = assembly.GetType(ns + "." + name, false);
                    if (type != null) return type;
                }
            }
            return null;
        }

        // Types of plugin assemblies that no code has touched yet: load the references, then the assemblies next to the app.
        static void LoadReferencedAssemblies()
        {
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            while (queue.Count > 0)
                foreach (var reference in queue.Dequeue().GetReferencedAssemblies())
                    if (seen.Add(reference.Name))
                        try { queue.Enqueue(Assembly.Load(reference)); } catch (Exception) { }
            if (_probedBaseDirectory) return;
            _probedBaseDirectory = true;
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                if (seen.Add(Path.GetFileNameWithoutExtension(file)))
                    try { Assembly.LoadFrom(file); } catch (Exception) { }
        }
    }
}
