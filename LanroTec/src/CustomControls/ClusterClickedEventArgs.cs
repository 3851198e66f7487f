/*
 * Carries the position of a tapped map cluster to the map's ClusterClickedCommand; both values are
 * set once and then stay fixed.
 */
using System;

namespace LanroTec.CustomControls
{
    /// <summary>
    /// Position of a tapped cluster.
    /// </summary>
    public class ClusterClickedEventArgs : EventArgs
    {
        public ClusterClickedEventArgs(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }
}
