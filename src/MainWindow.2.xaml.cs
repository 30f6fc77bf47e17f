/*
 * Drives the map and status side of the main window: it moves and labels the copter marker,
 * measures its distance from the home marker and raises a delayed warning, scales markers, places
 * the active waypoint, home marker and a range ring, turns two-finger stylus movement into zoom
 * steps, and handles the timing, auto-refresh, LiPo and motor selectors. It also appends lines to
 * the terminal and error rich text boxes and routes each received serial frame to a handler chosen
 * by its command letter. The copter, home, wpActiveMarker and cWPBound markers and the zoom
 * sliders are shared across these methods. Many steps go through Dispatcher.Invoke, so the methods
 * can be called from non-UI threads such as serial receive code.
 */
#region using directives

using System;
using System.IO.Ports;
using System.Xml.Linq;
using System.Text;
using System.Threading;
using System.Diagnostics;

using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Documents;

using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsPresentation;

using Touchless.Vision.Camera;

using PelveNex.GMapCustomMarkers;
#endregion

namespace PelveNex
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
        #region map methods
        /// <summary>
        /// Runs after the map zoom changes. Because the ring's radius is stored in metres, its
        /// pixel size must be recomputed at each zoom level.
        /// </summary>
        private void MainMap_OnMapZoomChanged()
        {
             // While following is on, the copter marker is moved to the map's current centre
             // position.
             if (_bFollowCopter) _setCopterData(MainMap.Position);
             // The slider is only written when it differs from the map, and
             // sliderMapZoom_ValueChanged only writes the map when it differs from the slider, so
             // the two handlers do not set each other in an endless loop.
             if ((int)sliderMapZoom.Value != MainMap.Zoom) sliderMapZoom.Value = MainMap.Zoom;
             // update circle
             if (cWPBound != null && cWPBound.Tag != null) UpdateCircle(cWPBound);

        }

        /// <param name="p"></param>
        private void _setCopterData(PointLatLng p)
        {
            // Marker and text updates run on the UI thread. The distance check below runs on the
            // calling thread and only sends its UI writes through the dispatcher.
            this.Dispatcher.Invoke(() =>
            {
                copter.Position = p;
                ((CustomMarkerCopter)copter.Shape).setText(p.Lat.ToString("0.#######°") + Environment.NewLine + p.Lng.ToString("0.#######°"));
                // Location data Textboxes
                textBoxLat_currentPos.Text = p.Lat.ToString() + "°";
                textBoxLng_currentPos.Text = p.Lng.ToString() + "°";
            });
            // update distance to copter
            if ((home != null) && (MainMap.Markers.Contains(home)))
            {
                // The bearing from the copter to home is passed to the horizon view so it can
                // point toward home.
                this.Dispatcher.Invoke(() => HorizonView.rotateHome = GMapProviders.EmptyProvider.Projection.GetBearing(copter.Position, home.Position));
                // The projection gives the distance in kilometres, so it is multiplied by 1000 for
                // display and for the comparison with the metre threshold.
                double dist = GMapProviders.EmptyProvider.Projection.GetDistance(home.Position, copter.Position);

                this.Dispatcher.Invoke(() => tbTopDistanceHP.Text = (dist * 1000).ToString("0.0 m"));
                // Warn when copter is out of range
                if ((dist * 1000) < _dThresholdDistanceWarn)
                {
                    // Coming back inside the threshold resets the counter and the voice flag, so a
                    // later excursion must again last the full count before it warns.
                    _iDistanceJitter = 0;
                    _bVoiceDistanceActive = false;
                    if ((stbDistanceWarnAnim != null) && (_bAnimDistanceActive))
                    {
                        this.Dispatcher.Invoke(new Action(() => stbDistanceWarnAnim.Stop()));
                        _bAnimDistanceActive = false;
                    }
                }
                else
                {
                    // anti-jitter timer for distance anim and voice
                    if (_iDistanceJitter < (1000 / 50)) {
                        // The counter rises by one per out-of-range update, up to 1000 / 50 = 20.
                        // From 0 it reaches 20 on the 20th consecutive update, which is when the
                        // warning fires.
                        _iDistanceJitter += 1;
                    }
                    // fire anim and voice
                    if (_iDistanceJitter == (1000 / 50))
                    {
                        if ((stbDistanceWarnAnim != null) && (!_bAnimDistanceActive))
                        {
                            this.Dispatcher.Invoke(new Action(() => stbDistanceWarnAnim.Begin()));
                            _bAnimDistanceActive = true;
                        }

                        if (_bVoiceDistancePlay && !_bVoiceDistanceActive)
                        {
                            // The voice file path is built from the selected language folder.
                            // Playback is queued on the thread pool so the caller does not wait
                            // for it.
                            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(_mediaPlayer), @"Voice\" + _voiceLanguage[_iVoiceIndex] + @"\Distance.mp3");
                            _bVoiceDistanceActive = true;
                        }
                        // The counter moves to 21, which fails both the < 20 and == 20 tests, so
                        // the animation and voice fire once per excursion until the copter comes
                        // back in range.
                        _iDistanceJitter += 1;
                    }
                }
            }
        }
        /// <summary>
        ///     Resize copter, homepos and WP markers
        /// </summary>
        /// <param name="item"></param>
        /// <param name="value"></param>
        private void _setMapItemsSize(string item, double value)
        {
            // A uniform scale of value is used on both axes. Its centre is set per marker type
            // below; the home and waypoint centres match the negative offsets those markers are
            // placed with, so scaling pivots on the marker's map anchor.
            ScaleTransform sca = new ScaleTransform();
            sca.ScaleY = value;
            sca.ScaleX = value;

            TransformGroup tGrp = new TransformGroup();
            tGrp.Children.Add(sca);

            // Only "Copter", "Home" and "WP" are handled; any other string leaves every marker
            // unchanged.
            switch (item)
            {
                case "Copter":
                    if ((copter != null) && (copter.Shape != null))
                    {
                        ((ScaleTransform)(tGrp).Children[0]).CenterX = 26;
                        ((ScaleTransform)(tGrp).Children[0]).CenterY = 26;
                        copter.Shape.RenderTransform = tGrp;
                    }
                    break;
                case "Home":
                    if ((home != null) && (MainMap.Markers.Contains(home)))
                    {
                        ((ScaleTransform)(tGrp).Children[0]).CenterX = 16.5;
                        ((ScaleTransform)(tGrp).Children[0]).CenterY = 16.5;
                        home.Shape.RenderTransform = tGrp; home.Shape.InvalidateVisual();
                    }
                    break;
                case "WP":
                    // Only this branch goes through the dispatcher, because it walks the whole
                    // marker collection.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        ((ScaleTransform)(tGrp).Children[0]).CenterX = 11.5;
                        ((ScaleTransform)(tGrp).Children[0]).CenterY = 11.5;
                        for (int n = 0; n < MainMap.Markers.Count; n++)
                        {
                            GMapMarker m = MainMap.Markers[n];
                            // The exact-type comparison matches waypoint and active-waypoint
                            // shapes only, not derived types. Every match gets the same
                            // TransformGroup instance.
                            if ((m.Shape != null) && (m.Shape.GetType() == typeof(CustomMarkerWP) || m.Shape.GetType() == typeof(CustomMarkerWPActive)))
                            {
                                m.Shape.RenderTransform = tGrp;
                            }
                        }
                    }));
                   break;
            }
        }

        private void checkBoxFollowCopter_Click(object sender, RoutedEventArgs e)
        {
            _bFollowCopter = checkBoxFollowCopter.IsChecked.Value;
        }

        private void sliderMapZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast truncates the slider value, so 14.7 sets zoom 14. The comparison uses the
            // unrounded value.
            if (MainMap.Zoom != sliderMapZoom.Value) MainMap.Zoom = (int)sliderMapZoom.Value;
        }

        private void SliderCopterZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((copter != null) && (copter.Shape != null)) _setMapItemsSize("Copter", SliderCopterZoom.Value);
        }

        private void SliderWPZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Waypoint markers are only rescaled when the map holds more than two markers.
            if (MainMap.Markers.Count > 2) _setMapItemsSize("WP", SliderWPZoom.Value);
        }

        private void SliderHomeZoom_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((home != null) && (MainMap.Markers.Contains(home))) _setMapItemsSize("Home", SliderHPZoom.Value);
        }

        /// <summary>
        /// Puts the active waypoint marker on waypoint i.
        /// </summary>
        private void _setActiveWP(int i)
        {
            // Everything runs on the UI thread because it creates a shape and changes the marker
            // collection. i must be a valid index into wpList.
            this.Dispatcher.Invoke(() =>
            {
                // The active marker is created once and reused; later calls only move it and add
                // it back if it has been removed from the map.
                if (wpActiveMarker == null)
                {
                    wpActiveMarker = new GMapMarker(wpList[i].Position);
                    wpActiveMarker.Shape = new CustomMarkerWPActive(this, wpActiveMarker, "", 0);
                    wpActiveMarker.Offset = new Point(-11.5, -11.5);
                }
                wpActiveMarker.Position = wpList[i].Position;
                if (!MainMap.Markers.Contains(wpActiveMarker)) MainMap.Markers.Add(wpActiveMarker);
                // All waypoint shapes, including the active one, are rescaled so a new active
                // marker matches the current slider size.
                _setMapItemsSize("WP", SliderWPZoom.Value);
            });
        }

        /// <summary>
        /// Sets the home position to the copter's position; dragging the home marker moves it.
        /// </summary>
        private void _setHomePos()
        {
            // Any earlier home marker is removed first, so at most one home marker created here
            // stays on the map.
            if (home != null) MainMap.Markers.Remove(home);
            pHome = copter.Position;
            home = new GMapMarker(pHome);
            CustomMarker homeShape = new CustomMarker(this, home, "H", 0);
            // The capture flag is read by MainMap_StylusDown, which ignores touches while the home
            // marker is being dragged.
            homeShape.mouseCaptured += (isCaptured) => _WPisMouseCaptured = isCaptured;
            // After a drag, pHome follows the marker and the range ring's marker is moved to the
            // same point, so the ring stays centred on home.
            homeShape.newPosition += (m) =>
            {
                pHome = home.Position;
                if (cWPBound != null && cWPBound.Tag != null) ((GMapMarker)cWPBound.Tag).Position = pHome;
            };
            home.Shape = homeShape;
            home.Offset = new Point(-16.5, -16.5);
            MainMap.Markers.Add(home);
            _setMapItemsSize("Home", SliderHPZoom.Value);
            // The ring is rebuilt only when its checkbox is ticked and a positive range is set.
            // The previous ring's marker is removed first so that only one ring is drawn.
            if (checkBoxShowWPMaxRange.IsChecked == true && dWPMaxRange > 0)
            {
                if (cWPBound != null && cWPBound.Tag != null) MainMap.Markers.Remove(cWPBound.Tag as GMapMarker);
                createCircle(pHome, dWPMaxRange);
            }
        }

        /// <summary>
        /// Adds a ring of the given radius in metres around center; cWPBound keeps its marker in Tag.
        /// </summary>
        private void createCircle(PointLatLng center, double radius)
        {
            // The ring shape keeps its own marker in Tag, which is how UpdateCircle and the home
            // drag handler reach the marker's position and offset.
            GMapMarker m = new GMapMarker(center);
            cWPBound = new CustomMarker(this, m, "", 4);
            // With hit testing off, the ring does not take clicks or touches meant for the map and
            // markers beneath it.
            cWPBound.IsHitTestVisible = false;
            cWPBound.Tag = m;
            // The colour is taken from _colors at the index chosen in the ring colour combo box.
            cWPBound.setColor(_colors[comboBoxWPMaxRangeColor.SelectedIndex]);
            m.Shape = cWPBound;
            MainMap.Markers.Add(m);
            UpdateCircle(cWPBound, radius);
        }

        private void UpdateCircle(CustomMarker c)
        {
            // Uses the current dWPMaxRange, so a range change shows after the next zoom or update.
            UpdateCircle(c, dWPMaxRange);
        }

        /// <summary>
        /// Sizes the ring to the radius in pixels at the map's zoom and centres it on its point.
        /// </summary>
        private void UpdateCircle(CustomMarker c, double radius)
        {
            GMapMarker m = (GMapMarker)c.Tag;
            // The ground resolution is metres per pixel at this zoom and latitude, so r is the
            // radius in pixels. For example, 500 m at 2.5 m per pixel gives r = 200.
            double r = radius / GMapProviders.EmptyProvider.Projection.GetGroundResolution(MainMap.Zoom, m.Position.Lat);
            // Continuing the example, the shape becomes 400 by 400 pixels, and the offset of -200,
            // -200 puts its centre on the marker's point.
            c.Width = c.Height = 2 * r;
            m.Offset = new Point(-r, -r);
        }
        #endregion

        #region input methods
        /// <summary>
        /// The first stylus down is remembered as the primary finger. Any further stylus turns off
        /// map dragging, so a pinch zooms without also panning the map.
        /// </summary>
        private void MainMap_StylusDown(object sender, StylusDownEventArgs e)
        {
            if (!_WPisMouseCaptured)
            {
                int sId = e.StylusDevice.Id;
                var result = e.StylusDevice.Capture(MainMap);

                // -1 means no primary finger is recorded.
                if (iFirstStylusID == -1)
                {
                    iFirstStylusID = sId;
                }
                else
                {
                    MainMap.CanDragMap = false;
                }
            }
        }

        /// <summary>
        /// Lifting any stylus resets all pinch state, so the next touch starts a fresh gesture.
        /// </summary>
        private void MainMap_StylusUp(object sender, StylusEventArgs e)
        {
            MainMap.ReleaseStylusCapture();
            iFirstStylusID = -1;
            bFirstAccess = true;
            MainMap.CanDragMap = true;
            iZoom = 0;
        }

        /// <summary>
        /// The primary finger only updates pTouch1. Any other stylus updates pTouch2 and compares
        /// the finger distance with the one from the previous move.
        /// </summary>
        private void MainMap_StylusMove(object sender, StylusEventArgs e)
        {
            int sId = e.StylusDevice.Id;
            Point touchPoint = e.GetPosition(MainMap);
            //Checking if it is the first Finger
            if (sId == iFirstStylusID)
            {
                //Save the position of the first finger
                pTouch1.X = touchPoint.X;
                pTouch1.Y = touchPoint.Y;
            }

            //Checking if the second is touching, zooming etc.
            else if (iFirstStylusID > -1)
            {
                {
                    //Save the position of the second finger
                    pTouch2.X = touchPoint.X;
                    pTouch2.Y = touchPoint.Y;

                    //Calculating the length between the points
                    double dZoomdistance = (Point.Subtract(pTouch1, pTouch2)).Length;

                    // On the first move after a reset, dDistance holds an old value, so only the
                    // new distance is stored and no step is counted.
                    if (!bFirstAccess)
                    {
                        //if bigger to zoom-in
                        if (dZoomdistance > dDistance)
                        {
                            iZoom++;
                        }
                        //if smaller to zoom-out
                        else if (dZoomdistance < dDistance)
                        {
                            iZoom--;
                        }
                    }
                    //change the zoom
                    if (iZoom > 30)
                    {
                        iZoom = 0;
                        this.Dispatcher.Invoke(() =>
                            {
                                sliderMapZoom.Value = sliderMapZoom.Value + 1;
                            });
                    }
                    if (iZoom < -30)
                    {
                        iZoom = 0;
                        this.Dispatcher.Invoke(() => {  sliderMapZoom.Value = sliderMapZoom.Value - 1; });
                    }
                    // The current distance becomes the reference for the next move.
                    dDistance = dZoomdistance;
                    bFirstAccess = false;
                }
            }
        }
        #endregion

        #region UI
        private void cBoxTimingsDebug_DropDownClosed(object sender, EventArgs e)
        {
            // While _bCBInit is set, changes are ignored. The chosen item is a millisecond value
            // stored in units of 10 ms, so choosing 500 stores 50.
            if (!_bCBInit && cBoxTimingsDebug.SelectedIndex > -1) debugInterval = (byte)(Convert.ToInt16(cBoxTimingsDebug.SelectedItem) / 10);
        }

        private void cBoxTimingsNav_DropDownClosed(object sender, EventArgs e)
        {
            if (!_bCBInit && cBoxTimingsNav.SelectedIndex > -1) navctrlInterval = (byte)(Convert.ToInt16(cBoxTimingsNav.SelectedItem) / 10);
        }

        private void cBoxTimingsBl_DropDownClosed(object sender, EventArgs e)
        {
            if (!_bCBInit && cBoxTimingsBl.SelectedIndex > -1) blctrlInterval = (byte)(Convert.ToInt16(cBoxTimingsBl.SelectedItem) / 10);
        }

        private void cBoxTimingsOSD_DropDownClosed(object sender, EventArgs e)
        {
            if (!_bCBInit && cBoxTimingsOSD.SelectedIndex > -1) OSDInterval = (byte)(Convert.ToInt16(cBoxTimingsOSD.SelectedItem) / 10);
        }

        private void chkbAutoDbg_Click(object sender, RoutedEventArgs e)
        {
            // Changes made while _init is set are not stored.
            if (!_init) _debugDataAutorefresh = chkbAutoDbg.IsChecked.Value;
        }

        private void chkbAutoNav_Click(object sender, RoutedEventArgs e)
        {
            if (!_init)  _navCtrlDataAutorefresh = chkbAutoNav.IsChecked.Value;
        }

        private void chkbAutoBL_Click(object sender, RoutedEventArgs e)
        {
            if (!_init)  _blctrlDataAutorefresh = chkbAutoBL.IsChecked.Value;
        }

        private void chkbAutoOSD_Click(object sender, RoutedEventArgs e)
        {
            if (!_init) _OSDAutorefresh = chkbAutoOSD.IsChecked.Value;
        }

        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cBoxLiPoCells_DropDownClosed(object sender, EventArgs e)
        {
            if (cBoxLiPoCells.SelectedIndex > -1)
            {
                // The list starts at three cells, so index 0 means 3 cells and index 1 means 4.
                _LipoCells = cBoxLiPoCells.SelectedIndex + 3;
                _LipoMinMax();
            } 
        }
        private void chkbAutoLiPo_Click(object sender, RoutedEventArgs e)
        {
            _bLiPoAutoDetect = chkbAutoLiPoDetect.IsChecked.Value;
        }
        private void _LipoMinMax()
        {
            // The limits are 4.22 V and 3 V per cell; 4 cells give a range of 12 to 16.88 V. The
            // voltage bar and the warning slider are limited to this range.
            _dLipoVMax = _LipoCells*4.22;
            _dLipoVMin = _LipoCells*3;
            pbTopVoltage.Maximum = _dLipoVMax;
            pbTopVoltage.Minimum = _dLipoVMin;
            sliderThresholdVoltageWarn.Maximum = _dLipoVMax;
            sliderThresholdVoltageWarn.Minimum = _dLipoVMin;
         }

        private void cBoxMotors_DropDownClosed(object sender, EventArgs e)
        {
            if (cBoxMotors.SelectedIndex > -1)
            {
                // The list starts at three motors, so index 0 means 3 motors.
                _iMotors = cBoxMotors.SelectedIndex + 3;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The grid is sized to a fixed row height for one more row than the motor
                    // count; for example, 4 motors give about 107.94, and the surrounding grid is
                    // made 10 taller.
                    dgvMotors1.Height = 21.58730158730159 * (_iMotors + 1);
                    GridMotors.Height = (dgvMotors1.Height + 10);
                 }));
            }
        }

        /// <summary>
        /// Resize datagridview :(
        /// </summary>
        private void _setMotorGridSize()
        {
           // The fixed widths and height are only applied once the grid has at least three
           // columns.
           if (dgvMotors1.Columns.Count > 2)
           {
                dgvMotors1.Columns[0].Width = 24;
                dgvMotors1.Columns[1].Width = 50;
                dgvMotors1.Columns[2].Width = 50;
                dgvMotors1.Height = 21.58730158730159 * (_iMotors + 1);
                GridMotors.Height = (dgvMotors1.Height + 10);
           }
        }
        #endregion

        #region RichTextBox methods

        /// <param name="msgtype"></param>
        /// <param name="msg"></param>
        private void Log(LogMsgType msgtype, string msg)
        {
            // The text is appended at the end of the document in the colour stored for the message
            // type's enum value. A "\r" is then added so the next message starts on its own line,
            // and the view scrolls to the end.
            this.Dispatcher.Invoke(new Action(() =>
            {
                TextRange textRange = new TextRange(
                rtfTerminal.Document.ContentEnd, rtfTerminal.Document.ContentEnd);
                textRange.Text = msg;
                textRange.ApplyPropertyValue(
                    TextElement.ForegroundProperty,
                    new SolidColorBrush(LogMsgTypeColor[(int)msgtype]));
                rtfTerminal.AppendText("\r");
                rtfTerminal.ScrollToEnd();
            }));
        }
        /// <param name="msgtype"></param>
        /// <param name="msg"></param>
        private void ErrorLog(LogMsgType msgtype, string msg, string linkURL, string linkName)
        {
            // Each entry is one paragraph with a black time stamp, the message in its type colour,
            // and a hyperlink. The hyperlink gets text, an address and a click handler only when
            // both link strings are non-empty, so it stays empty otherwise.
            this.Dispatcher.Invoke(new Action(() =>
            {
                Paragraph p1 = new Paragraph();
                p1.Margin = new Thickness(0);

                Hyperlink RTFHLink = new Hyperlink();
                if ((linkURL != "") && (linkName != ""))
                {
                    RTFHLink.IsEnabled = true;
                    RTFHLink.Inlines.Add(linkName);
                    RTFHLink.NavigateUri = new Uri(linkURL);
                    // Clicking the link hands its address to Process.Start, which opens it with
                    // the system's default handler.
                    RTFHLink.RequestNavigate += (sender, args) => Process.Start(args.Uri.ToString());
                }

                p1.Foreground = new SolidColorBrush(LogMsgTypeColor[(int)msgtype]);
                Run r1 = new Run("[" + DateTime.Now.ToLongTimeString() + "]: "); r1.Foreground = new SolidColorBrush(Colors.Black);
                p1.Inlines.Add(r1);
                p1.Inlines.Add(msg);
                p1.Inlines.Add(RTFHLink);
                rtfError.Document.Blocks.Add(p1);
                rtfError.ScrollToEnd();
            }));
        }

        /// <summary>
        /// Deletes the first case-insensitive match of s together with the rest of its line. If the
        /// next line starts with "http", that line is deleted as well.
        /// </summary>
        private void _clearErrorLog(string s)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                TextRange searchRange = new TextRange(rtfError.Document.ContentStart, rtfError.Document.ContentEnd);
                TextRange foundRange = FindTextInRange(searchRange, s);
                int n = searchRange.Text.IndexOf(s, StringComparison.OrdinalIgnoreCase);
                if (n > -1)
                {
                    int rLen = 0;
                    int rN = searchRange.Text.IndexOf('\r', n);
                    // If there is no line break after the match, nothing is deleted.
                    if (rN > 0)
                    {
                        // The deleted length is rLen - n, which runs from the match through the
                        // line break. For example, with "Err" found at n = 4 and the break at 9,
                        // rLen is 10 and six characters are removed.
                        rLen = rN + 1;
                        int h = searchRange.Text.IndexOf("http", rN);
                        if (h == rLen)
                        {
                            int rN1 = searchRange.Text.IndexOf('\r', rLen);
                            if (rN1 > rLen)
                            {
                                rLen = rN1 + 1;
                                rtfError.Selection.Select(
                                       rtfError.Document.ContentStart.GetPositionAtOffset(n),
                                       GetTextPositionAtOffset(rtfError.Document.ContentStart.GetPositionAtOffset(n), rLen - n));
                                rtfError.Selection.Text = string.Empty;
                                // _bErrorLog is cleared when the text run before the document end
                                // is shorter than two characters, which is taken as an empty log.
                                if (rtfError.Document.ContentEnd.GetTextRunLength(LogicalDirection.Backward) < 2) _bErrorLog = false;
                            }
                        }
                        else
                        {
                            rtfError.Selection.Select(
                            rtfError.Document.ContentStart.GetPositionAtOffset(n),
                            GetTextPositionAtOffset(rtfError.Document.ContentStart.GetPositionAtOffset(n), rLen - n));
                            rtfError.Selection.Text = string.Empty;
                            if (rtfError.Document.ContentEnd.GetTextRunLength(LogicalDirection.Backward) < 2) _bErrorLog = false;
                        }
                    }
                }
            }));
        }

        public TextRange FindTextInRange(TextRange searchRange, string searchText)
        {
            // Searches for the first instance of searchText, starting from StartPosition
            // Sets and returns a TextRange spanning the found text, or returns null

            int offset = searchRange.Text.IndexOf(searchText, StringComparison.OrdinalIgnoreCase);
            // Offsets count only text characters. GetTextPositionAtOffset turns them into pointers
            // while skipping element boundaries.
            if (offset < 0)
                return null;  // Not found
            else
            {
                // Get the range for the text found
                TextPointer start = GetTextPositionAtOffset(searchRange.Start, offset);
                TextRange foundRange = new TextRange(start, GetTextPositionAtOffset(start, searchText.Length));
                return foundRange;
            }
        }

        private TextPointer GetTextPositionAtOffset(TextPointer position, int characterCount)
        {
            // Searches for the closest forward TextPointer which is at the specified offset from TextPointer

            while (position != null)
            {
                // Only text runs use up characterCount. Element starts and ends are stepped over,
                // so paragraph and inline boundaries are not counted as characters.
                if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
                {
                    int count = position.GetTextRunLength(LogicalDirection.Forward);
                    if (characterCount <= count)
                    {
                        return position.GetPositionAtOffset(characterCount);
                    }

                    characterCount -= count;
                }

                TextPointer nextContextPosition = position.GetNextContextPosition(LogicalDirection.Forward);
                // If the document ends before the count is used up, the last position is returned
                // instead of null.
                if (nextContextPosition == null)
                    return position;

                position = nextContextPosition;
            }

            return position;
        }


        #endregion

        #region serial methods

        /// <summary>
        /// Each non-empty message increments _iLifeCounter. A message that starts with '#' is
        /// parsed as a controller frame. Any other message is logged as ASCII text, and if a '#'
        /// appears later in it, the part from there on is processed again as a separate message.
        /// </summary>
        private void processMessage(byte[] message)
        {
            if (message.Length != 0)
            {
                _iLifeCounter++;
                string s1 = new string(Encoding.ASCII.GetChars(message, 0, (int)message.Length));

                char cmd;
                byte ctrl;
                byte[] dataset;

                byte[] remainderBytes = null;
              
                // Is it a FC message or plain ASCII NC message
                if (message[0] != '#')
                {
                    // Look if there are NC message with #
                    int n1 = -1;
                    for (int i = 0; i < message.Length; i++)
                    {
                        if (message[i] == '#')
                        {
                            n1 = i;
                            break;
                        }

                    }
                    // message[0] is not '#' here, so n1 > 0 simply means a '#' was found.
                    if (n1 > 0)
                    {
                        // split it up
                        s1 = new string(Encoding.ASCII.GetChars(message, 0, n1));
                        remainderBytes = new byte[message.Length - n1];
                        Buffer.BlockCopy(message, n1, remainderBytes, 0, message.Length - n1);
                    }
                    // log 
                    s1 = s1.Trim('\0', '\n', '\r');
                    if (s1.Length > 0) Log(LogMsgType.Normal, s1);
                    // working with remainderBytes
                    if (remainderBytes != null)
                    {
                        s1 = new string(Encoding.ASCII.GetChars(remainderBytes, 0, remainderBytes.Length));  
                        // The recursive call counts the remainder as another message. It also
                        // handles further text and '#' splits inside the remainder the same way.
                        processMessage(remainderBytes);
                    }
                }
                else
                {
                    // The parser returns the command letter, the controller address and the
                    // payload. A ctrl value of 255 is treated as a CRC error.
                    FlightControllerMessage.ParseMessage(message, out cmd, out ctrl, out dataset);
                    //check crc in parent MW class
                    if (ctrl == 255)
                     {
                         // crcError counts consecutive CRC errors, since any frame without the
                         // error resets it to 0.
                         crcError++;
                       }
                    else crcError = 0;
                    this.Dispatcher.Invoke(() => tbCrc.Text = crcError.ToString());

                    // Only addresses 1 and 2 update the controller display. Address 1 shows FC and
                    // offers the switch to NC, and address 2 shows NC and hides that switch.
                    if ((ctrl > 0) && (ctrl < 3))
                    {
                        // The UI is only updated when the address differs from the last one
                        // recorded.
                        if (ctrl != _iCtrlAct)
                        {
                            _iCtrlAct = ctrl;
                            switch (ctrl)
                            {
                                case 1:
                                    this.Dispatcher.Invoke(() => tbCtrl.Text = "FC");
                                    this.Dispatcher.Invoke(() => buttonSwitchNC.Visibility = Visibility.Visible);
                                    this.Dispatcher.Invoke(() => labelSwitchToNavi.Visibility = Visibility.Visible);
                                    break;
                                case 2:
                                    this.Dispatcher.Invoke(() => tbCtrl.Text = "NC");
                                    this.Dispatcher.Invoke(() => buttonSwitchNC.Visibility = Visibility.Hidden);
                                    this.Dispatcher.Invoke(() => labelSwitchToNavi.Visibility = Visibility.Hidden);
                                    break;
                                default:
                                    this.Dispatcher.Invoke(() => tbCtrl.Text = "NA");
                                    break;
                            }
                        }
                    }
                    if ((dataset != null) && (dataset.Length > 0))
                    {
                        // convert byte received as string 
                        string s = new string(Encoding.ASCII.GetChars(dataset, 1, dataset.Length - 1));
                        s = s.Trim('\0', '\n');

                        // Each command letter is sent to its handler. 'I', 'J', 'N' and any letter
                        // not listed are ignored.
                        switch (cmd)
                        {
                            case 'D':
                                _processDebugVals(ctrl, dataset);
                                break;
                            case 'V':
                                _processVersion(ctrl, dataset);
                                break;
                            case 'K':
                                _processBLCtrl(dataset);
                                break;
                            case 'M':
                                _processLicense(dataset);
                            break;
                            case 'O':
                                // The first payload byte selects the parser: values below 10 go to
                                // _processNCData, and all others go to _processNCDataV2.
                                if (dataset[0] < 10) _processNCData(dataset); else _processNCDataV2(dataset);
                                break;
                            case 'L':
                                _processOSDSingle(dataset);
                                break;
                            case 'H':
                                _processOSDAuto(dataset);
                                break;
                            case 'X':
                                _processWPData(dataset);
                                break;
                            case 'W':
                                // The waypoint count is taken from the first payload byte.
                                _iWPCount = dataset[0];
                                break;
                            case 'I': break;
                            case 'J': break;
                            case 'N': break;
                        }
                    }
                }
            }
        }

        private void _processLabelNames(string s)
        {
        }


        #endregion
  }
}
