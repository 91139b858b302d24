/*
 * Keeps serial port settings behind the shared UserSetting.Instance, whose constructor fills in
 * defaults: port number 8, 115200 baud, 8 data bits, no parity, one stop bit, and 1000 ms read and
 * write timeouts.
 */
using System.IO.Ports;

namespace PelviRen.Settings
{
    public class UserSetting
    {
        /// <summary>
        /// Created once when the class is first used; the field is readonly, so a settings object
        /// loaded elsewhere does not replace it.
        /// </summary>
        public static readonly UserSetting Instance = new UserSetting();
        public ComPortSetting ComPortSetting { get; set; }

        public UserSetting()
        {
            ComPortSetting = new ComPortSetting
            {
                PortNo = 8,
                BaudRate = 115200,
                StopBits = StopBits.One,
                DataBits = 8,
                Parity = Parity.None,
                ReadTimeOut = 1000,
                WriteTimeOut = 1000,
            };
        }
    }

    public class ComPortSetting
    {
        public ComPortSetting()
        {
        }

        public int PortNo { get; set; }
        public int BaudRate { get; set; }
        public StopBits StopBits { get; set; }
        public int DataBits { get; set; }
        public Parity Parity { get; set; }
        public int ReadTimeOut { get; set; }
        public int WriteTimeOut { get; set; }
    }
}
