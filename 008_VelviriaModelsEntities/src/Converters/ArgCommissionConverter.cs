/*
 * Converts ArgonCommissions to and from JSON in a nested shape, where Serial travels as "id" and
 * Coin as the "name" inside a "coin" object. Reading maps these two by hand and then lets the
 * serializer fill any other matching members. Writing emits only these two.
 */
using Velviria.Models.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Velviria.Models.Enums.Argon;
using System;

namespace Velviria.Models.Entities.Converters
{
    public class ArgCommissionConverter : JsonConverter<ArgonCommissions>
    {

        public override ArgonCommissions ReadJson(JsonReader reader, Type objectType, ArgonCommissions existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            JObject obj = JObject.Load(reader);
            var entity = (existingValue != null) ? existingValue : new ArgonCommissions();

            if (obj["id"] != null)
            {
                entity.Serial = obj["id"].ToObject<Guid>();
            }

            if (obj["coin"] != null && obj["coin"]["name"] != null)
            {
                var coinName = obj["coin"]["name"].ToString();
                // TryParse is case-sensitive here. A name that matches no ArgonCoins member leaves
                // Coin at its existing or default value rather than failing.
                if (Enum.TryParse(coinName, out ArgonCoins simpleCoin))
                {
                    entity.Coin = simpleCoin;
                }

            }




            // Runs after the manual mapping. Any other JSON property that matches an entity member by
            // name is applied on top.
            var rest = (JObject)obj.DeepClone();
            rest.Remove("id");
            rest.Remove("coin");
            serializer.Populate(rest.CreateReader(), entity);
            return entity;
        }

        public override void WriteJson(JsonWriter writer, ArgonCommissions value, JsonSerializer serializer)
        {
            // Coin.ToString() yields the member name, the same form ReadJson parses, so Serial and
            // Coin survive a round trip while other members are not written.
            JObject obj = new JObject()
            {
                { "id", JToken.FromObject(value.Serial) },
                { "coin", new JObject()
                    {
                        { "name", JToken.FromObject(value.Coin.ToString()) }
                    }
                }
            };

            obj.WriteTo(writer);
        }
    }
}
