/*
 * Turns objects into indented JSON with Json.NET and writes the text at Info level through two
 * named NLog loggers, one for general objects and one for records. Both methods store the device
 * ID in the NLog configuration variable DeviceId before logging, and they report success as a bool
 * rather than throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using NLog;
using NLog.Common;
using System;

namespace PelviRen.Json
{
    class JsonNetSerializer
    {
        private static Logger loggerJson = LogManager.GetLogger("Json");
        public static bool SerializeObject(Object value, string deviceId)
        {
            try
            {
                LogManager.Configuration.Variables["DeviceId"] = deviceId;

                var json = JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.Indented);
                loggerJson.Info(json);
            }
            catch (Exception error)
            {
                InternalLogger.Error(error, "Error when custom JSON serialization");
                return false;
            }

            return true;
        }

        private static Logger loggerJsonRecords = LogManager.GetLogger("JsonRecords");
        public static bool SerializeRecordsToJson(Object value, string deviceId)
        {
            try
            {
                LogManager.Configuration.Variables["DeviceId"] = deviceId;
                var json = JsonConvert.SerializeObject(value, Newtonsoft.Json.Formatting.Indented);
                loggerJsonRecords.Info(json);

                // The records JSON is checked only after it has been logged, so output that fails
                // validation is still written; each validation error goes to NLog's internal
                // logger, and the method returns false.
                JsonSchemaValidator validator = new JsonSchemaValidator(json);
                ValidateResponse response = validator.Validate();

                if (!response.Valid)
                {
                    foreach (ValidationError item in response.Errors)
                    {
                        InternalLogger.Error(item.Message, "Error with JSON records serialization");
                    }
                    return false;
                }
            }
            catch (Exception error)
            {
                InternalLogger.Error(error, "Error with JSON records serialization");
                return false;
            }

            return true;
        }
    }
}
