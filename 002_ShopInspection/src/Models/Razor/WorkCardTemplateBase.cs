/*
 * Gives a preprocessed Razor template the write methods its generated Execute calls, and gathers
 * their output into one string. GenerateString creates the writer, runs Execute and returns the
 * text, and the writer is disposed afterwards. Every write method goes through that writer, so
 * they only work during GenerateString.
 */
using System;
using System.IO;
using System.Net;

namespace ShopInspection.Models.Razor
{
    //Base class of the preprocessed Razor template WorkCardTemplate: writes the generated HTML into a string.
    public abstract class WorkCardTemplateBase
    {
        TextWriter writer;

        public abstract void Execute();

        protected void WriteLiteral(string textToAppend)
        {
            writer.Write(textToAppend);
        }

        //Writes a value HTML encoded.
        protected void Write(object value)
        {
            writer.Write(WebUtility.HtmlEncode(value?.ToString()));
        }

        protected void WriteAttribute(string name, string prefix, string suffix, params Tuple<string, object, bool>[] values)
        {
            WriteLiteral(prefix);
            foreach (var value in values)
            {
                WriteLiteral(value.Item1);
                // Item3 marks a literal part, which is written as it is. Any other value goes
                // through Write and is HTML encoded, e.g. a&b becomes a&amp;b.
                if (value.Item3)
                {
                    WriteLiteral(value.Item2?.ToString());
                }
                else
                {
                    Write(value.Item2);
                }
            }
            WriteLiteral(suffix);
        }

        public string GenerateString()
        {
            using (writer = new StringWriter())
            {
                Execute();
                return writer.ToString();
            }
        }
    }
}
