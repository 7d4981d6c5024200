using Velviria.Models.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Velviria.Models.Entities.Converters
{
    /// <summary>
    /// Maps ArgonCommissionFill to and from JSON, using "id" as Serial.
    /// </summary>
    public class ArgCommissionFillConverter : JsonConverter<ArgonCommissionFill>
    {

        public override ArgonCommissionFill ReadJson(JsonReader reader, Type objectType, ArgonCommissionFill existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject obj = JObject.Load(reader);
            // Reuses the existing instance when the serializer supplies one.
            var entity = (existingValue != null) ? existingValue : new ArgonCommissionFill();

            if (obj["id"] != null)
            {
                // The value must parse as a Guid, or ToObject throws.
                entity.Serial = obj["id"].ToObject<Guid>();
            }




            // Fills the remaining members from the same object after Serial has been set; "id"
            // is left out, as it is the Serial and not the entity's own Id.
            var rest = (JObject)obj.DeepClone();
            rest.Remove("id");
            serializer.Populate(rest.CreateReader(), entity);
            return entity;
        }

        public override void WriteJson(JsonWriter writer, ArgonCommissionFill value, JsonSerializer serializer)
        {
            // Only Serial is written, under "id".
            JObject obj = new JObject()
            {
                { "id", JToken.FromObject(value.Serial) }
            };

            obj.WriteTo(writer);
        }
    }
}
