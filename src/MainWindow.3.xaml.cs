/*
 * Decodes telemetry records from the copter's controllers and writes their values into the window,
 * the map and the waypoint grid. _processNCData repacks one large record into a 66-byte debug
 * buffer and six typed 26-byte records, and passes them to _processDebugVals and _processNCDataV2.
 * _processNCDataV2 switches on the type byte. Nearly every UI write is wrapped in
 * Dispatcher.Invoke, while counters and flags such as OSDSTATUSFLAGS1/2, _wpIndex and the jitter
 * counters carry state from one record to the next. Warnings start a storyboard and queue a voice
 * file only after 20 bad readings in a row. OSD text, version, licence, motor and
 * waypoint-download records each have their own small handler.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GMap.NET;
using GMap.NET.WindowsPresentation;
using PelveNex.GMapCustomMarkers;
using System.Globalization;
using Color = System.Windows.Media.Color;

namespace PelveNex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Handles one record whose first byte is its type. The shared part runs first: status word
        /// 1, the position in gpxRow and the ground speed. The switch then handles the
        /// type-specific fields. After the switch, both status words repaint the flag panels and
        /// the side bar, and _bAirborne is set. Status word 2 is refreshed only by type 11, so the
        /// other types repaint with the last value that type 11 stored.
        /// </summary>
        private void _processNCDataV2(byte[] data)
        {
            int i;
            int iVal;

            // Records of type 17 and above are skipped entirely, including the shared updates and
            // flag repaint below.
            if (data[0] < 17)
            {
                MainWindow.OSD_Base_Data_t osd = new MainWindow.OSD_Base_Data_t(data);


                // Status word 1 is refreshed from every accepted record, whatever its type.
                OSDSTATUSFLAGS1 = osd.OSDSTATUSFLAGS1();


                // gpxRow collects one track point. Column 1 is latitude and 2 is longitude, both
                // set here; column 3 is altitude, set in _processDebugVals; column 4 is a UTC
                // timestamp in the invariant "u" pattern, which ends in 'Z'.
                this.Dispatcher.Invoke(() =>
                {
                    gpxRow[2] = osd.Pos().Lng;
                });
                this.Dispatcher.Invoke(() =>
                {
                    gpxRow[1] = osd.Pos().Lat;
                });

                this.Dispatcher.Invoke(() =>
                {
                    gpxRow[4] = DateTime.UtcNow.ToString("u", CultureInfo.InvariantCulture);
                });

                this.Dispatcher.Invoke(() => tbNCGrSpeed.Text = osd.Speed().ToString("0.0 m/s"));

                // In simulation the top bar shows this record's speed. Otherwise it shows the
                // debug speed that _processDebugVals or _processNCData writes.
                if (_Simulate) this.Dispatcher.Invoke(() => tbTopSpeed.Text = osd.Speed().ToString("0.0 m/s"));

                switch (data[0])
                {
                    case 10:
                        {
                            // Byte 13 is shown as a single ASCII character. Encoding.ASCII turns
                            // bytes above 0x7F into '?'.
                            char[] chars = Encoding.ASCII.GetChars(new byte[] { data[13] });
                            
                            this.Dispatcher.Invoke(() => tbCamCtrl.Text = chars[0].ToString());

                        }
                        break;
                    case 11:
                        {
                            OSDSTATUSFLAGS2 = osd.OSDSTATUSFLAGS2();
                            // Bits 0x02 to 0x80 of byte 14 each light one indicator. Bit 0x01 is
                            // not shown by this group.
                            this.Dispatcher.Invoke(() => NavCtrlGroup1Flag2.Background = (data[14] & 0x02) == 0x02 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));           // Motor on
                            this.Dispatcher.Invoke(() => NavCtrlGroup1Flag3.Background = (data[14] & 0x04) == 0x04 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));           // CareFree 
                            this.Dispatcher.Invoke(() => NavCtrlGroup1Flag4.Background = (data[14] & 0x08) == 0x08 ? new SolidColorBrush(Colors.LightCoral) : new SolidColorBrush(Colors.Transparent));            // Emergency Landing 
                            this.Dispatcher.Invoke(() => NavCtrlGroup1Flag5.Background = (data[14] & 0x10) == 0x10 ? new SolidColorBrush(Colors.LightCoral) : new SolidColorBrush(Colors.Transparent));            // Limited Range 
                            this.Dispatcher.Invoke(() => NavCtrlGroup1Flag6.Background = (data[14] & 0x20) == 0x20 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));           // GPS Alt mode
                            this.Dispatcher.Invoke(() => NavCtrlGroup1Flag7.Background = (data[14] & 0x40) == 0x40 ? new SolidColorBrush(Colors.DodgerBlue) : new SolidColorBrush(Colors.Transparent));           // GPS Pos mode
                            this.Dispatcher.Invoke(() => NavCtrlGroup1Flag8.Background = (data[14] & 0x80) == 0x80 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));           // Autolanding 
                            // The side-bar label reads "CH" when bit 0x04 is set and "PH"
                            // otherwise. Its colours are highlighted when either bit 0x02 or bit
                            // 0x04 is set. The non-short-circuit | gives the same result as ||
                            // here.
                            this.Dispatcher.Invoke(() => tbSideBarStatusPH.Text = (data[14] & 0x04) == 0x04 ? "CH" : "PH");     // CH or PH was activated
                            this.Dispatcher.Invoke(() => tbSideBarStatusPH.Background = (data[14] & 0x02) == 0x02 | (data[14] & 0x04) == 0x04 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                            this.Dispatcher.Invoke(() => tbSideBarStatusPH.Foreground = (data[14] & 0x02) == 0x02 | (data[14] & 0x04) == 0x04 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Color.FromArgb(0xff, 0xd3, 0xd2, 0xd2)));
                            this.Dispatcher.Invoke(() => tbSideBarStatusPH.BorderBrush = (data[14] & 0x02) == 0x02 | (data[14] & 0x04) == 0x04 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Color.FromArgb(0xff, 0xd3, 0xd2, 0xd2)));

                            this.Dispatcher.Invoke(() => tbNCErr.Text = data[16].ToString());
                            // Any nonzero error code in byte 16 triggers _readNCError. Only codes
                            // 1 to 43 are logged, and they index NC_Error_Link and NC_Error
                            // directly, so both arrays need at least 44 entries.
                            if (data[16] > 0) _readNCError();
                            if (data[16] > 0 & data[16] < 44 ) ErrorLog(LogMsgType.Error, " NC Error [" + data[16] + "]: ",NC_Error_Link[data[16]], NC_Error[data[16]]);

                        }
                        break;
                    // RC_QUALITY(12)
                    case 12:
                        {
                            // Byte 23 holds the RC quality reading, shown in two places.
                            this.Dispatcher.Invoke(() => tbRCQ.Text = data[23].ToString());
                            this.Dispatcher.Invoke(() => tbTopRC.Text = data[23].ToString());
                            
                            // This is the same hysteresis as _warning, written inline. A reading
                            // above _iThresholdRC resets the counter, re-arms the voice and stops
                            // the animation. Readings at or below the threshold count up to 20. At
                            // exactly 20 the animation starts and the voice is queued once. The
                            // counter then steps to 21, so neither branch fires again until a good
                            // reading resets it to 0.
                            if (data[23] > _iThresholdRC)
                            {
                                _iRCLevelJitter = 0;
                                _bVoiceRCLevelActive = false;
                                if (stbRCLevelAnim != null && _bAnimRCLevelActive)
                                {
                                    this.Dispatcher.Invoke(() => stbRCLevelAnim.Stop());
                                    _bAnimRCLevelActive = false;
                                }
                            }
                            else
                            {
                                if (_iRCLevelJitter < 20) _iRCLevelJitter++;
                                if (_iRCLevelJitter == 20)
                                {
                                    if (stbRCLevelAnim != null && !_bAnimRCLevelActive)
                                    {
                                        this.Dispatcher.Invoke(() => stbRCLevelAnim.Begin());
                                        _bAnimRCLevelActive = true;
                                    }

                                    if (_bVoiceRCLevelPlay && !_bVoiceRCLevelActive)
                                    {
                                        _bVoiceRCLevelActive = true;

                                        // _mediaPlayer runs on a thread pool thread and receives a
                                        // relative path: the Voice folder, the selected language
                                        // folder, then RCLevel.mp3.
                                        ThreadPool.QueueUserWorkItem(_mediaPlayer,
                                            "Voice\\" +
                                            _voiceLanguage[_iVoiceIndex] + "\\RCLevel" + ".mp3");
                                    }

                                    // Pushing the counter to 21 leaves it stuck above both tests
                                    // until a good reading arrives.
                                    _iRCLevelJitter++;    // to stop triggering all the aniamtion stuff all the time
                                }
                            }
                        }
                        break;
                    case 13:
                        {                            
                            // The maximum range is a little-endian 16-bit value, with byte 23 low
                            // and byte 24 high. For example, bytes 0xF4 and 0x01 give 500 m.
                            i = data[24];
                            iVal = i << 8;
                            iVal += data[23];

                            // The circle and label are redrawn only when the range changes, so
                            // identical records cost nothing here.
                            if (dWPMaxRange != iVal)
                            {
                                dWPMaxRange = (double)iVal;

                                if (home != null && checkBoxShowWPMaxRange.IsChecked == true)
                                {
                                    // The previous circle's marker is found through cWPBound.Tag
                                    // and removed before createCircle draws the new one. Without
                                    // this, circles would pile up on the map.
                                    if (cWPBound != null && cWPBound.Tag != null) MainMap.Markers.Remove(cWPBound.Tag as GMapMarker);
                                    
                                    createCircle(home.Position, dWPMaxRange);

                                    this.Dispatcher.Invoke(() =>
                                    {
                                        if (comboBoxWPMaxRangeColor.SelectionBoxItem != null)
                                        {
                                            // The combo box index selects a colour name from
                                            // _colors.
                                            String color = _colors[comboBoxWPMaxRangeColor.SelectedIndex];

                                            cWPBound.setColor(color);
                                        }
                                    });
                                }

                                // The label is updated even when no circle is drawn, that is, when
                                // there is no home position or the checkbox is off.
                                this.Dispatcher.Invoke(() => tbWPMaxRange.Text = iVal.ToString() + " m");
                            }

                            this.Dispatcher.Invoke(() => tbLiPoCells.Text = data[25].ToString());

                            this.Dispatcher.Invoke(() =>
                            {
                                if (_bLiPoAutoDetect)
                                {
                                    // Auto-detect accepts only 3 to 6 cells, and the combo box
                                    // index is the cell count minus 3; for example, 4 cells select
                                    // index 1. _LipoMinMax runs only when the count changes.
                                    if (data[25] > 2 && data[25] < 7 && _LipoCells != data[25])
                                    {
                                        cBoxLiPoCells.SelectedIndex = data[25] - 3;

                                        _LipoCells = data[25];

                                        _LipoMinMax();
                                    }
                                }
                            });
                        }
                        break;
                    case 14:
                        {
                            // Flight time is a little-endian count of seconds in bytes 13 and 14.
                            // For example, 3725 becomes "01:02:05". The maximum, 65535 s, is
                            // 18:12:15, so the hours field never wraps.
                            i = data[14];
                            i <<= 8;
                            iVal = data[13] + i;
                            TimeSpan s = TimeSpan.FromSeconds(iVal);

                            string Text = s.Hours.ToString("D2") + ":" + s.Minutes.ToString("D2") + ":" + s.Seconds.ToString("D2");

                            this.Dispatcher.Invoke(() => tbFTime.Text = Text.ToString());
                            
                            this.Dispatcher.Invoke(() => tbTopFTime.Text = Text.ToString());

                            // Bytes 15 and 16 carry a height in 0.1 m units; 1234 is shown as
                            // "123.4 m".
                            i = data[16];
                            i <<= 8;
                            iVal = data[15] + i;
                            this.Dispatcher.Invoke(() => tbHP.Text = (iVal / 10.0).ToString("0.0 m"));

                            // Bytes 18 and 19 carry a distance in 0.1 m units, written to three
                            // controls.
                            i = data[19];
                            i <<= 8;
                            iVal = data[18] + i;

                            this.Dispatcher.Invoke(() => tbWP.Text = (iVal / 10.0).ToString("0.0 m"));
                            this.Dispatcher.Invoke(() => lblWPRouteDistanceWP.Content = (iVal / 10.0).ToString("0.0 m"));

                            this.Dispatcher.Invoke(() => tbWPStatusDistanceWP.Text = (iVal / 10.0).ToString("0.0 m"));

                            this.Dispatcher.Invoke(() => tbTopSats.Text = data[23].ToString());

                            // Count satellites for GPS status

                            if (data[23] > 4)
                            {
                                // More than four satellites counts as a fix. A fix resets the loss
                                // counter and re-arms the lost-fix voice.
                                _bSatFix = true;
                                _iSatsJitter = 0;
                                _bVoiceSatFixActive = false;

                                // With auto-home on, _iFirstSatFix counts fix readings up to 3,
                                // and the next fix reading calls _setHomePos. From then on
                                // _bFirstSatFix blocks any further calls. Nothing in this branch
                                // resets the count when the fix is lost.
                                if (_bAutoHome)
                                {
                                    if (!_bFirstSatFix)
                                    {
                                        if (_iFirstSatFix < 3)
                                            _iFirstSatFix++;
                                        else
                                        {
                                            _bFirstSatFix = true;
                                            this.Dispatcher.Invoke(() => _setHomePos());
                                        }
                                    }
                                }

                                if (stbSatFixLostAnim != null && _bAnimSatFixActive)
                                {
                                    this.Dispatcher.Invoke(() => stbSatFixLostAnim.Stop());
                                    _bAnimSatFixActive = false;
                                }

                                // We do not move map if copter is tiggres as it is irritating a little bit during fligh preparation
                                // The copter marker moves in both cases.
                                _setCopterData(osd.Pos());
                                // Without follow mode, the map recentres only when the copter
                                // leaves the visible area.
                                if (!_bFollowCopter)
                                {
                                    if (!MainMap.ViewArea.Contains(osd.Pos()))
                                        this.Dispatcher.Invoke(() => MainMap.Position = osd.Pos());
                                }
                                else
                                    // but we have to follow the copter during flight!
                                    this.Dispatcher.Invoke(() => MainMap.Position = osd.Pos());
                            }
                            else
                            {
                                // Loss is only tracked after a fix has been seen. The counter
                                // counts consecutive records with the same low satellite count,
                                // and any change restarts it at 0. For example, readings 4, 4, 3
                                // reset the counter on the 3, so 20 more readings of 3 are needed.
                                // At 20 the animation and the voice fire, and _bSatFix becomes
                                // false, so this block stays idle until a new fix arrives.
                                if (_bSatFix)
                                {
                                    if (data[23] == _iSatsLast)
                                    {
                                        if (_iSatsJitter < 20) _iSatsJitter++;
                                    }
                                    else
                                    {
                                        _iSatsJitter = 0;
                                        _iSatsLast = data[23];
                                    }

                                    if (_iSatsJitter == 20)
                                    {
                                        if (stbSatFixLostAnim != null && !_bAnimSatFixActive)
                                        {
                                            this.Dispatcher.Invoke(() => stbSatFixLostAnim.Begin());
                                            _bAnimSatFixActive = true;
                                        }

                                        if (_bVoiceSatFixPlay && !_bVoiceSatFixActive)
                                        {
                                            _bVoiceSatFixActive = true;
                                            ThreadPool.QueueUserWorkItem(_mediaPlayer,
                                                "Voice\\" +
                                                _voiceLanguage[_iVoiceIndex] + "\\SatFixLost" + ".mp3");
                                        }

                                        _bSatFix = false;
                                    }
                                }
                            }
                        }
                        break;
                    // OSD_GPS_REL_WAYPOINT(15)
                    case 15:
                        {
                            // Byte 13 is the active waypoint index counted from 1, and 0 means
                            // none is active. _wpIndex stores it counted from 0.
                            this.Dispatcher.Invoke(() => tbWPIndex.Text = data[13].ToString());
                            this.Dispatcher.Invoke(() => lblWPIndexNC.Content = data[13].ToString());
                            this.Dispatcher.Invoke(() => lblWPStatusIndexNC.Content = data[13].ToString());

                            // The active waypoint changes only when the index is nonzero, differs
                            // from the current one and exists in the local list. The grid row is
                            // highlighted only while bit 0x02 of status word 2 is set, the same
                            // bit that sets _bAirborne.
                            if (data[13] > 0 && _wpIndex != data[13] - 1 && wpList.Count > data[13] - 1)
                            {
                                _setActiveWP(data[13] - 1);
                                if ((OSDSTATUSFLAGS2 & 0x02) == 0x02) this.Dispatcher.Invoke(() =>
                                {
                                    // wpOffset maps a marker's position in wpList to its row in
                                    // the grid. The old row is cleared before _wpIndex moves, and
                                    // then the new row is highlighted.
                                    DataGridRow dgr;
                                    if (_wpIndex > -1)
                                    {
                                        // Scrolling the row into view first lets the grid generate
                                        // the row container that ContainerFromIndex returns.
                                        WaypointGrid.ScrollIntoView(WaypointGrid.Items[wpOffset[_wpIndex]]);
                                        dgr = (DataGridRow)WaypointGrid.ItemContainerGenerator.ContainerFromIndex(wpOffset[_wpIndex]);
                                        dgr.Background = new SolidColorBrush(Colors.Transparent);
                                        dgr.BorderBrush = new SolidColorBrush(Colors.Transparent);
                                        dgr.BorderThickness = new Thickness(0);
                                    }

                                    _wpIndex = data[13] - 1;

                                    WaypointGrid.ScrollIntoView(WaypointGrid.Items[wpOffset[_wpIndex]]);
                                    dgr = (DataGridRow)WaypointGrid.ItemContainerGenerator.ContainerFromIndex(wpOffset[_wpIndex]);
                                    dgr.Background = new SolidColorBrush(Color.FromArgb(80, 0, 255, 100));
                                    dgr.BorderBrush = new SolidColorBrush(Colors.SpringGreen);
                                    dgr.BorderThickness = new Thickness(2);

                                    WaypointGrid.UpdateLayout();
                                    
                                });
                                
                                // _wpIndex is set here as well, so it follows the copter even when
                                // the grid highlight is skipped.
                                _wpIndex = data[13] - 1;
                            }
                            else
                            {
                                // When no waypoint is active or the local list is empty, the
                                // active marker is removed. The last highlighted row is cleared,
                                // and _wpIndex reset to -1, only when the index is 0 and _wpIndex
                                // is still within the list.
                                if ((data[13] == 0 || wpList.Count == 0) & MainMap.Markers.Contains(wpActiveMarker))
                                {
                                    this.Dispatcher.Invoke(() => MainMap.Markers.Remove(wpActiveMarker)); // No WP active remove wp active marker
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        if (_wpIndex > -1 && data[13] == 0 && wpList.Count > (_wpIndex))
                                        {
                                            WaypointGrid.ScrollIntoView(WaypointGrid.Items[wpOffset[_wpIndex]]);
                                            DataGridRow dgr = (DataGridRow)WaypointGrid.ItemContainerGenerator.ContainerFromIndex(wpOffset[_wpIndex]);
                                            dgr.Background = new SolidColorBrush(Colors.Transparent);
                                            dgr.BorderBrush = new SolidColorBrush(Colors.Transparent);
                                            dgr.BorderThickness = new Thickness(0);

                                            _wpIndex =  -1;
                                        }
                                    });
                                }
                            }

                            this.Dispatcher.Invoke(() => tbWPCount.Text = data[14].ToString());
                            this.Dispatcher.Invoke(() => lblWPCountNC.Content = data[14].ToString());
                            this.Dispatcher.Invoke(() => lblWPStatusCountNC.Content = data[14].ToString());

                            // The warning is logged on every type-15 record for as long as the
                            // copter's count exceeds the local grid rows.
                            _wpCount = data[14];

                            if (_wpCount > dtWaypoints.Rows.Count)
                            {
                                Log(LogMsgType.Warning,
                                    "The copter reports more waypoints than there are in the local list!");
                            }

                            // Byte 15 is the hold time in seconds.
                            this.Dispatcher.Invoke(() => lblWPHoldTime.Content = data[15].ToString() + " s");
                            this.Dispatcher.Invoke(() => tbWPStatusHoldTime.Text = data[15].ToString() + " s");
                        }
                        break;
                    case 16:
                        {
                            // Capacity is a little-endian value in bytes 17 and 18, in mAh.
                            i = data[18];
                            i <<= 8;
                            iVal = data[17] + i;
                            this.Dispatcher.Invoke(() => tbCapacity.Text = iVal.ToString() + " mAh");
                            
                            this.Dispatcher.Invoke(() => tbTopCapacity.Text = iVal.ToString() + " mAh");

                            // Byte 21 holds half the heading, so 90 is shown as 180°, and the
                            // range is 0 to 510.
                            i = data[21];
                            iVal = 2 * i;

                            this.Dispatcher.Invoke(() => tbHeadingCompass.Text = iVal.ToString() + " °");

                            // In simulation this heading turns the horizon and the copter marker.
                            // Otherwise _processDebugVals turns them from debug value 8.
                            if (_Simulate)
                            {
                                this.Dispatcher.Invoke(() => HorizonView.rotate = (double)iVal);
                                this.Dispatcher.Invoke(() => ((CustomMarkerCopter)copter.Shape).rotate = (double)iVal);
                            }
                        }
                        break;
                    case 17:
                        {
                        }
                        break;
                    case 18:
                        {
                        }
                        break;
                }

                // The panel mixes bits from both status words. A set bit gives a coloured brush
                // and a clear bit gives a transparent one, and new brushes are created on every
                // record.
                this.Dispatcher.Invoke(() => FlightCtrlGroup1Flag1.Background = (OSDSTATUSFLAGS2 & 0x01) == 0x01 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup1Flag2.Background = (OSDSTATUSFLAGS2 & 0x02) == 0x02 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup1Flag3.Background = (OSDSTATUSFLAGS1 & 0x04) == 0x04 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup1Flag4.Background = (OSDSTATUSFLAGS2 & 0x08) == 0x08 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup1Flag5.Background = (OSDSTATUSFLAGS2 & 0x10) == 0x10 ? new SolidColorBrush(Colors.LightCoral) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup1Flag6.Background = (OSDSTATUSFLAGS1 & 0x20) == 0x20 ? new SolidColorBrush(Colors.LightCoral) : new SolidColorBrush(Colors.Transparent));
                
                this.Dispatcher.Invoke(() => FlightCtrlGroup2Flag1.Background = (OSDSTATUSFLAGS1 & 0x01) == 0x01 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup2Flag2.Background = (OSDSTATUSFLAGS1 & 0x02) == 0x02 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup2Flag3.Background = (OSDSTATUSFLAGS2 & 0x04) == 0x04 ? new SolidColorBrush(Colors.LightCoral) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup2Flag4.Background = (OSDSTATUSFLAGS1 & 0x08) == 0x08 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup2Flag5.Background = (OSDSTATUSFLAGS1 & 0x10) == 0x10 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup2Flag6.Background = (OSDSTATUSFLAGS2 & 0x20) == 0x20 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup2Flag7.Background = (OSDSTATUSFLAGS2 & 0x40) == 0x40 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => FlightCtrlGroup2Flag8.Background = (OSDSTATUSFLAGS2 & 0x80) == 0x80 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));


                // Status in side panel                
                this.Dispatcher.Invoke(() => tbSideBarStatusMotors.Background = (OSDSTATUSFLAGS2 & 0x01) == 0x01 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                // When motor bit 0x01 of status word 2 is set, the side-bar item shows white text
                // and border; when it is clear, the text and border are light grey (0xd3d2d2).
                this.Dispatcher.Invoke(() => tbSideBarStatusMotors.Foreground = (OSDSTATUSFLAGS2 & 0x01) == 0x01 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Color.FromArgb(0xff, 0xd3, 0xd2, 0xd2)));
                this.Dispatcher.Invoke(() => tbSideBarStatusMotors.BorderBrush = (OSDSTATUSFLAGS2 & 0x01) == 0x01 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Color.FromArgb(0xff, 0xd3, 0xd2, 0xd2)));

                this.Dispatcher.Invoke(() => tbSideBarStatusCF.Background = (OSDSTATUSFLAGS1 & 0x01) == 0x01 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => tbSideBarStatusCF.Foreground = (OSDSTATUSFLAGS1 & 0x01) == 0x01 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Color.FromArgb(0xff, 0xd3, 0xd2, 0xd2)));
                this.Dispatcher.Invoke(() => tbSideBarStatusCF.BorderBrush = (OSDSTATUSFLAGS1 & 0x01) == 0x01 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Color.FromArgb(0xff, 0xd3, 0xd2, 0xd2)));

                this.Dispatcher.Invoke(() => tbSideBarStatusEmergencyLanding.Background = (OSDSTATUSFLAGS2 & 0x10) == 0x10 ? new SolidColorBrush(Colors.LightCoral) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => tbSideBarStatusEmergencyLanding.Foreground = (OSDSTATUSFLAGS2 & 0x10) == 0x10 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Color.FromArgb(0xff, 0xd3, 0xd2, 0xd2)));
                this.Dispatcher.Invoke(() => tbSideBarStatusEmergencyLanding.BorderBrush = (OSDSTATUSFLAGS2 & 0x10) == 0x10 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Color.FromArgb(0xff, 0xd3, 0xd2, 0xd2)));

                this.Dispatcher.Invoke(() => tbSideBarStatusAC.Background = (OSDSTATUSFLAGS1 & 0x02) == 0x02 ? new SolidColorBrush(Colors.LightSeaGreen) : new SolidColorBrush(Colors.Transparent));
                this.Dispatcher.Invoke(() => tbSideBarStatusAC.Foreground = (OSDSTATUSFLAGS1 & 0x02) == 0x02 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Color.FromArgb(0xff, 0xd3, 0xd2, 0xd2)));
                this.Dispatcher.Invoke(() => tbSideBarStatusAC.BorderBrush = (OSDSTATUSFLAGS1 & 0x02) == 0x02 ? new SolidColorBrush(Colors.White) : new SolidColorBrush(Color.FromArgb(0xff, 0xd3, 0xd2, 0xd2)));

                // This follows the last type-11 value of status word 2, the same bit that gates
                // grid highlighting in case 15.
                _bAirborne = (OSDSTATUSFLAGS2 & 0x02) == 0x02;
            }
        }

        /// <summary>
        /// The warning pattern of _processNCDataV2: 20 bad readings in a row start the storyboard
        /// and play the voice file once; a good reading stops the storyboard and re-arms both.
        /// </summary>
        private void _warning(bool bad, ref int jitter, ref bool animActive, ref bool voiceActive, Storyboard stb, bool voicePlay, string voice)
        {
            // The ref parameters let one method drive the separate counter and flags of each
            // warning. With the counter stuck at 21 after firing, each bad streak plays the voice
            // and starts the storyboard at most once. A null storyboard only skips the animation;
            // the voice still plays.
            if (!bad)
            {
                jitter = 0;
                voiceActive = false;
                if (stb != null && animActive)
                {
                    this.Dispatcher.Invoke(() => stb.Stop());
                    animActive = false;
                }
            }
            else
            {
                if (jitter < 20) jitter++;
                if (jitter == 20)
                {
                    if (stb != null && !animActive)
                    {
                        this.Dispatcher.Invoke(() => stb.Begin());
                        animActive = true;
                    }
                    if (voicePlay && !voiceActive)
                    {
                        voiceActive = true;
                        ThreadPool.QueueUserWorkItem(_mediaPlayer, "Voice\\" + _voiceLanguage[_iVoiceIndex] + "\\" + voice + ".mp3");
                    }
                    jitter++;
                }
            }
        }

        /// <summary>
        /// ctrl 2 marks a record from the NC, which adds speed, satellites, magnetic field and the
        /// SPI and I2C values. Value 31 reads bytes 64 and 65, so the buffer needs at least 66
        /// bytes.
        /// </summary>
        private void _processDebugVals(byte ctrl, byte[] data)
        {
            // Analog value k is a little-endian s16 at 2 + 2k; values 11 to 13, 30 and 31 only
            // come from the NC.
            Func<int, short> val = k => BitConverter.ToInt16(data, 2 + 2 * k);
            // Voltage comes in 0.1 V units, so 125 means 12.5 V. The same value drives the display
            // below and the critical-voltage warning.
            double volt = val(9) / 10.0;
            this.Dispatcher.Invoke(() =>
            {
                tbPitch.Text = (val(0) / 10.0).ToString("0.0 °");
                HorizonView.Pitch = val(0) / 10.0;
                tbRoll.Text = (val(1) / 10.0).ToString("0.0 °");
                HorizonView.Roll = val(1) / 10.0;
                tbAlt.Text = (val(5) / 10.0).ToString("0.0 m");
                tbTopHeight.Text = tbAlt.Text;
                gpxRow[3] = val(5) / 10.0;
                tbHeading.Text = val(8) + " °";
                // Outside simulation the heading comes from debug value 8. In simulation case 16
                // of _processNCDataV2 sets it instead.
                if (!_Simulate)
                {
                    HorizonView.rotate = val(8);
                    ((CustomMarkerCopter)copter.Shape).rotate = val(8);
                }
                tbVolt.Text = volt.ToString("0.0 V");
                tbTopVoltage.Text = tbVolt.Text;
                pbTopVoltage.Value = volt;
                // The bar turns orange below the warn threshold. The lower critical threshold
                // drives the separate warning below.
                pbTopVoltage.Foreground = new SolidColorBrush(volt < _dThresholdVoltageWarn ? Colors.Orange : Colors.LightSeaGreen);
                tbCur.Text = (val(21) / 10.0).ToString("0.0 A");
                tbTopCurrent.Text = tbCur.Text;
                if (ctrl == 2)
                {
                    // Speed comes in cm/s, so 250 is shown as "2.5 m/s".
                    tbSpeed.Text = (val(11) / 100.0).ToString("0.0 m/s");
                    if (!_Simulate) tbTopSpeed.Text = tbSpeed.Text;
                    tbSats.Text = val(12).ToString();
                    tbMagF.Text = val(13) + " %";
                    tbTopEarthMag.Text = tbMagF.Text;
                    tbSPI.Text = val(30).ToString();
                    tbI2C.Text = val(31).ToString();
                }
            });
            // The warnings run outside the Invoke block because _warning does its own dispatching.
            // The magnetic check uses deviation from 100 %: with a threshold of 10, a reading of
            // 112 deviates by 12 and counts as bad. That check runs only for NC data.
            _warning(volt < _dThresholdVoltageCrit, ref _iVoltageJitter, ref _bAnimVoltageActive, ref _bVoiceVoltageActive, stbVoltageCritAnim, _bVoiceVoltPlay, "VoltageCrit");
            if (ctrl == 2)
                _warning(Math.Abs(val(13) - 100) > _iThresholdMagField, ref _iMagneticFieldJitter, ref _bAnimMagneticFieldActive, ref _bVoiceMagneticFieldActive, stbMagneticFieldAnim, _bVoiceMagneticFieldPlay, "MagneticField");
        }

        private void _processVersion(byte ctrl, byte[] data)
        {
            // The version text is major, then minor as two digits, then a letter offset from 'a'.
            // For example, bytes 2, 5 and a byte 4 of 1 give "2.05b". Any ctrl other than 1 is
            // labelled NC.
            Log(LogMsgType.Normal, (ctrl == 1 ? "FC" : "NC") + " version " + data[0] + "." + data[1].ToString("D2") + (char)('a' + data[4]));
        }

        private void _processBLCtrl(byte[] data)
        {
            // bHot is set inside the Invoke block and read after it. Invoke runs synchronously, so
            // the value is already final when _warning sees it.
            bool bHot = false;
            this.Dispatcher.Invoke(() =>
            {
                // 5-byte records: motor index, current 0.1 A, temperature, max PWM, status.
                for (int i = 0; i + 4 < data.Length; i += 5)
                {
                    int motor = data[i];
                    // Motor indexes at or above _iMotors are ignored. Missing rows are added up to
                    // the given index and numbered from 1, so an index of 3 on an empty table
                    // creates rows 1 to 4.
                    if (motor < _iMotors)
                    {
                        while (dtMotors.Rows.Count <= motor)
                            dtMotors.Rows.Add(dtMotors.Rows.Count + 1, 0.0, 0);
                        dtMotors.Rows[motor][1] = data[i + 1] / 10.0;
                        dtMotors.Rows[motor][2] = (int)data[i + 2];
                        if (data[i + 2] >= _iThresholdBLCTRLTempWarn) bHot = true;
                    }
                }
            });
            _warning(bHot, ref _iBLCTRLTempJitter, ref _bAnimBLCTRLTempActive, ref _bVoiceBLCTRLTempActive, stbBLCTRLTempAnim, _bVoiceBLCTRLTempPlay, "BLCtrlTemp");
        }

        private void _processLicense(byte[] data)
        {
            // Five NUL-terminated fields: user, e-mail, feature, expiry date, licence.
            string[] s = Encoding.ASCII.GetString(data).Split('\0');
            this.Dispatcher.Invoke(() =>
            {
                // Split keeps empty fields, so an empty field shows as blank text. Anything after
                // the fifth field is ignored.
                tbDataLicenseUser.Text = s[0];
                tbDataLicenseMail.Text = s[1];
                tbDataLicenseFeature.Text = s[2];
                tbDataLicenseExpire.Text = s[3];
                tbDataLicenseLicense.Text = s[4];
            });
        }

        /// <summary>
        /// The first format carries in one record what the FC's debug data and the V2 records
        /// carry, so it is handed on as those, in their units; speed and satellites go where the
        /// NC's debug data puts them.
        /// </summary>
        private void _processNCData(byte[] data)
        {
            // The debug value with index k sits at offset 2 + 2k. The offsets below therefore fill
            // values 0, 1, 5, 8, 9 and 21, and every other value stays 0. 66 bytes covers value
            // 31.
            byte[] dbg = new byte[66];
            // put16 writes the low byte first and then the high byte, matching how
            // _processDebugVals reads the values back.
            Action<byte[], int, int> put16 = (a, i, v) => { a[i] = (byte)v; a[i + 1] = (byte)(v >> 8); };
            // The sbyte cast keeps the sign: byte 0xFB is -5, stored as -50 and shown as -5.0°.
            put16(dbg, 2, (sbyte)data[64] * 10);                    // pitch, 0.1°
            put16(dbg, 4, (sbyte)data[65] * 10);                    // roll, 0.1°
            // Integer division truncates toward zero, so an odd raw altitude loses half a unit.
            put16(dbg, 12, BitConverter.ToInt16(data, 51) / 2);     // altitude, 0.05 m -> 0.1 m
            put16(dbg, 18, BitConverter.ToInt16(data, 62));         // compass heading
            put16(dbg, 20, data[57]);                               // voltage, 0.1 V
            put16(dbg, 44, BitConverter.ToUInt16(data, 78));        // current, 0.1 A
            // Passing ctrl 1 skips the NC-only values, which is why speed and satellites are
            // written separately below.
            _processDebugVals(1, dbg);

            // Speed is an unsigned value in cm/s, reused below for the km/h byte of every typed
            // record.
            int speed = BitConverter.ToUInt16(data, 58);
            this.Dispatcher.Invoke(() =>
            {
                tbSpeed.Text = (speed / 100.0).ToString("0.0 m/s");
                if (!_Simulate) tbTopSpeed.Text = tbSpeed.Text;
                tbSats.Text = data[50].ToString();
            });

            // Type 11 goes first, as it brings the second status word that the others show.
            foreach (byte type in new byte[] { 11, 12, 13, 14, 15, 16 })
            {
                // 26 bytes is enough for the highest index used, 25. Fields not written here stay
                // 0.
                byte[] rec = new byte[26];
                rec[0] = type;
                Buffer.BlockCopy(data, 1, rec, 1, 8);   // longitude, latitude
                // Integer arithmetic truncates: 500 cm/s gives 18 km/h. The byte cast keeps only
                // the low 8 bits of larger results.
                rec[11] = (byte)(speed * 36 / 1000);    // cm/s -> km/h
                // Byte 12 gets the same source byte in every typed record.
                rec[12] = data[67];
                switch (type)
                {
                    case 11:
                        // These fill the type-11 fields: byte 14 carries the indicator bits and
                        // byte 16 the error code that _processNCDataV2 reads.
                        rec[13] = data[74];
                        rec[14] = data[68];
                        rec[16] = data[69];
                        break;
                    case 12:
                        rec[23] = data[66];
                        break;
                    case 13:
                        // Only the low byte of the range is set, so case 13 reads the range as
                        // data[70] alone, at most 255 m. Byte 25 echoes _LipoCells, so the
                        // auto-detect there sees no change.
                        rec[23] = data[70];
                        rec[25] = (byte)_LipoCells;
                        break;
                    case 14:
                        // These fill flight time, height and distance as little-endian pairs at
                        // the offsets case 14 reads, and byte 23 with the satellite count.
                        put16(rec, 13, BitConverter.ToUInt16(data, 55));
                        put16(rec, 15, BitConverter.ToUInt16(data, 44));
                        put16(rec, 18, BitConverter.ToUInt16(data, 27));
                        rec[23] = data[50];
                        break;
                    case 15:
                        // These fill the active index, the waypoint count and the hold time for
                        // case 15.
                        rec[13] = data[48];
                        rec[14] = data[49];
                        rec[15] = data[73];
                        break;
                    case 16:
                        put16(rec, 17, BitConverter.ToUInt16(data, 80));
                        // The heading is halved so that it fits one byte, and case 16 doubles it
                        // again. 270 is stored as 135 and shown as 270°, while 271 also comes back
                        // as 270.
                        rec[21] = (byte)(BitConverter.ToInt16(data, 62) / 2);
                        break;
                }
                // Each typed record runs the full handler, so the shared updates and the flag
                // repaint happen six times per incoming record.
                _processNCDataV2(rec);
            }
        }

        private void _processOSDSingle(byte[] data)
        {
            // Byte 0 is the current page and byte 1 the page count. The page combo box is rebuilt
            // only when the count changes.
            iOSDPage = data[0];
            if (iOSDMax != data[1])
            {
                iOSDMax = data[1];
                _initOSDCB();
            }
            // The text starts after the two header bytes, so the record needs at least 82 bytes.
            OSD(LogMsgType.Normal, _osdText(data, 2), true);
        }

        private void _processOSDAuto(byte[] data)
        {
            // The text starts at offset 0, so at least 80 bytes are needed.
            OSD(LogMsgType.Normal, _osdText(data, 0), true);
        }

        /// <summary>
        /// The 80 OSD chars from start on, as 4 lines of 20.
        /// </summary>
        private static string _osdText(byte[] data, int start)
        {
            // The four 20-character lines are joined with a carriage return, giving 80 characters
            // plus 3 separators.
            string s = Encoding.ASCII.GetString(data, start, 20);
            for (int line = 1; line < 4; line++)
                s += "\r" + Encoding.ASCII.GetString(data, start + line * 20, 20);
            return s;
        }

        private void _processWPData(byte[] data)
        {
            // [0] count, [1] index, then the 30-byte record as _sendWayPoint builds it.
            if (_bGetWPCount)
            {
                // The download runs in two phases: a count request first, then waypoint records
                // until the index reaches that count.
                _iWPCount = data[0];
                _bGetWPCount = false;
            }
            else if (_bGetWP)
            {
                // Coordinates are 32-bit integers in units of 1e-7 degrees. Latitude is at offset
                // 6 and longitude at offset 2; 481234567 becomes 48.1234567. The 4-byte name has
                // trailing NULs trimmed.
                int type = data[21];
                string name = Encoding.ASCII.GetString(data, 26, 4).TrimEnd('\0');
                PointLatLng p = new PointLatLng(BitConverter.ToInt32(data, 6) / 10000000.0, BitConverter.ToInt32(data, 2) / 10000000.0);
                this.Dispatcher.Invoke(() =>
                {
                    // The altitude at offset 10 is in 0.1 m units. The column order must match the
                    // dtWaypoints schema.
                    dtWaypoints.Rows.Add(data[1], type, name, p.Lat, p.Lng, BitConverter.ToInt32(data, 10) / 10.0,
                        BitConverter.ToInt16(data, 15), data[24], data[23], data[17], data[18], data[30], (sbyte)data[25], data[19], data[22]);
                    GMapMarker m = new GMapMarker(p);
                    CustomMarkerWP wp = new CustomMarkerWP(this, m, name, type);
                    wp.setColor(_wpColor(type));
                    wp.mouseCaptured += (isCaptured) => _WPisMouseCaptured = isCaptured;
                    // Dragging a marker writes its new position back into the grid row found
                    // through wpList and wpOffset.
                    wp.newPosition += (w) =>
                    {
                        DataRow dr = dtWaypoints.Rows[wpOffset[wpList.IndexOf(m)]];
                        dr[3] = m.Position.Lat;
                        dr[4] = m.Position.Lng;
                    };
                    m.Shape = wp;
                    m.Offset = new Point(-11.5, -11.5);
                    MainMap.Markers.Add(m);
                    wpList.Add(m);
                    // wpList and wpOffset grow together, so entry n of wpOffset is the grid row of
                    // marker n.
                    wpOffset.Add(dtWaypoints.Rows.Count - 1);
                    _setMapItemsSize("WP", SliderWPZoom.Value);
                });
                _iWPIndex = data[1];
                // The download ends at the first record whose index reaches the count; for
                // example, with a count of 3, the record with index 3 ends it.
                if (data[1] >= _iWPCount) _bGetWP = false;
            }
        }

        /// <summary>
        /// Colour name chosen for a waypoint type: 0 waypoint, 1 POI, 2 failsafe, 3 landing.
        /// </summary>
        private string _wpColor(int type)
        {
            ComboBox[] colorBoxes = { comboBoxWPColor, comboBoxPOIColor, comboBoxFSColor, comboBoxLandingColor };
            // The type picks one of the four combo boxes, and that box's selection picks the
            // colour name from _colors.
            return _colors[colorBoxes[type].SelectedIndex];
        }
    }
}
