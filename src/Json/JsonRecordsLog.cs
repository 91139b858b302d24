/*
 * Holds a session log as JSON-ready objects: instrument serial, session ID, file version and a
 * list of Measurement objects, each with header text and TestStep entries. The constructors create
 * empty lists so callers can add items at once.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelviRen.Json
{
    public class JsonRecordsLog
    {
        public string file_version { get; set; }

        public string instrument_sn { get; set; }

        public string session_id { get; set; }

        public List<Measurement> measuerements { get; set; }

        string jsonfileVersion = "1.00";

        public JsonRecordsLog()
        {
            measuerements = new List<Measurement>();
        }

        public void setUpHeader(string instrument_sn, string session_id)
        {
            // Both the serialized file_version and the private field are set to the fixed text
            // "1.00".
            file_version = jsonfileVersion = "1.00";
            this.instrument_sn = instrument_sn;
            this.session_id = session_id;
        }

    }

    public class Measurement
    {
        public string record_num { get; set; }
        public string date { get; set; }
        public string overall_result { get; set; }
        public string device_class { get; set; }
        public List<TestStep> test_steps { get; set; }

        public Measurement()
        {
            test_steps = new List<TestStep>();
        }
    }

    public class TestStep
    {
        public string name { get; set; }
        public string value { get; set; }
        public string unit { get; set; }
        public string param { get; set; }
        public string limit { get; set; }
        public string result { get; set; }

        public TestStep()
        {
            // Every field starts as NOT_USED, so anything left unset is exported as that text
            // rather than null. Because of this, getJsonMeasurement keeps steps whose structure
            // has no result section.
            this.name = "NOT_USED";
            this.value = "NOT_USED";
            this.unit = "NOT_USED";
            this.param = "NOT_USED";
            this.limit = "NOT_USED";
            this.result = "NOT_USED";
        }


    }
}
