using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SelleLio.Models
{
    /// <summary>
    /// Reads a script whose declared type is an abstract base (OpioidScriptModel,
    /// UnsignedScriptModel) as the concrete class its Type names, so that a mixed list keeps each
    /// item's own kind. A concrete declared type is read as itself. Writing is left to the
    /// serializer, which writes the object's own properties, Type included.
    /// </summary>
    public class ScriptKindConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(OpioidScriptModel).IsAssignableFrom(objectType)
                || typeof(UnsignedScriptModel).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var json = JObject.Load(reader);
            var concreteType = objectType.IsAbstract ? KindOf(objectType, ReadType(json)) : objectType;

            // Populate fills the members without going through a converter again, so the
            // attribute on the base class does not recurse.
            var script = Activator.CreateInstance(concreteType);
            using (var jsonReader = json.CreateReader())
            {
                serializer.Populate(jsonReader, script);
            }

            return script;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Accepts the enum name in any case ("Methadone", "methadone") or its number.
        /// </summary>
        private static ScriptDrugType ReadType(JObject json)
        {
            var token = json.GetValue(nameof(ScriptModel.Type), StringComparison.OrdinalIgnoreCase);

            if (token != null && token.Type == JTokenType.Integer)
            {
                return (ScriptDrugType)token.Value<int>();
            }

            if (token != null && token.Type == JTokenType.String
                && Enum.TryParse(token.Value<string>(), true, out ScriptDrugType type))
            {
                return type;
            }

            throw new JsonSerializationException($"A script has no known Type: {token}");
        }

        private static Type KindOf(Type baseType, ScriptDrugType type)
        {
            var kind = typeof(OpioidScriptModel).IsAssignableFrom(baseType) ? OpioidKind(type) : UnsignedKind(type);

            if (kind == null || !baseType.IsAssignableFrom(kind))
            {
                throw new JsonSerializationException($"A {type} script cannot be read as {baseType.Name}.");
            }

            return kind;
        }

        private static Type OpioidKind(ScriptDrugType type)
        {
            switch (type)
            {
                case ScriptDrugType.Methadone: return typeof(MethadoneScriptModel);
                case ScriptDrugType.Suboxone: return typeof(SuboxoneScriptModel);
                default: return null;
            }
        }

        /// <summary>
        /// Comment-based and medication-based general scripts are both UnsignedGeneralScriptModel.
        /// </summary>
        private static Type UnsignedKind(ScriptDrugType type)
        {
            switch (type)
            {
                case ScriptDrugType.Methadone: return typeof(UnsignedMethadoneScriptModel);
                case ScriptDrugType.Suboxone: return typeof(UnsignedSuboxoneScriptModel);
                case ScriptDrugType.General: return typeof(UnsignedGeneralScriptModel);
                case ScriptDrugType.Cannabinoid: return typeof(UnsignedCannabinoidScriptModel);
                default: return null;
            }
        }
    }
}
