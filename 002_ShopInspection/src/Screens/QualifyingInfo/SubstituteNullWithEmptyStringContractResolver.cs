/*
 * A Json.NET contract resolver that wraps the value provider of each string-typed property, so
 * that a null string is read out as "" when serializing. Values being set during deserialization
 * are passed through unchanged.
 */
using System;
using System.Reflection;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ShopInspection.QualifyingInfo
{
    public sealed class SubstituteNullWithEmptyStringContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty jsonProperty = base.CreateProperty(member, memberSerialization);

            // Non-string properties keep the default provider.
            if (jsonProperty.PropertyType == typeof(string))
                jsonProperty.ValueProvider = new NullToEmptyStringValueProvider(jsonProperty.ValueProvider);

            return jsonProperty;
        }

        sealed class NullToEmptyStringValueProvider : IValueProvider
        {
            readonly IValueProvider Provider;

            public NullToEmptyStringValueProvider(IValueProvider provider)
            {
                if (provider == null)
                    throw new ArgumentNullException("provider");

                Provider = provider;
            }

            public object GetValue(object target)
            {
                // Only the read path substitutes ""; the underlying object itself still holds
                // null.
                return Provider.GetValue(target) ?? "";
            }

            public void SetValue(object target, object value)
            {
                Provider.SetValue(target, value);
            }
        }
    }
}
