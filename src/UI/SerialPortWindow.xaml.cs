/*
 * Lets the user pick a serial port and open or close the connection held in the shared
 * communication singleton, so that other windows work with the same port. After each open or close
 * attempt the window hides itself. A close request is cancelled and turned into hiding, so the
 * same instance, with its selection and button states, can be shown again.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows;
using PelviRen.Communication;

namespace PelviRen.UI
{
    /// <summary>
    /// Interaction logic for SerialPortWindow.xaml
    /// </summary>
    public partial class SerialPortWindow : Window
    {
        public SerialPortWindow()
        {
            InitializeComponent();
            getPorts();
        }

        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            Boolean res;

            // A port that is already open is reused and only the buttons change. The window hides
            // even when opening fails, with the error shown first.
            res = LantelinCommunication.Instance.IsPortOpen();
            if (!res)
                res = LantelinCommunication.Instance.openPort(this.cmbCom.Text);
            if (res)
            {
                this.btnOpen.IsEnabled = false;
                this.btnClose.IsEnabled = true;
            }
            else
            {
                MessageBox.Show("Error opening serial port!");
            }
            this.Hide();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Boolean res;

            res = LantelinCommunication.Instance.closePort();

            if (res)
            {
                this.btnOpen.IsEnabled = true;
                this.btnClose.IsEnabled = false;
            }
            else
            {
                MessageBox.Show("Error on closing serial port!");
            }
            this.Hide();
        }

        private void getPorts()
        {
            string[] ports = LantelinCommunication.scanPorts();
            cmbCom.Items.Clear();
            foreach (string s in ports)
            {
                cmbCom.Items.Add(s);
            }
            // When no ports were found, nothing can be selected, SelectedValue stays null and Open
            // is disabled.
            cmbCom.SelectedIndex = 0;
            if (this.cmbCom.SelectedValue != null)
            {
                this.btnOpen.IsEnabled = true;
            }
            else
            {
                this.btnOpen.IsEnabled = false;
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            this.Visibility = Visibility.Hidden;
        }

        private void btnScan_Port_Click(object sender, RoutedEventArgs e)
        {
            this.getPorts();
        }
    }
}
