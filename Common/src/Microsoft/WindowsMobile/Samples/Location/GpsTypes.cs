namespace Microsoft.WindowsMobile.Samples.Location
{
	using System;

	/// <summary>
	/// Two 32-bit halves laid out like the native FILETIME, low part first, so the struct can cross
	/// a native call unchanged.
	/// </summary>
	struct FileTime
	{
		int dwLowDateTime;
		int dwHighDateTime;
	};
	/// <summary>
	/// Defines the quality of the fix.
	/// </summary>
	internal enum FixQuality
	{
		Unknown = 0,
		Gps = 1,
		DGps = 2
	};
	/// <summary>
	/// Defines the mode of selection for the fix.
	/// </summary>
	internal enum FixSelection
	{
		Unknown = 0,
		Auto = 1,
		Manual = 2
	};
	/// <summary>
	/// Type of fix provided.
	/// </summary>
	internal enum FixType
	{
		Unknown = 0,
		XyD = 1,
		XyzD = 2
	};
	/// <summary>
	/// Standard system time
	/// </summary>
	internal struct SystemTime
	{
		/// <summary>
		/// Int16 fields in this order match the native SYSTEMTIME layout; reordering or widening
		/// them breaks marshalling.
		/// </summary>
		internal Int16 year;
		internal Int16 month;
		internal Int16 dayOfWeek;
		internal Int16 day;
		internal Int16 hour;
		internal Int16 minute;
		internal Int16 second;
		internal Int16 millisecond;
	};

	/// <summary>
	/// Event handler for when the device state changed.
	/// </summary>
	/// <param name="sender">Sender that raised the event.</param>
	/// <param name="args">Event data</param>		
	public delegate void DeviceStateChangedEventHandler(object sender, DeviceStateChangedEventArgs args);

	/// <summary>
	/// Event handler for when the location of the device changed.
	/// </summary>
	/// <param name="sender">Sender that raised the event.</param>
	/// <param name="args">Event data</param>
	public delegate void LocationChangedEventHandler(object sender, LocationChangedEventArgs args);
}
