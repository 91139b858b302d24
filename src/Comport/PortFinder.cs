using System;
using System.Collections.Generic;
using System.Management;
using System.Text.RegularExpressions;

namespace PelviRen.Comport
{
    /// <summary>
    /// Finds the serial ports of one kind of USB adapter through WMI.
    /// </summary>
    public class PortFinder
    {
        private readonly string name;

        /// <param name="name">A word of the adapter's description or maker, such as "Ftdi".</param>
        public PortFinder(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The COM port names, such as "COM3", of the serial devices whose description or maker
        /// names the adapter, compared without regard to case.
        /// </summary>
        public List<string> GetPortCandidates()
        {
            List<string> ports = new List<string>();
            // Devices of the Ports class (COM and LPT) name their port in the caption, e.g.
            // "USB Serial Port (COM3)".
            string query = "SELECT Caption, Description, Manufacturer FROM Win32_PnPEntity WHERE ClassGuid = '{4d36e978-e325-11ce-bfc1-08002be10318}'";
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(query))
            {
                foreach (ManagementBaseObject device in searcher.Get())
                {
                    string caption = device["Caption"] as string ?? "";
                    string text = caption + " " + device["Description"] + " " + device["Manufacturer"];
                    Match port = Regex.Match(caption, @"\((COM\d+)\)");
                    if (port.Success && text.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        ports.Add(port.Groups[1].Value);
                    }
                }
            }
            return ports;
        }
    }
}
