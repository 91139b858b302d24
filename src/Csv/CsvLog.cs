using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using PelviRen.Json;
using PelviRen.Models;

namespace PelviRen.Csv
{
    /// <summary>
    /// Writes downloaded records as CSV, with the current culture's list separator.
    /// </summary>
    public class CsvLog
    {
        /// <summary>
        /// The record logs go to root/path.
        /// </summary>
        public static string root = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        public static string path = "PelviRen";

        private string separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

        /// <summary>
        /// A name dated to the second, such as "Records_2024-03-15_10-15-30.csv".
        /// </summary>
        public static string Set_FileName(string extension)
        {
            return "Records_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture) + extension;
        }

        /// <summary>
        /// A new log in root/path: a header of the labels, then one line per record as
        /// JsonRecord.getCsvString made it. Returns the file written.
        /// </summary>
        public string Save(List<CsvOrder> order, string[] records)
        {
            string folder = Path.Combine(root, path);
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, Set_FileName(".csv"));
            using (StreamWriter writer = new StreamWriter(file))
            {
                writer.WriteLine(string.Concat(order.Select(o => o.label + separator)));
                foreach (string record in records)
                {
                    writer.WriteLine(record);
                }
            }
            return file;
        }

        /// <summary>
        /// A field that holds the separator or a quote goes in quotes, its quotes doubled.
        /// </summary>
        private string Quote(string field)
        {
            if (field != null && (field.Contains(separator) || field.Contains("\"")))
            {
                return "\"" + field.Replace("\"", "\"\"") + "\"";
            }
            return field;
        }

        /// <summary>
        /// One line per measurement: its header fields, then name, value and unit of each
        /// parameter and of each subresult.
        /// </summary>
        public void ExportRecordsCsv(List<LANTELIN_TestModel> records, string fileName)
        {
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                writer.WriteLine(string.Join(separator, "Record", "Date", "Time", "Customer", "Location", "Object", "System",
                    "Function", "Subfunction", "Result", "Parameters and subresults (name, value, unit)"));
                foreach (LANTELIN_TestModel record in records)
                {
                    List<string> fields = new List<string> { record.RecordNumber, record.Date, record.Time, record.Customer,
                        record.Location, record.Toid, record.System, record.Function, record.SubFunction, record.GlobalResult };
                    foreach (ParameterModel parameter in record.Parameters)
                    {
                        fields.AddRange(new[] { parameter.Name, parameter.Value, parameter.Unit });
                    }
                    foreach (SubResultModel subresult in record.Subresults)
                    {
                        fields.AddRange(new[] { subresult.Name, subresult.Value, subresult.Unit });
                    }
                    writer.WriteLine(string.Join(separator, fields.Select(Quote)));
                }
            }
        }
    }
}
