// Stand-in for LitJson (JsonMapper, JsonAlias): objects to JSON and back over their public fields and
// properties, each [JsonAlias] member under its alias; the work is System.Text.Json's. Objects are written by
// their runtime type, as LitJson does, so a member declared as a base class keeps the derived class's fields.
using System;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonAliasAttribute : Attribute
    {
        readonly string alias;

        public JsonAliasAttribute(string alias)
        {
            this.alias = alias;
        }

        public string Alias
        {
            get { return alias; }
        }
    }

    public class JsonMapper
    {
        static readonly JsonSerializerOptions readOptions = Options(false);
        static readonly JsonSerializerOptions writeOptions = Options(true);

        public static string ToJson(object obj)
        {
            if (obj == null)
            {
                return "null";
            }
            return JsonSerializer.Serialize(obj, obj.GetType(), writeOptions);
        }

        public static T ToObject<T>(string json)
        {
            // Malformed text throws System.Text.Json's JsonException here, while LitJson throws
            // its own LitJson.JsonException, so a handler written for LitJson's exception type
            // does not catch it.
            return JsonSerializer.Deserialize<T>(json, readOptions);
        }

        static JsonSerializerOptions Options(bool writing)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info => UseAliases(info, writing));
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                IncludeFields = true,
                AllowTrailingCommas = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                TypeInfoResolver = resolver
            };
            options.MakeReadOnly();
            return options;
        }

        static void UseAliases(JsonTypeInfo info, bool writing)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            for (int i = 0; i < info.Properties.Count; i++)
            {
                JsonPropertyInfo property = info.Properties[i];
                object[] aliases = property.AttributeProvider == null ? new object[0] : property.AttributeProvider.GetCustomAttributes(typeof(JsonAliasAttribute), true);
                if (aliases.Length > 0)
                {
                    property.Name = ((JsonAliasAttribute)aliases[0]).Alias;
                }
                if (writing && !property.PropertyType.IsValueType && property.PropertyType != typeof(string) && property.PropertyType != typeof(object) && property.Get != null)
                {
                    // Declared as object, the value is written by its runtime type.
                    JsonPropertyInfo byRuntimeType = info.CreateJsonPropertyInfo(typeof(object), property.Name);
                    Func<object, object> get = property.Get;
                    byRuntimeType.Get = get;
                    byRuntimeType.ShouldSerialize = property.ShouldSerialize;
                    byRuntimeType.Order = property.Order;
                    info.Properties[i] = byRuntimeType;
                }
            }
        }
    }
}
