/*
 * Checks a JSON text against a JSON Schema read from a file, using Newtonsoft.Json.Schema. The
 * constructor loads the schema and stores both texts in a ValidateRequest. Validate parses them
 * and returns whether the JSON conforms, together with every validation error found.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;

namespace PelviRen.Json
{
    class JsonSchemaValidator
    {

        bool loadedOK = false;
        ValidateRequest request;

        /// <summary>
        /// A relative path, resolved against the process's current working directory.
        /// </summary>
        string schemaJsonFilePath = "Data_records\\jsonRecord.schema.json";

        string myschemaJson = "";

        public JsonSchemaValidator(string json)
        {
            request  = new ValidateRequest();
            // loadedOK records whether the schema file existed; if it did not, myschemaJson stays
            // empty.
            loadedOK = Load_Json(schemaJsonFilePath);
            request.Schema = myschemaJson;
            request.Json = json;
        }

        private bool Load_Json(string jsonPath)
        {
            if (!File.Exists(jsonPath))
            {
                return false;
            }
            // Read text from file
            StreamReader str = new StreamReader(jsonPath);
            string json = str.ReadToEnd();
            str.Close();
            
            myschemaJson = json;
            return true;
        }

        public ValidateResponse Validate()
        {
            JSchema schema = JSchema.Parse(request.Schema);
            // JToken.Parse throws on malformed JSON instead of reporting it through the error
            // list.
            JToken json = JToken.Parse(request.Json);

            bool valid = json.IsValid(schema, out IList<ValidationError> errors);

            return new ValidateResponse { Valid = valid, Errors = errors };
        }
    }

    public class ValidateRequest
    {
        public string Json { get; set; }
        public string Schema { get; set; }
    }

    public class ValidateResponse
    {
        public bool Valid { get; set; }
        public IList<ValidationError> Errors { get; set; }
    }
}
