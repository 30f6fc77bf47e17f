using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows.Controls;

namespace PelveNex
{
    /// <summary>
    /// Chooses the serial port the copter is on (57600 baud, 8N1). While the port is open a
    /// receive thread cuts the incoming bytes into frames after each '\r' and hands each one on.
    /// </summary>
    public class SerialPortCtrl : UserControl
    {
        public delegate void frameReceivedEventHandler(byte[] frame);
        public event frameReceivedEventHandler frameReceived;

        public SerialPort Port = new SerialPort("COM1", 57600, Parity.None, 8, StopBits.One);
        private ComboBox cbPorts = new ComboBox();

        public SerialPortCtrl()
        {
            cbPorts.ItemsSource = SerialPort.GetPortNames();
            cbPorts.SelectedIndex = 0;
            // The list is read again each time it opens, so a port plugged in later shows up.
            cbPorts.DropDownOpened += (s, e) => cbPorts.ItemsSource = SerialPort.GetPortNames();
            Content = cbPorts;
        }

        public void Open()
        {
            Port.PortName = (string)cbPorts.SelectedItem;
            Port.Open();
            new Thread(_receive) { IsBackground = true }.Start();
        }

        public void Close()
        {
            Port.Close();
        }

        private void _receive()
        {
            List<byte> frame = new List<byte>();
            byte[] buffer = new byte[256];
            try
            {
                while (Port.IsOpen)
                {
                    int n = Port.Read(buffer, 0, buffer.Length);
                    for (int i = 0; i < n; i++)
                    {
                        frame.Add(buffer[i]);
                        if (buffer[i] == '\r')
                        {
                            if (frameReceived != null)
                                frameReceived(frame.ToArray());
                            frame.Clear();
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Closing the port ends the pending Read with an exception, which ends this thread.
            }
        }
    }
}
