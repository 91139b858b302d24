/*
 * Holds an address, a data type, a value and a remark as settable properties, with no logic of its
 * own.
 */
using PelviRen.Formating;
using System;

namespace PelviRen.MTV
{
    public class DataItem
    {
        public string Address { get; set; }
        public Packet.DataType Type { get; set; }
        public string Value { get; set; }
        public string Remark { get; set; }
    }
}
