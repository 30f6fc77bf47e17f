/*
 * Horizon control that maps Roll onto RollAngle and Pitch onto PitchAngle.Y, both negated. Pitch
 * is also scaled by 60/90 on the way in and restored on the way out.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelveNex.ArtificialHorizon
{
    /// <summary>
    /// Interaction logic for ArtificialHorizon.xaml
    /// </summary>
    public partial class ArtificialHorizon : UserControl
    {
        private double roll = 0, pitch = 0;
        public ArtificialHorizon()
        {
            InitializeComponent();
        }

        public double Roll { get { return -roll; } set { roll = -value; RollAngle.Angle = roll; } }
        /// <summary>
        /// For example, setting 45 stores -45*60/90 = -30 as the Y offset, and the getter returns
        /// -(-30)*90/60 = 45.
        /// </summary>
        public double Pitch { get { return -pitch * 90 / 60; } set { pitch = -value * 60 / 90; PitchAngle.Y = pitch; } }
        public double rotate { get { return Rotate.Angle; } set { Rotate.Angle = value; } }
        public double rotateHome { get { return RotateHome.Angle; } set { RotateHome.Angle = value; } }
    }
}
