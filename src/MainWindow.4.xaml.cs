/*
 * Drives a serial link to a flight controller and the window around it. Each request is built by
 * FlightControllerMessage.CreateMessage and written straight to serialPortCtrl's base stream, and
 * replies are awaited by resetting shared fields such as _iWPCount, _bGetWPCount and _iWPIndex and
 * polling them with short sleeps until they change or a timeout runs out. Waypoint upload first
 * clears the copter's list and then sends each dtWaypoints row, waiting for a count back before
 * the next. Download asks for index 1 to learn the count, then fetches each index and centers the
 * map on the first row. The file also covers OSD paging and text output, sound playback guarded by
 * a monitor, and two stored sets of UI scale slider values, one for full screen and one for normal
 * window state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GMap.NET;
using GMap.NET.MapProviders;
using System.Media;
using MediaPlayer;
using System.Data;
using System.Windows.Media;
using System.IO;
using System.Globalization;
using System.Windows.Documents;

namespace PelveNex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private void _readCont(bool b)
        {
            // The flag is stored before anything is sent, so it already holds the new state while
            // the requests below go out.
            bReadContinously = b;  // switch on/off

            // When switching on, one autorefresh request is sent for each enabled stream, with a
            // 10 ms pause between serial writes.
            if (bReadContinously)
            {
                if (_debugDataAutorefresh)
                {
                    _readDebugData(true);
                    System.Threading.Thread.Sleep(10);
                }
                if (_blctrlDataAutorefresh)
                {
                    _readBLCtrl(true);
                    System.Threading.Thread.Sleep(10);
                }
                // Navigation data is only requested when _iCtrlAct equals 2; the request itself
                // goes to address 2.
                if (_navCtrlDataAutorefresh && _iCtrlAct == 2)
                {
                    _readNavData(true);
                    System.Threading.Thread.Sleep(10);
                }
                if (_OSDAutorefresh)
                {
                    _OSDMenueAutoRefresh();
                    System.Threading.Thread.Sleep(10);
                }
                // Dispatcher.Invoke runs the icon change synchronously on the UI thread, so this
                // method can also be called from a worker thread.
                this.Dispatcher.Invoke(() => imageConn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Data_G.png", UriKind.Relative)));
            }
            else
            {
                this.Dispatcher.Invoke(() => imageConn.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Data_W.png", UriKind.Relative)));
                // Turning reading off also clears the connection error flag.
                _bConnErr = false;
            }
            // The life counter is reset whichever way the switch went.
            _iLifeCounter = 0;
        }

        private void _getVersion()
        {
            // Version request 'v' to address 0 with no data; the overload below adds one data
            // byte.
            _sendControllerMessage('v', 0);
        }
        private void _getVersion(byte ctrl)
        {
            _sendControllerMessage('v', 0, ctrl);
        }

        private void _switchToNC()
        {
            if (serialPortCtrl.Port.IsOpen)
            {
                Stream port = serialPortCtrl.Port.BaseStream;
                // These five raw bytes are written as they are, not wrapped by CreateMessage like
                // the other requests.
                byte[] _sendMsg = new byte[5] { 0x1b, 0x1b, 0x55, 0xAA, 0x00 };
                port.Write(_sendMsg, 0, _sendMsg.Length);
                // The 100 ms pauses space out the switch, the version request and the license
                // request on the link.
                System.Threading.Thread.Sleep(100);
                _getVersion();
                System.Threading.Thread.Sleep(100);
                _getLic();
            }
            else
                Log(LogMsgType.Error, "NOT CONNECTED!");
        }
        private void _switchToFC()
        {
            // Sends 'u' to address 2 with data byte 0x00, then asks for the version after a 100 ms
            // pause.
            _sendControllerMessage('u', 2, 0x00);
            System.Threading.Thread.Sleep(100);
            _getVersion();
            System.Threading.Thread.Sleep(100);
        }

        private void _resetCtrl()
        {
            _sendControllerMessage('R', 1);
        }


        private void _readDebugData(bool auto)
        {
            // Autorefresh sends the configured interval; a one-off read sends 0 in its place.
            byte interval = auto ? debugInterval : (byte)0;
            _sendControllerMessage('d', 0, interval);
        }

        private void _readBLCtrl(bool auto)
        {
            byte interval = auto ? blctrlInterval : (byte)0;
            _sendControllerMessage('k', 0, interval);
        }

        private void _readNavData(bool auto)
        {
            byte interval = auto ? navctrlInterval : (byte)0;
            // Navigation data goes to address 2 with three data bytes: the interval, then 4 and 0.
            _sendControllerMessage('o', 2, interval, 4, 0);
        }
        private void _getLic()
        {

            if (serialPortCtrl.Port.IsOpen)
            {
                Stream port = serialPortCtrl.Port.BaseStream;
                // Builds message 'm' for address 2 with the single data byte 1.
                byte[] _sendMsg = FlightControllerMessage.CreateMessage('m', 2, new byte[] { 1 });
                port.Write(_sendMsg, 0, _sendMsg.Length);
            }
            else
                Log(LogMsgType.Error, "NOT CONNECTED!");
        }
        /// <summary>
        /// Shared send helper: when the port is closed it only logs and sends nothing. The Write
        /// has no exception handling here, so a write failure reaches the caller.
        /// </summary>
        private void _sendControllerMessage(char cmd, byte addr, params byte[] data)
        {
            if (serialPortCtrl.Port.IsOpen)
            {
                Stream port = serialPortCtrl.Port.BaseStream;
                byte[] _sendMsg = FlightControllerMessage.CreateMessage(cmd, addr, data);
                port.Write(_sendMsg, 0, _sendMsg.Length);
            }
            else
                Log(LogMsgType.Error, "NOT CONNECTED!");
        }
        private void _readNCError()
        {
            _sendControllerMessage('e', 2);
        }

        private void _getpWP(int index)
        {
            if (serialPortCtrl.Port.IsOpen)
            {
                Stream port = serialPortCtrl.Port.BaseStream;
                // The index is cast to byte, so values above 255 wrap (256 becomes 0).
                byte[] _sendMsg = FlightControllerMessage.CreateMessage('x', 2, new byte[] { (byte)index });
                port.Write(_sendMsg, 0, _sendMsg.Length);
            }
            else
                Log(LogMsgType.Error, "NOT CONNECTED!");

        }

        private void _getWP()
        {
            // --- Get Waypoints, first get count ---
            int iTimeOut = 0;
            // Set before the request so the wait loop below can tell when the count reply has
            // arrived and cleared it.
            _bGetWPCount = true;

            _getpWP(1);

            // --- Wait for answer ---
            while (_bGetWPCount & iTimeOut < _iWPTimeout * 5)
            {
                System.Threading.Thread.Sleep(10);
                iTimeOut++;
            }

            // The list is fetched only when the flag was cleared in time and a positive count came
            // back; on timeout nothing more is requested.
            if (_iWPCount > 0 & !(_bGetWPCount))
                _getWPList();

        }

        /// <summary>
        /// Requests indices 1 to _iWPCount one at a time and waits for _iWPIndex to match each,
        /// then centers the map on the first waypoint.
        /// </summary>
        private void _getWPList()
        {
            int iTimeOut = 0;
            _bGetWP = true;
            for (int j = 0; j < _iWPCount; j++)
            {
                _getpWP(j + 1);
                iTimeOut = 0;
                // Waits use 1 ms sleeps, so each waypoint gets a shorter wait than the count
                // request; on timeout the loop moves to the next index without logging.
                while (!(_iWPIndex == j + 1) & iTimeOut < _iWPTimeout * 5)
                {
                    System.Threading.Thread.Sleep(1);
                    iTimeOut++;
                }
            }
            // *** set map *** 
            this.Dispatcher.Invoke(() =>
                    {
                        // Reads row 0, column 3 as latitude and column 4 as longitude, so
                        // dtWaypoints needs at least one row and both columns must hold double
                        // values.
                        MainMap.Position = new PointLatLng((double)dtWaypoints.Rows[0][3], (double)dtWaypoints.Rows[0][4]);
                        MainMap.Zoom = 19;
                    });
        }


        private void clearCopterWPList()
        {
            _clearCopterWPList();
        }

        /// <summary>
        /// Clears the copter's list by sending an all-zero 30-byte 'w' payload to address 2, then
        /// waits for a new count. Returns true if a count of zero or more came back in time.
        /// </summary>
        private Boolean _clearCopterWPList()
        {
            int iTimeOut = 0;
            if (serialPortCtrl.Port.IsOpen)
            {
                byte[] _sendWayPointMessage = new byte[30];
                for (int i = 0; i < 30; i++)
                    _sendWayPointMessage[i] = 0x00;
                Stream port = serialPortCtrl.Port.BaseStream;
                byte[] _sendMsg = FlightControllerMessage.CreateMessage('w', 2, _sendWayPointMessage);

                port.Write(_sendMsg, 0, _sendMsg.Length);
                // -1 marks "no reply yet"; any count received replaces it and ends the wait.
                _iWPCount = -1;
                // This wait is _iWPTimeout rounds of 10 ms, a fifth of the per-waypoint wait in
                // _sendWPList.
                while (_iWPCount == -1 & iTimeOut < _iWPTimeout)
                {
                    System.Threading.Thread.Sleep(10);
                    iTimeOut++;
                }
                // The label shows -1 when the wait timed out.
                this.Dispatcher.Invoke(() => lblWPCount.Content = _iWPCount.ToString());
                if (_iWPCount > -1)
                    return true;
                else
                    Log(LogMsgType.Error, "Timeout while sending list!");
            }
            else
                Log(LogMsgType.Error, "NOT CONNECTED!");
            return false;

        }

        private void _sendWPList()
        {
            _sendWPList(0);
        }
        /// <summary>
        /// Uploads rows from iStart to the end of dtWaypoints. Nothing is sent if the clear step
        /// fails, which already logs its own error.
        /// </summary>
        private void _sendWPList(int iStart)
        {
            int iTimeOut = 0; ;

            if (serialPortCtrl.Port.IsOpen)
            {
                if (_clearCopterWPList())
                {
                    bool bErr = false;
                    int j = 1;
                    for (int i = iStart; i < dtWaypoints.Rows.Count; i++)
                    {
                        // With iStart 0, j is forced to -1 on every pass, so each row keeps its
                        // own index and name. With iStart above 0, rows are renumbered from 1; for
                        // example iStart 3 sends rows 3, 4 and 5 as indices 1, 2 and 3.
                        j = iStart > 0 ? j : -1;
                        _sendWayPoint(dtWaypoints.Rows[i], j, 'w', false);
                        // --- Wait for answer ---
                        _iWPCount = -1;
                        iTimeOut = 0;
                        while ((_iWPCount == -1 & (iTimeOut < _iWPTimeout * 5)))
                        {
                            System.Threading.Thread.Sleep(10);
                            iTimeOut++;
                        }
                        // The upload stops at the first timeout, and bErr suppresses the success
                        // message.
                        if (_iWPCount == -1)
                        {
                            Log(LogMsgType.Error, "Timeout while sending list!");
                            bErr = true;
                            break;
                        }
                        else
                            this.Dispatcher.Invoke(() => lblWPCount.Content = _iWPCount.ToString());
                        j++;
                    }
                    if (!bErr)
                        Log(LogMsgType.Normal, (dtWaypoints.Rows.Count - iStart).ToString() + " WP sent to Copter");
                }
            }
            else
                Log(LogMsgType.Error, "NOT CONNECTED!");
        }

        /// <summary>
        /// Packs one dtWaypoints row into a 30-byte payload and sends it with the given command to
        /// address 2. Returns false without logging when the port is closed; byte 29 always stays
        /// zero.
        /// </summary>
        private Boolean _sendWayPoint(DataRow dr, int index, Char command, bool bSim)
        {
            if (serialPortCtrl.Port.IsOpen)
            {
                byte[] _sendWayPointMessage = new byte[30];
                for (int i = 0; i < 30; i++)
                    _sendWayPointMessage[i] = 0x00;
                Stream port = serialPortCtrl.Port.BaseStream;

                string strTmp;

                NumberFormatInfo nfi = new NumberFormatInfo();
                nfi.NumberDecimalSeparator = ".";

                // Commas become dots and the parse uses '.', so both "48,1" and "48.1" read as
                // 48.1.
                double db = Convert.ToDouble(dr[4].ToString().Replace(",", "."), nfi);
                // Scaled by 10^7 and truncated to int; for example 12.3456789 gives 123456789
                // (0x075BCD15), stored little-endian in bytes 0 to 3 as 15 CD 5B 07.
                int db32 = (int)(db * Math.Pow(10, 7));

                // Masking each byte after the arithmetic shift yields the two's-complement bytes,
                // so negative coordinates are packed correctly.
                _sendWayPointMessage[0] = (byte)(db32 & 0xFF);
                db32 >>= 8;
                _sendWayPointMessage[1] = (byte)(db32 & 0xFF);
                db32 >>= 8;
                _sendWayPointMessage[2] = (byte)(db32 & 0xFF);
                db32 >>= 8;
                _sendWayPointMessage[3] = (byte)(db32 & 0xFF);

                // Column 3 is packed the same way into bytes 4 to 7, after column 4.
                db = Convert.ToDouble(dr[3].ToString().Replace(",", "."), nfi);
                db32 = (int)(db * Math.Pow(10, 7));

                _sendWayPointMessage[4] = (byte)(db32 & 0xFF);
                db32 >>= 8;
                _sendWayPointMessage[5] = (byte)(db32 & 0xFF);
                db32 >>= 8;
                _sendWayPointMessage[6] = (byte)(db32 & 0xFF);
                db32 >>= 8;
                _sendWayPointMessage[7] = (byte)(db32 & 0xFF);

                strTmp = dr[5].ToString();
                if (strTmp.Contains(","))
                    strTmp = strTmp.Replace(",", ".");

                db = Convert.ToDouble(dr[5].ToString().Replace(",", "."), nfi);
                // Column 5 is scaled by 10 and truncated, so 12.34 becomes 123, stored in bytes 8
                // to 11.
                db32 = (int)(db * 10);

                _sendWayPointMessage[8] = (byte)(db32 & 0xFF);
                db32 >>= 8;
                _sendWayPointMessage[9] = (byte)(db32 & 0xFF);
                db32 >>= 8;
                _sendWayPointMessage[10] = (byte)(db32 & 0xFF);
                db32 >>= 8;
                _sendWayPointMessage[11] = (byte)(db32 & 0xFF);

                // Byte 12 is 0x03 when bSim is set and 0x01 otherwise.
                if (bSim)
                    _sendWayPointMessage[12] = (0x03);
                else
                    _sendWayPointMessage[12] = (0x01);

                // Column 6 goes through Int16, so it must fit -32768 to 32767; its low and high
                // bytes go into 13 and 14.
                db32 = Convert.ToInt16(dr[6]);
                _sendWayPointMessage[13] = (byte)(db32 & 0xFF);
                db32 >>= 8;
                _sendWayPointMessage[14] = (byte)(db32 & 0xFF);

                // Convert.ToByte throws OverflowException for column values outside 0 to 255.
                _sendWayPointMessage[15] = Convert.ToByte(dr[9]);
                _sendWayPointMessage[16] = Convert.ToByte(dr[10]);
                _sendWayPointMessage[17] = Convert.ToByte(dr[13]);

                // An index of 0 or more is used as given; -1 falls back to the row's own index in
                // column 0.
                _sendWayPointMessage[18] = index > -1 ? (byte)index : Convert.ToByte((int)dr[0]);
                _sendWayPointMessage[19] = Convert.ToByte(dr[1]);
                _sendWayPointMessage[20] = Convert.ToByte(dr[14]);
                _sendWayPointMessage[21] = Convert.ToByte(dr[8]);
                _sendWayPointMessage[22] = Convert.ToByte(dr[7]);
                _sendWayPointMessage[23] = (byte)Convert.ToInt16(dr[12]);
                // For index above 0 the name becomes its first character plus the index, such as
                // "P" and 12 giving "P12". This needs a non-empty name in column 2.
                string strWPName = index > 0 ? ((String)dr[2]).Substring(0, 1) + index.ToString() : (String)dr[2];
                byte[] _bytesWPNamen = System.Text.Encoding.ASCII.GetBytes(strWPName);
                // Only the first four ASCII bytes of the name are sent, with zeros padding shorter
                // names; "P12" gives 'P', '1', '2', 0.
                _sendWayPointMessage[24] = _bytesWPNamen.Length > 0 ? _bytesWPNamen[0] : (byte)0x00;
                _sendWayPointMessage[25] = _bytesWPNamen.Length > 1 ? _bytesWPNamen[1] : (byte)0x00;
                _sendWayPointMessage[26] = _bytesWPNamen.Length > 2 ? _bytesWPNamen[2] : (byte)0x00;
                _sendWayPointMessage[27] = _bytesWPNamen.Length > 3 ? _bytesWPNamen[3] : (byte)0x00;
                _sendWayPointMessage[28] = Convert.ToByte(dr[11]);

                byte[] msg = FlightControllerMessage.CreateMessage(command, 2, _sendWayPointMessage);
                port.Write(msg, 0, msg.Length);
                return true;
            }
            else
                return false;

        }

        private void _OSDMenue(int iMenue)
        {
            if (serialPortCtrl.Port.IsOpen)
            {
                // A page number above iOSDMax wraps to page 0 before it is sent as 'l' to address
                // 0.
                if (iMenue > iOSDMax) iMenue = 0;

                Stream port = serialPortCtrl.Port.BaseStream;
                byte[] _sendMsg = FlightControllerMessage.CreateMessage('l', 0, new byte[] { (byte)iMenue });
                port.Write(_sendMsg, 0, _sendMsg.Length);
            }
            else
                Log(LogMsgType.Error, "NOT CONNECTED!");
        }
        private void _OSDMenueAutoRefresh()
        {
            // Sends 'h' to address 0 with 0xDF and the OSD interval; 0xDF equals ~0x20, so this is
            // the same as calling the overload below with key 0x20.
            _sendControllerMessage('h', 0, 0xdf, OSDInterval);

        }
        private void _OSDMenueAutoRefresh(byte key)
        {
            // The key is sent bitwise inverted; key 8 goes out as 0xF7 and key 4 as 0xFB.
            _sendControllerMessage('h', 0, (byte)~key, OSDInterval);
        }

        private void _initOSDCB()
        {
            // While set, cbOSD_DropDownClosing sends no page request, so refilling the combo box
            // doesn't change the OSD page.
            _bCBInit = true;
            // With no known maximum yet, page 0 is requested first, with a 10 ms pause before
            // filling.
            if (iOSDMax == 0)
            {
                _OSDMenue(0);
                System.Threading.Thread.Sleep(10);
            }
            // --- Flush-Items ---
            this.Dispatcher.Invoke(() => cbOSD.Items.Clear());

            // --- fill entries ---
            for (int i = 0; i <= iOSDMax; i++)
            {
                // The lambda captures the loop variable, but Invoke runs synchronously, so each
                // Add sees the current value of i.
                this.Dispatcher.Invoke(() => cbOSD.Items.Add(i));
            }
            // --- select current page ---
            this.Dispatcher.Invoke(() => cbOSD.SelectedItem = iOSDPage);
            _bCBInit = false;
        }

        private void btnOSDForward_Click(object sender, RoutedEventArgs e)
        {
            iOSDPage++;
            // Paging forward past iOSDMax wraps to page 0.
            if (iOSDPage > iOSDMax)
                iOSDPage = 0;
            _OSDMenue(iOSDPage);
        }

        private void btnOSDBackward_Click(object sender, RoutedEventArgs e)
        {
            iOSDPage--;
            // Paging back below 0 wraps to the last page, iOSDMax.
            if (iOSDPage < 0)
                iOSDPage = iOSDMax;
            _OSDMenue(iOSDPage);
        }

        private void btnOSDLeave_Click(object sender, RoutedEventArgs e)
        {
            _OSDMenueAutoRefresh(8);
        }

        private void btnOSDEnter_Click(object sender, RoutedEventArgs e)
        {
            _OSDMenueAutoRefresh(4);
        }

        /// <summary>
        /// SelectedIndex is used as the page number, which holds because items are added as 0 to
        /// iOSDMax in order.
        /// </summary>
        private void cbOSD_DropDownClosing(object sender, EventArgs e)
        {
            if (!_bCBInit && cbOSD.SelectedIndex > -1)
                _OSDMenue(cbOSD.SelectedIndex);
        }

        /// <summary>
        /// Appends msg to the OSD box on the UI thread, colored by LogMsgTypeColor indexed with the
        /// enum value; bNew clears the box first.
        /// </summary>
        private void OSD(LogMsgType msgtype, string msg, bool bNew)
        {
            this.Dispatcher.Invoke(() =>
                    {
                        if (bNew)
                        {
                            this.rtfOSD.SelectAll();
                            this.rtfOSD.Selection.Text = string.Empty;
                        }
                        TextRange textRange = new TextRange(rtfOSD.Document.ContentEnd, rtfOSD.Document.ContentEnd);
                        textRange.Text = msg;
                        textRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush(LogMsgTypeColor[(int)(msgtype)]));
                        this.rtfOSD.ScrollToEnd();
                    });
        }

        private void _mediaPlayer(object file)
        {
            // Ensure that two threads don't enter the monitor at the same time.
            if (!System.Threading.Monitor.TryEnter(lockObj))
                return;
            try
            {
                if (System.IO.File.Exists((string)file))
                {
                    mediaPlayer.Open((string)file);
                    mediaPlayer.Play();
                }
                else
                    Log(LogMsgType.Warning, "File not found: " + file.ToString());
            }
            finally
            {
                // Released in finally, so a failure while opening or playing still frees the lock.
                System.Threading.Monitor.Exit(lockObj);
            }

        }

        private void imageFullscreen_MouseDown(object sender, MouseButtonEventArgs e)
        {

            // When restoring, the full-screen values are saved before the normal ones are loaded,
            // and the reverse when maximizing. Loading first would overwrite the values about to
            // be saved.
            if (winState.isMaximized)
            {
                winState.Restore(this);
                imageFullscreen.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/Fullscreen.png", UriKind.Relative));
                if (_bSaveWinStateFull)
                    _saveScaleSliders(true);
                if (_bSaveWinStateNormal)
                    _setScaleSliders(false);
            }
            else
            {
                winState.Maximize(this);
                imageFullscreen.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("Images/RestoreScreen.png", UriKind.Relative));
                if (_bSaveWinStateNormal)
                    _saveScaleSliders(false);
                if (_bSaveWinStateFull)
                    _setScaleSliders(true);
            }
        }

        private void buttonUIScaleReset_Click(object sender, RoutedEventArgs e)
        {
            // The chained assignment resets all six scale sliders to 1.0.
            this.UIScaleSlider.Value = this.UIScaleTopSlider.Value = this.UIScaleOSDSlider.Value = this.UIScaleMotorsSlider.Value = this.UIScaleLOGSlider.Value = this.UIScaleHorizonSlider.Value = 1.0;
        }

        private void UIScaleTopSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Every grid gets a top margin of 36 times the top-bar scale; for example 1.5 gives
            // 54.
            GridSettings.Margin = new Thickness(GridSettings.Margin.Left, 36.0 * UIScaleTopSlider.Value, GridSettings.Margin.Right, GridSettings.Margin.Bottom);
            if (GridMotors != null)
                GridMotors.Margin = new Thickness(GridMotors.Margin.Left, 36.0 * UIScaleTopSlider.Value, GridMotors.Margin.Right, GridMotors.Margin.Bottom);
            if (GridSideBar != null)
                GridSideBar.Margin = new Thickness(GridSideBar.Margin.Left, 36.0 * UIScaleTopSlider.Value, GridSideBar.Margin.Right, GridSideBar.Margin.Bottom);
            if (WPStatus != null)
                WPStatus.Margin = new Thickness(WPStatus.Margin.Left, 36.0 * UIScaleTopSlider.Value, WPStatus.Margin.Right, WPStatus.Margin.Bottom);
            if (GridOSD != null)
            {
                // When the waypoint status bar is visible, the OSD grid moves down further by that
                // bar's bottom margin.
                if (WPStatus.Visibility == Visibility.Visible)
                    GridOSD.Margin = new Thickness(GridOSD.Margin.Left, 36.0 * UIScaleTopSlider.Value + (WPStatus.Margin.Bottom), GridOSD.Margin.Right, GridOSD.Margin.Bottom);
                else
                    GridOSD.Margin = new Thickness(GridOSD.Margin.Left, 36.0 * UIScaleTopSlider.Value, GridOSD.Margin.Right, GridOSD.Margin.Bottom);
            }
            if (GridData != null)
                GridData.Margin = new Thickness(GridData.Margin.Left, 36.0 * UIScaleTopSlider.Value, GridData.Margin.Right, GridData.Margin.Bottom);
            if (GridWP != null)
                GridWP.Margin = new Thickness(GridWP.Margin.Left, 36.0 * UIScaleTopSlider.Value, GridWP.Margin.Right, GridWP.Margin.Bottom);

        }

        private void UIScaleOSDSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skipped while _init is set. The OSD slider's own value doesn't enter the margin
            // here; a visible status bar adds a fixed 36 instead.
            if (!_init)
            {
                if ((WPStatus != null) && (WPStatus.Visibility == Visibility.Visible))
                    GridOSD.Margin = new Thickness(GridOSD.Margin.Left, 36.0 * UIScaleTopSlider.Value + 36, GridOSD.Margin.Right, GridOSD.Margin.Bottom);
                else
                    GridOSD.Margin = new Thickness(GridOSD.Margin.Left, 36.0 * UIScaleTopSlider.Value, GridOSD.Margin.Right, GridOSD.Margin.Bottom);
            }
        }

        /// <summary>
        /// Loads one of the two stored slider sets, full screen or normal; each assignment raises
        /// that slider's ValueChanged handler.
        /// </summary>
        void _setScaleSliders(bool bFull)
        {
            if (bFull)
            {
                UIScaleSlider.Value = scaleFullAll;
                UIScaleTopSlider.Value = scaleFullTopBar;
                UIScaleMotorsSlider.Value = scaleFullMotors;
                UIScaleOSDSlider.Value = scaleFullOSD;
                UIScaleLOGSlider.Value = scaleFullLOG;
                UIScaleHorizonSlider.Value = scaleFullHorizon;
            }
            else
            {
                UIScaleSlider.Value = scaleNormalAll;
                UIScaleTopSlider.Value = scaleNormalTopBar;
                UIScaleMotorsSlider.Value = scaleNormalMotors;
                UIScaleOSDSlider.Value = scaleNormalOSD;
                UIScaleLOGSlider.Value = scaleNormalLOG;
                UIScaleHorizonSlider.Value = scaleNormalHorizon;
            }
        }

        /// <summary>
        /// Stores the current slider values into the full-screen or normal set, which
        /// _setScaleSliders later reads back.
        /// </summary>
        void _saveScaleSliders(bool bFull)
        {
            if (bFull)
            {
                scaleFullAll = UIScaleSlider.Value;
                scaleFullTopBar = UIScaleTopSlider.Value;
                scaleFullMotors = UIScaleMotorsSlider.Value;
                scaleFullOSD = UIScaleOSDSlider.Value;
                scaleFullLOG = UIScaleLOGSlider.Value;
                scaleFullHorizon = UIScaleHorizonSlider.Value;
            }
            else
            {
                scaleNormalAll = UIScaleSlider.Value;
                scaleNormalTopBar = UIScaleTopSlider.Value;
                scaleNormalMotors = UIScaleMotorsSlider.Value;
                scaleNormalOSD = UIScaleOSDSlider.Value;
                scaleNormalLOG = UIScaleLOGSlider.Value;
                scaleNormalHorizon = UIScaleHorizonSlider.Value;
            }
        }

    }
}
