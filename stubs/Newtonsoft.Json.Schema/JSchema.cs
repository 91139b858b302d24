// Stand-in for Json.NET Schema's JSchema, JToken.IsValid and ValidationError (Json.NET Schema is
// served only under AGPL or a paid licence). It holds only what PelviRen calls; NJsonSchema reads
// the schema and does the validation.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Schema
{
    /// <summary>
    /// A parsed JSON schema.
    /// </summary>
    public class JSchema
    {
        internal NJsonSchema.JsonSchema Schema { get; private set; }

        /// <summary>
        /// Parses the schema text; malformed text throws.
        /// </summary>
        public static JSchema Parse(string json)
        {
            return new JSchema { Schema = NJsonSchema.JsonSchema.FromJsonAsync(json).GetAwaiter().GetResult() };
        }
    }

    /// <summary>
    /// One way in which a JSON document breaks its schema.
    /// </summary>
    public class ValidationError
    {
        public string Message { get; internal set; }
    }

    public static class SchemaExtensions
    {
        /// <summary>
        /// True when the token satisfies the schema; errors lists every rule it breaks.
        /// </summary>
        public static bool IsValid(this JToken source, JSchema schema, out IList<ValidationError> errors)
        {
            errors = schema.Schema.Validate(source)
                .Select(e => new ValidationError { Message = e.Kind + " at " + e.Path })
                .ToList();
            return errors.Count == 0;
        }
    }
}
