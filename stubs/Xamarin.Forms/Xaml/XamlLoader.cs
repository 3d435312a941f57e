// Stand-in for Xamarin.Forms.Xaml's runtime XAML loader (Extensions.LoadFromXaml): builds the element tree of a
// XAML text onto an existing root object by reflection over the public Xamarin.Forms API. Unknown elements,
// attributes, property elements and events throw XamlParseException; nothing is skipped silently.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            new XamlLoader(view, xaml).Load();
            return view;
        }
    }

    internal sealed class XamlLoader
    {
        const string XNs = "http://schemas.microsoft.com/winfx/2009/xaml";
        const string FormsNs = "http://xamarin.com/schemas/2014/forms";
        const string McNs = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        const BindingFlags Declared = BindingFlags.Public | BindingFlags.DeclaredOnly;

        readonly object root;
        readonly XDocument doc;
        readonly string xclass;
        readonly HashSet<string> ignorable = new HashSet<string>();
        readonly Dictionary<XName, Type> types = new Dictionary<XName, Type>();

        // The names of the document, or of one instance of a DataTemplate (falling back to the document's).
        sealed class Scope
        {
            public INameScope Names;
            public Scope Outer;
            public readonly List<Action> Deferred = new List<Action>();
            public object Find(string name) => Names.FindByName(name) ?? Outer?.Find(name);
        }

        // The chain of objects from the element being built up to the root (for {StaticResource}).
        sealed class Anc
        {
            public readonly object Obj; public readonly Anc Up;
            public Anc(object obj, Anc up) { Obj = obj; Up = up; }
        }

        public XamlLoader(object root, string xaml)
        {
            this.root = root ?? throw new ArgumentNullException(nameof(root));
            try { doc = XDocument.Parse(xaml.TrimStart('\uFEFF'), LoadOptions.SetLineInfo); }
            catch (XmlException e) { throw new XamlParseException($"{root.GetType().FullName}: {e.Message}", null, e); }
            xclass = (string)doc.Root.Attribute(XName.Get("Class", XNs)) ?? root.GetType().FullName;
            foreach (var e in doc.Root.DescendantsAndSelf())
            {
                var ign = (string)e.Attribute(XName.Get("Ignorable", McNs));
                if (ign == null) continue;
                foreach (var p in ign.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                {
                    var ns = e.GetNamespaceOfPrefix(p);
                    if (ns != null) ignorable.Add(ns.NamespaceName);
                }
            }
        }

        public void Load()
        {
            var bo = root as BindableObject;
            var names = bo != null ? NameScope.GetNameScope(bo) : null;
            if (names == null)
            {
                names = new NameScope();
                if (bo != null) NameScope.SetNameScope(bo, names);
            }
            var scope = new Scope { Names = names };
            Fill(root, doc.Root, scope, new Anc(root, null), null);
            RunDeferred(scope);
        }

        static void RunDeferred(Scope scope)
        {
            foreach (var a in scope.Deferred.ToList()) a();
            scope.Deferred.Clear();
        }

        XamlParseException Err(IXmlLineInfo li, string message, Exception inner = null) =>
            new XamlParseException($"{xclass}: {message}", li, inner);

        void Guard(IXmlLineInfo li, Action action)
        {
            try { action(); }
            catch (XamlParseException) { throw; }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                if (e is XamlParseException) throw e;
                throw Err(li, $"{e.GetType().Name}: {e.Message}", e);
            }
        }

        bool Ignored(XName name) => name.Namespace == McNs || ignorable.Contains(name.NamespaceName);

        // ---- elements ----

        void Fill(object obj, XElement el, Scope scope, Anc anc, XAttribute ctorArg)
        {
            foreach (var a in el.Attributes())
            {
                if (a.IsNamespaceDeclaration || Ignored(a.Name) || a == ctorArg) continue;
                if (a.Name.NamespaceName == XNs)
                {
                    switch (a.Name.LocalName)
                    {
                        case "Class":
                            if (el != doc.Root) throw Err(a, "x:Class is only allowed on the root element");
                            continue;
                        case "Name":
                            Guard(a, () => scope.Names.RegisterName(a.Value, obj));
                            continue;
                        case "Key":
                            continue; // used by the enclosing ResourceDictionary
                        // Other x: directives, such as x:DataType, x:Arguments, x:TypeArguments
                        // and x:FactoryMethod, which Xamarin.Forms accepts, throw here.
                        default:
                            throw Err(a, $"unsupported directive x:{a.Name.LocalName} on {el.Name.LocalName}");
                    }
                }
                Guard(a, () => SetAttribute(obj, el, a, scope, anc));
            }
            foreach (var n in el.Nodes())
            {
                if (n is XText t)
                {
                    if (!string.IsNullOrWhiteSpace(t.Value)) Guard(t, () => AddContent(obj, el, t.Value.Trim(), null));
                }
                else if (n is XElement c && !Ignored(c.Name))
                {
                    if (c.Name.LocalName.Contains('.')) PropertyElement(obj, c, scope, anc);
                    else
                    {
                        var v = Create(c, scope, anc);
                        Guard(c, () => AddContent(obj, el, v, c));
                    }
                }
            }
        }

        object Create(XElement el, Scope scope, Anc anc)
        {
            var type = ResolveType(el.Name, el);
            if (typeof(DataTemplate).IsAssignableFrom(type)) return MakeTemplate(el, scope, anc);
            object obj = null;
            XAttribute ctorArg = null;
            Guard(el, () =>
            {
                // A constructor argument given as an attribute (ListView CachingStrategy="RecycleElement").
                foreach (var ctor in type.GetConstructors())
                {
                    var ps = ctor.GetParameters();
                    if (ps.Length != 1) continue;
                    var a = el.Attributes().FirstOrDefault(x => x.Name.Namespace == XNamespace.None
                        && string.Equals(x.Name.LocalName, ps[0].Name, StringComparison.OrdinalIgnoreCase));
                    if (a == null || FindProperty(type, a.Name.LocalName)?.SetMethod?.IsPublic == true) continue;
                    obj = ctor.Invoke(new[] { ConvertString(a.Value, ps[0].ParameterType, null, type, a.Name.LocalName, a) });
                    ctorArg = a;
                    break;
                }
                if (obj == null)
                {
                    if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null)
                        throw Err(el, $"{type.FullName} has no public parameterless constructor");
                    obj = Activator.CreateInstance(type);
                }
            });
            Fill(obj, el, scope, new Anc(obj, anc), ctorArg);
            return obj;
        }

        // <DataTemplate><ViewCell>...</ViewCell></DataTemplate>: the subtree is built anew for each CreateContent().
        DataTemplate MakeTemplate(XElement el, Scope scope, Anc anc)
        {
            foreach (var a in el.Attributes())
                if (!a.IsNamespaceDeclaration && !Ignored(a.Name) && a.Name != XName.Get("Key", XNs))
                    throw Err(a, $"unsupported attribute {a.Name.LocalName} on DataTemplate");
            var content = el.Elements().Where(c => !Ignored(c.Name)).ToList();
            if (content.Count != 1 || content[0].Name.LocalName.Contains('.') || el.Nodes().OfType<XText>().Any(t => !string.IsNullOrWhiteSpace(t.Value)))
                throw Err(el, "a DataTemplate must hold exactly one element");
            var body = content[0];
            return new DataTemplate(() =>
            {
                var ts = new Scope { Names = new NameScope(), Outer = scope };
                var obj = Create(body, ts, anc);
                if (obj is BindableObject bo) NameScope.SetNameScope(bo, ts.Names);
                RunDeferred(ts);
                return obj;
            });
        }

        void PropertyElement(object obj, XElement el, Scope scope, Anc anc)
        {
            var ln = el.Name.LocalName;
            int dot = ln.IndexOf('.');
            var owner = ResolveType(XName.Get(ln.Substring(0, dot), el.Name.NamespaceName), el);
            var prop = ln.Substring(dot + 1);
            if (!owner.IsInstanceOfType(obj))
                throw Err(el, $"property element {ln} is not valid on a {obj.GetType().Name}");
            if (FindProperty(owner, prop) == null && FindBindable(owner, prop) == null)
                throw Err(el, $"unknown property element {ln}: {owner.Name} has no property {prop}");
            foreach (var a in el.Attributes())
                if (!a.IsNamespaceDeclaration && !Ignored(a.Name))
                    throw Err(a, $"attribute {a.Name.LocalName} is not allowed on property element {ln}");
            foreach (var n in el.Nodes())
            {
                if (n is XText t)
                {
                    if (!string.IsNullOrWhiteSpace(t.Value)) Guard(t, () => SetMember(obj, owner, prop, t.Value.Trim(), t, false));
                }
                else if (n is XElement c && !Ignored(c.Name))
                {
                    var v = Create(c, scope, anc);
                    Guard(c, () => AddToProperty(obj, prop, v, c));
                }
            }
        }

        void AddContent(object obj, XElement el, object value, XElement child)
        {
            if (obj is ResourceDictionary rd) { AddItem(rd, value, child ?? el); return; }
            if (child?.Attribute(XName.Get("Key", XNs)) != null)
                throw Err(child, $"x:Key is only allowed inside a ResourceDictionary");
            var cp = obj.GetType().GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
            if (cp == null)
                throw Err((IXmlLineInfo)child ?? el, $"{obj.GetType().Name} has no content property; cannot hold {(child != null ? child.Name.LocalName : "text")}");
            AddToProperty(obj, cp, value, (IXmlLineInfo)child ?? el);
        }

        // Set the property when the value fits it, else Add the value into the collection the property returns.
        void AddToProperty(object obj, string name, object value, IXmlLineInfo li)
        {
            var t = obj.GetType();
            var pi = FindProperty(t, name);
            var bp = FindBindable(t, name);
            if (pi == null && bp == null) throw Err(li, $"{t.Name} has no property {name}");
            var pt = pi?.PropertyType ?? bp.ReturnType;
            bool writable = (bp != null && obj is BindableObject) || pi?.SetMethod?.IsPublic == true;
            if (writable && (value is string || pt.IsInstanceOfType(value)))
            {
                SetMember(obj, t, name, value, li, false);
                return;
            }
            var coll = pi != null ? pi.GetValue(obj) : ((BindableObject)obj).GetValue(bp);
            if (coll == null) throw Err(li, $"cannot assign a {value.GetType().Name} to {t.Name}.{name}");
            AddItem(coll, value, li);
        }

        void AddItem(object coll, object value, IXmlLineInfo li)
        {
            if (coll is ResourceDictionary rd)
            {
                var key = (string)(li as XElement)?.Attribute(XName.Get("Key", XNs));
                if (key == null) throw Err(li, $"a {value.GetType().Name} in a ResourceDictionary needs an x:Key");
                rd.Add(key, value);
                return;
            }
            var ct = coll.GetType();
            var add = ct.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Concat(ct.GetInterfaces().SelectMany(i => i.GetMethods()))
                .FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value));
            if (add == null) throw Err(li, $"cannot add a {value.GetType().Name} to a {ct.Name}");
            add.Invoke(coll, new[] { value });
        }

        // ---- attributes ----

        void SetAttribute(object obj, XElement el, XAttribute a, Scope scope, Anc anc)
        {
            var type = obj.GetType();
            string name = a.Name.LocalName, value = a.Value;
            Type owner = type;
            string prop = name;
            bool attached = false;
            int dot = name.IndexOf('.');
            if (dot > 0)
            {   // Grid.Row="1": the owner type resolves through the attribute's prefix or the default xmlns
                var ns = a.Name.NamespaceName.Length == 0 ? el.GetDefaultNamespace().NamespaceName : a.Name.NamespaceName;
                owner = ResolveType(XName.Get(name.Substring(0, dot), ns), a);
                prop = name.Substring(dot + 1);
                attached = !owner.IsInstanceOfType(obj);
            }
            else if (a.Name.NamespaceName.Length != 0)
                throw Err(a, $"unknown attribute {a.Name} on {el.Name.LocalName}");

            if (value.StartsWith("{", StringComparison.Ordinal))
            {
                var me = Evaluate(MarkupNode.Parse(value), el, a, scope, anc);
                if (me is BindingExtension b)
                {
                    if (b.Source is ReferenceExtension r)
                        scope.Deferred.Add(() => Guard(a, () => { b.Source = Resolve(r, scope, a); Bind(obj, owner, prop, attached, b, a); }));
                    else Bind(obj, owner, prop, attached, b, a);
                }
                else if (me is ReferenceExtension r)
                    scope.Deferred.Add(() => Guard(a, () => SetMember(obj, owner, prop, Resolve(r, scope, a), a, attached)));
                else SetMember(obj, owner, prop, me, a, attached);
                return;
            }
            if (!attached)
            {
                var ev = type.GetEvent(prop);
                if (ev != null) { WireEvent(obj, ev, value, a); return; }
            }
            SetMember(obj, owner, prop, value, a, attached);
        }

        void SetMember(object obj, Type owner, string prop, object value, IXmlLineInfo li, bool attached)
        {
            var bp = FindBindable(owner, prop);
            var pi = attached ? null : FindProperty(owner, prop);
            if (bp == null && pi == null)
                throw Err(li, attached ? $"unknown attached property {owner.Name}.{prop}" : $"unknown attribute {prop}: {obj.GetType().Name} has no property {prop}");
            var pt = pi?.PropertyType ?? bp.ReturnType;
            if (value is string s) value = ConvertString(s, pt, pi, obj.GetType(), prop, li);
            if (bp != null && obj is BindableObject bo) bo.SetValue(bp, value);
            else if (pi?.SetMethod?.IsPublic == true) pi.SetValue(obj, value);
            else throw Err(li, $"property {prop} of {obj.GetType().Name} cannot be set");
        }

        void Bind(object obj, Type owner, string prop, bool attached, BindingExtension b, IXmlLineInfo li)
        {
            var binding = new Binding(b.Path, converter: b.Converter, stringFormat: b.StringFormat, source: b.Source);
            var pi = attached ? null : FindProperty(owner, prop);
            if (pi != null && typeof(BindingBase).IsAssignableFrom(pi.PropertyType) && pi.SetMethod?.IsPublic == true)
            {   // Picker.ItemDisplayBinding="{Binding X}" takes the binding itself
                pi.SetValue(obj, binding);
                return;
            }
            var bp = FindBindable(owner, prop);
            if (bp == null || !(obj is BindableObject bo))
                throw Err(li, pi == null && !attached
                    ? $"unknown attribute {prop}: {obj.GetType().Name} has no property {prop}"
                    : $"{owner.Name}.{prop} is not a bindable property");
            bo.SetBinding(bp, binding);
        }

        object Resolve(ReferenceExtension r, Scope scope, IXmlLineInfo li) =>
            scope.Find(r.Name) ?? throw Err(li, $"x:Reference {r.Name}: no element of that name");

        void WireEvent(object obj, EventInfo ev, string handler, IXmlLineInfo li)
        {
            for (var t = root.GetType(); t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != handler) continue;
                    var d = Delegate.CreateDelegate(ev.EventHandlerType, root, m, false);
                    if (d != null) { ev.AddEventHandler(obj, d); return; }
                }
            throw Err(li, $"event {ev.Name}: no method {handler} matching {ev.EventHandlerType.Name} on {root.GetType().Name}");
        }

        // ---- markup extensions ----

        object Evaluate(MarkupNode node, XElement el, IXmlLineInfo li, Scope scope, Anc anc)
        {
            int colon = node.Name.IndexOf(':');
            var ns = colon < 0 ? el.GetDefaultNamespace() : el.GetNamespaceOfPrefix(node.Name.Substring(0, colon));
            var local = node.Name.Substring(colon + 1);
            object Val(object v) => v is MarkupNode m ? Evaluate(m, el, li, scope, anc) : v;
            string Str(object v) => Val(v) as string ?? throw Err(li, $"{{{node.Name}}}: a text value is expected");
            string Single(string keyName)
            {
                var named = node.Named.Where(kv => kv.Key == keyName).Select(kv => kv.Value);
                var all = node.Positional.Concat(named).ToList();
                if (all.Count != 1 || node.Named.Any(kv => kv.Key != keyName))
                    throw Err(li, $"{{{node.Name}}} takes exactly one {keyName}");
                return Str(all[0]);
            }

            if (ns == FormsNs && (local == "Binding" || local == "BindingExtension"))
            {
                var b = new BindingExtension();
                if (node.Positional.Count > 1) throw Err(li, "{Binding} takes at most one positional Path");
                if (node.Positional.Count == 1) b.Path = Str(node.Positional[0]);
                // Only Path, Converter, StringFormat and Source are accepted; Mode,
                // ConverterParameter, FallbackValue and TargetNullValue, which are valid in
                // Xamarin.Forms, throw here.
                foreach (var kv in node.Named)
                    switch (kv.Key)
                    {
                        case "Path": b.Path = Str(kv.Value); break;
                        case "Converter":
                            b.Converter = Val(kv.Value) as IValueConverter ?? throw Err(li, "{Binding} Converter is not an IValueConverter");
                            break;
                        case "StringFormat": b.StringFormat = Str(kv.Value); break;
                        case "Source": b.Source = Val(kv.Value); break;
                        default: throw Err(li, $"{{Binding}}: unknown property {kv.Key}");
                    }
                return b;
            }
            if (ns == FormsNs && (local == "StaticResource" || local == "StaticResourceExtension"))
            {
                var key = Single("Key");
                return FindResource(key, anc, out var found) ? found : throw Err(li, $"StaticResource not found for key {key}");
            }
            if (ns == XNs && (local == "Reference" || local == "ReferenceExtension"))
                return new ReferenceExtension { Name = Single("Name") };
            // Every other extension, such as DynamicResource, x:Static, x:Type, x:Null, OnPlatform
            // or TemplateBinding, throws here, although Xamarin.Forms supports them.
            throw Err(li, $"unsupported markup extension {{{node.Name}}}");
        }

        static bool FindResource(string key, Anc anc, out object value)
        {
            for (var a = anc; a != null; a = a.Up)
            {
                var rd = a.Obj is VisualElement ve ? ve.Resources : a.Obj is Application app ? app.Resources : null;
                if (rd != null && rd.TryGetValue(key, out value)) return true;
            }
            var cur = Application.Current?.Resources;
            if (cur != null && cur.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        // ---- types and values ----

        Type ResolveType(XName name, IXmlLineInfo li)
        {
            if (types.TryGetValue(name, out var t)) return t;
            var ns = name.NamespaceName;
            if (ns == FormsNs) t = typeof(BindableObject).Assembly.GetType("Xamarin.Forms." + name.LocalName);
            else if (ns.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                // The assembly= part of the namespace is dropped, so the type is searched first in
                // the root type's assemblies and then in every loaded assembly, while
                // Xamarin.Forms loads the named assembly.
                var clr = ns.Substring("clr-namespace:".Length).Split(';')[0].Trim();
                var full = clr.Length == 0 ? name.LocalName : clr + "." + name.LocalName;
                var asms = new List<Assembly>();
                for (var r = root.GetType(); r != null; r = r.BaseType) asms.Add(r.Assembly);
                asms.AddRange(AppDomain.CurrentDomain.GetAssemblies());
                t = asms.Distinct().Select(asm => asm.GetType(full)).FirstOrDefault(x => x != null);
            }
            if (t == null) throw Err(li, $"unknown element type {name.LocalName} (xmlns \"{ns}\")");
            return types[name] = t;
        }

        static PropertyInfo FindProperty(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var p = t.GetProperties(Declared | BindingFlags.Instance).FirstOrDefault(x => x.Name == name && x.GetIndexParameters().Length == 0);
                if (p != null) return p;
            }
            return null;
        }

        static BindableProperty FindBindable(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name + "Property", Declared | BindingFlags.Static);
                if (f != null && typeof(BindableProperty).IsAssignableFrom(f.FieldType)) return (BindableProperty)f.GetValue(null);
            }
            return null;
        }

        object ConvertString(string s, Type t, MemberInfo member, Type targetType, string prop, IXmlLineInfo li)
        {
            // A converter is taken only from attributes on the CLR property passed in;
            // bindable-only and attached properties and constructor arguments pass null. A
            // converter declared on the target type, which Xamarin.Forms uses for things such as
            // Color's hex text, is not consulted.
            var conv = ConverterFrom(member);
            if (conv != null) return conv(s);
            if (t == typeof(string) || t == typeof(object)) return s;
            t = Nullable.GetUnderlyingType(t) ?? t;
            var v = s.Trim();
            var inv = CultureInfo.InvariantCulture;
            try
            {
                if (t.IsEnum) return Enum.Parse(t, v, true);
                if (t == typeof(bool)) return bool.Parse(v);
                if (t == typeof(double) && prop == "FontSize" && !double.TryParse(v, NumberStyles.Float, inv, out _)
                    && Enum.TryParse(v, false, out NamedSize named))
                    return Device.GetNamedSize(named, targetType);
                if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v, t, inv);
                // Only one or four numbers are accepted here; Xamarin.Forms' Thickness converter
                // also takes two (horizontal, vertical).
                if (t == typeof(Thickness))
                {
                    var p = Numbers(v);
                    if (p.Length == 1) return new Thickness(p[0]);
                    if (p.Length == 4) return new Thickness(p[0], p[1], p[2], p[3]);
                }
                if (t == typeof(GridLength))
                {
                    if (v.Equals("Auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
                    if (v.EndsWith("*", StringComparison.Ordinal))
                        return new GridLength(v == "*" ? 1 : double.Parse(v.TrimEnd('*'), inv), GridUnitType.Star);
                    return new GridLength(double.Parse(v, inv), GridUnitType.Absolute);
                }
                if (t == typeof(Rectangle))
                {
                    var p = Numbers(v);
                    if (p.Length == 4) return new Rectangle(p[0], p[1], p[2], p[3]);
                }
                if (typeof(ImageSource).IsAssignableFrom(t))
                {
                    // Text is always passed to ImageSource.FromFile here; Xamarin.Forms' converter
                    // turns an absolute non-file URI into a UriImageSource.
                    ImageSource src = ImageSource.FromFile(v);
                    if (t.IsInstanceOfType(src)) return src;
                }
                // Named static members of the type itself: Color.White, LayoutOptions.Center, Easing.SinOut, Keyboard.Numeric
                var f = t.GetField(v, BindingFlags.Public | BindingFlags.Static);
                if (f != null && t.IsAssignableFrom(f.FieldType)) return f.GetValue(null);
                var sp = t.GetProperty(v, BindingFlags.Public | BindingFlags.Static);
                if (sp != null && t.IsAssignableFrom(sp.PropertyType) && sp.GetIndexParameters().Length == 0) return sp.GetValue(null);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                throw Err(li, $"cannot convert \"{s}\" to {t.Name} for {prop}: {e.Message}", e);
            }
            throw Err(li, $"cannot convert \"{s}\" to {t.Name} for {prop}");
        }

        static double[] Numbers(string v) =>
            v.Split(',').Select(x => double.Parse(x.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture)).ToArray();

        // [TypeConverter(typeof(X))] on a property or type: X.ConvertFromInvariantString(string).
        static Func<string, object> ConverterFrom(MemberInfo member)
        {
            if (member == null) return null;
            foreach (var attr in member.GetCustomAttributes(true))
            {
                var at = attr.GetType();
                if (at.Name != "TypeConverterAttribute") continue;
                Type ct = null;
                if (at.GetProperty("ConverterTypeName")?.GetValue(attr) is string n && n.Length > 0) ct = Type.GetType(n);
                ct = ct ?? at.GetProperties().Where(p => p.PropertyType == typeof(Type)).Select(p => p.GetValue(attr) as Type).FirstOrDefault(x => x != null);
                var m = ct?.GetMethod("ConvertFromInvariantString", new[] { typeof(string) });
                if (m == null) continue;
                var inst = Activator.CreateInstance(ct);
                return s => m.Invoke(inst, new object[] { s });
            }
            return null;
        }
    }
}
