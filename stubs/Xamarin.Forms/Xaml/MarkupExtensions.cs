// Stand-in for Xamarin.Forms.Xaml markup extensions: {Binding}, {StaticResource}, {x:Reference} and their parser.
using System;
using System.Collections.Generic;
using System.Text;

namespace Xamarin.Forms.Xaml
{
    /// <summary>
    /// Holds only Path, Converter, StringFormat and Source and has no ProvideValue, unlike
    /// Xamarin.Forms' BindingExtension, which also has Mode, ConverterParameter, FallbackValue and
    /// TargetNullValue and provides the binding as a markup extension.
    /// </summary>
    [ContentProperty("Path")]
    public sealed class BindingExtension
    {
        public string Path { get; set; } = ".";
        public IValueConverter Converter { get; set; }
        public string StringFormat { get; set; }
        public object Source { get; set; }
    }

    [ContentProperty("Name")]
    public sealed class ReferenceExtension
    {
        public string Name { get; set; }
    }

    // The text of one "{Name positional, Key=value, Key={Nested}}" expression, before evaluation.
    internal sealed class MarkupNode
    {
        public string Name;                                   // as written, e.g. "Binding", "x:Reference"
        public List<object> Positional = new List<object>();  // string or MarkupNode
        public List<KeyValuePair<string, object>> Named = new List<KeyValuePair<string, object>>();

        public static MarkupNode Parse(string s)
        {
            int i = 0;
            var node = ParseNode(s, ref i);
            SkipWs(s, ref i);
            if (i != s.Length) throw new FormatException("unexpected text after '}' in " + s);
            return node;
        }

        static MarkupNode ParseNode(string s, ref int i)
        {
            SkipWs(s, ref i);
            Expect(s, ref i, '{');
            var node = new MarkupNode();
            int start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}' && s[i] != ',') i++;
            node.Name = s.Substring(start, i - start);
            // An attribute value that starts with "{}" fails here with an empty name, while
            // Xamarin.Forms reads the rest of that value as literal text.
            if (node.Name.Length == 0) throw new FormatException("markup extension without a name: " + s);
            SkipWs(s, ref i);
            while (i < s.Length && s[i] != '}')
            {
                SkipWs(s, ref i);
                string key = null;
                int save = i;
                while (i < s.Length && s[i] != '=' && s[i] != ',' && s[i] != '}' && s[i] != '{' && s[i] != '\'' && s[i] != '"') i++;
                if (i < s.Length && s[i] == '=') { key = s.Substring(save, i - save).Trim(); i++; }
                else i = save;
                SkipWs(s, ref i);
                object value = ParseValue(s, ref i);
                if (key == null) node.Positional.Add(value);
                else node.Named.Add(new KeyValuePair<string, object>(key, value));
                SkipWs(s, ref i);
                if (i < s.Length && s[i] == ',') i++;
            }
            Expect(s, ref i, '}');
            return node;
        }

        static object ParseValue(string s, ref int i)
        {
            if (i < s.Length && s[i] == '{') return ParseNode(s, ref i);
            if (i < s.Length && (s[i] == '\'' || s[i] == '"'))
            {
                char q = s[i++];
                var sb = new StringBuilder();
                while (i < s.Length && s[i] != q)
                {
                    if (s[i] == '\\' && i + 1 < s.Length) i++;
                    sb.Append(s[i++]);
                }
                Expect(s, ref i, q);
                return sb.ToString();
            }
            int start = i;
            while (i < s.Length && s[i] != ',' && s[i] != '}') i++;
            return s.Substring(start, i - start).Trim();
        }

        static void SkipWs(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        static void Expect(string s, ref int i, char c)
        {
            if (i >= s.Length || s[i] != c) throw new FormatException($"expected '{c}' at {i} in {s}");
            i++;
        }
    }
}
