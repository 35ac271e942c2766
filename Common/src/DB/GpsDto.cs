/*
 * Mutable value type for one GPS point. Longitude and latitude are always present. The date,
 * speed, angle, altitude, satellite count and type fields are nullable, so a missing reading stays
 * distinct from zero.
 */
using System;

namespace Common.DB
{
    /// <summary>
    /// Because this is a struct, assigning or passing a GpsDto copies it, and setting a property on
    /// the copy leaves the original unchanged. default(GpsDto) has an empty Guid and coordinates of
    /// 0,0.
    /// </summary>
    public struct GpsDto
    {
        private Guid m_Id;
        private DateTime? m_PointDate;
        /// <summary>
        /// These two coordinates are not nullable, so a point that was never set reads as 0,0
        /// rather than as missing.
        /// </summary>
        private double m_Longitude;
        private double m_Latitude;
        private double? m_Speed;
        private double? m_Angle;
        private double? m_Altitude;
        private double? m_Satellites;
        private short? m_Type;
        private int? m_TypeId;

        public Guid Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }

        public DateTime? PointDate
        {
            get { return m_PointDate; }
            set { m_PointDate = value; }
        }

        public double Longitude
        {
            get { return m_Longitude; }
            set { m_Longitude = value; }
        }

        public double Latitude
        {
            get { return m_Latitude; }
            set { m_Latitude = value; }
        }

        public double? Speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public double? Angle
        {
            get { return m_Angle; }
            set { m_Angle = value; }
        }

        public double? Altitude
        {
            get { return m_Altitude; }
            set { m_Altitude = value; }
        }

        public double? Satellites
        {
            get { return m_Satellites; }
            set { m_Satellites = value; }
        }

        public short? Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        public int? TypeId
        {
            get { return m_TypeId; }
            set { m_TypeId = value; }
        }
    }
}
