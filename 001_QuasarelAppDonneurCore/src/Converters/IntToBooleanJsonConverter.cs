/*
 * Json.NET converter for booleans that reads true only when the token's text is "1" and writes
 * booleans back as the number 1 or 0.
 */
using System;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Converters
{
    public class IntToBooleanJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(bool);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Any other value, including "0", "2" or the JSON literal true, whose text is "True",
            // reads as false.
            var isTrueString = reader.Value.ToString();
            return isTrueString == "1";
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue((bool)value ? 1 : 0);
        }
    }
}
