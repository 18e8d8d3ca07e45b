// Stand-in for the MiniJSON that ships with the Prime31 plug-ins: real JSON to and from Hashtable (objects),
// ArrayList (arrays), double (numbers), string, bool and null. Parsing is System.Text.Json's.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class MiniJSON
{
    // Answers null when the text is not JSON.
    public static object jsonDecode(string json)
    {
        if (json == null)
        {
            return null;
        }
        try
        {
            // JsonDocument stops at a nesting depth of 64 by default, so deeper text fails to
            // parse and answers null here, while MiniJSON's own recursive parser has no such
            // limit.
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                return Convert(document.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
        catch (FormatException)
        {
            return null;
        }
    }

    // Answers null when the value holds something JSON cannot say (a NaN or an infinite number).
    public static string jsonEncode(object json)
    {
        StringBuilder builder = new StringBuilder();
        return Write(json, builder) ? builder.ToString() : null;
    }

    static object Convert(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    table[property.Name] = Convert(property.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    list.Add(Convert(item));
                }
                return list;
            case JsonValueKind.String:
                return element.GetString();
            case JsonValueKind.Number:
                return element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    static bool Write(object value, StringBuilder builder)
    {
        if (value == null)
        {
            builder.Append("null");
        }
        else if (value is string || value is char)
        {
            WriteString(value.ToString(), builder);
        }
        else if (value is bool)
        {
            builder.Append((bool)value ? "true" : "false");
        }
        else if (value is IDictionary)
        {
            builder.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                WriteString(entry.Key.ToString(), builder);
                builder.Append(':');
                if (!Write(entry.Value, builder))
                {
                    return false;
                }
            }
            builder.Append('}');
        }
        else if (value is IEnumerable)
        {
            builder.Append('[');
            bool first = true;
            foreach (object item in (IEnumerable)value)
            {
                if (!first)
                {
                    builder.Append(',');
                }
                first = false;
                if (!Write(item, builder))
                {
                    return false;
                }
            }
            builder.Append(']');
        }
        else if (value is double || value is float)
        {
            double number = System.Convert.ToDouble(value);
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                return false;
            }
            builder.Append(value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : number.ToString("R", CultureInfo.InvariantCulture));
        }
        else if (value is IConvertible && value.GetType().IsPrimitive || value is decimal)
        {
            builder.Append(((IConvertible)value).ToString(CultureInfo.InvariantCulture));
        }
        else
        {
            WriteString(value.ToString(), builder);
        }
        return true;
    }

    static void WriteString(string text, StringBuilder builder)
    {
        builder.Append('"');
        foreach (char c in text)
        {
            switch (c)
            {
                case '"': builder.Append("\\\""); break;
                case '\\': builder.Append("\\\\"); break;
                case '\b': builder.Append("\\b"); break;
                case '\f': builder.Append("\\f"); break;
                case '\n': builder.Append("\\n"); break;
                case '\r': builder.Append("\\r"); break;
                case '\t': builder.Append("\\t"); break;
                default:
                    if (c < ' ' || c > '~')
                    {
                        builder.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        builder.Append(c);
                    }
                    break;
            }
        }
        builder.Append('"');
    }
}

public static class MiniJsonExtensions
{
    public static Hashtable hashtableFromJson(this string json)
    {
        return MiniJSON.jsonDecode(json) as Hashtable;
    }
}
