using System;
using System.Linq;

namespace Microsoft.WindowsMobile.Samples.Location
{
    /// <summary>
    /// Utility class
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public Utils()
        {
        }

        /// <summary>
        /// Helper function encapsulation of the Win32 method LocalAlloc.
        /// </summary>
        /// <param name="byteCount">Bytes to allocate</param>
        /// <returns>pointer to the new memory</returns>
        public static IntPtr LocalAlloc(int byteCount)
        {
            //
            // Allocate requested memory, zero initialized
            //

            IntPtr memory = Win32.LocalAlloc(Win32.LMEM_ZEROINIT, byteCount);

            // LocalAlloc returns null on failure; this maps that to a managed exception.
            if (memory == IntPtr.Zero)
            {
                throw new OutOfMemoryException();
            }

            return memory;
        }

        /// <summary>
        /// Helper function encapsulation of the Win32 method LocalFree.
        /// </summary>
        /// <param name="hMem">pointer to the new memory to free</param>
        public static void LocalFree(IntPtr hMem)
        {
            IntPtr invalid = Win32.LocalFree(hMem);

            // LocalFree returns null on success and the handle back on failure.
            if (invalid != IntPtr.Zero)
            {
                throw new ArgumentException();
            }
        }
    }

    /// <summary>
    /// Imports of native memory functions from coredll.dll
    /// </summary>
    public class Win32
    {
        /// <summary>
        /// memory initialized to 0
        /// </summary>
        public const int LMEM_ZEROINIT = 0x0040;

        /// <summary>
        /// Import of the LocalAlloc C method from coredll.dll
        /// </summary>
        /// <param name="flags">flags passed into the method</param>
        /// <param name="byteCount">Bytes to allocate.</param>
        /// <returns>Pointer to the new memory.</returns>
        [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "#33", SetLastError = true)]
        public static extern IntPtr LocalAlloc(int flags, int byteCount);

        /// <summary>
        /// Import of the LocalFree C method from coredll.dll
        /// </summary>
        /// <param name="hMem">Pointer to the memory to free.</param>
        /// <returns>Always returns IntPtr.zero.</returns>
        [System.Runtime.InteropServices.DllImport("coredll.dll", EntryPoint = "#36", SetLastError = true)]
        public static extern IntPtr LocalFree(IntPtr hMem);


    }

    /// <summary>
    /// Provides degrees, minutes, and seconds coordinate units
    /// </summary>
    public class DegreesMinutesSeconds
    {
        private bool isPositive;
        private uint degrees;
        private uint minutes;
        private double seconds;

        public bool IsPositive
        {
            get
            {
                return this.isPositive;
            }
        }

        public uint Degrees
        {
            get
            {
                return this.degrees;
            }
        }

        public uint Minutes
        {
            get
            {
                return this.minutes;
            }
        }

        public double Seconds
        {
            get
            {
                return this.seconds;
            }
        }

        /// <param name="decimalDegrees">Value of degrees to convert to DegreesMinutesSeconds</param>
        public DegreesMinutesSeconds(double decimalDegrees)
        {
            // Zero counts as not positive, so 0 turns back into -0.0.
            this.isPositive = decimalDegrees > 0;
            // The cast cuts off the fraction: 55.7558 gives 55 degrees, then 0.7558*60 = 45.348
            // gives 45 minutes, then 0.348*60 = 20.88 seconds.
            this.degrees = (uint)Math.Abs(decimalDegrees);

            double minutes = ((Math.Abs(decimalDegrees) - Math.Abs(degrees)) * 60);

            this.minutes = (uint)minutes;
            this.seconds = ((minutes - this.minutes) * 60);
        }

        /// <param name="isPositive">true for a positive decimal degrees value</param>
        /// <param name="degrees">Degrees</param>
        /// <param name="minutes">Minutes</param>
        /// <param name="seconds">Seconds</param>
        public DegreesMinutesSeconds(bool isPositive, uint degrees, uint minutes, double seconds)
        {
            this.isPositive = isPositive;
            this.degrees = degrees;
            this.minutes = minutes;
            this.seconds = seconds;
        }

        /// <summary>
        /// Converts to decimal degrees format. 
        /// </summary>
        /// <returns>Decimal degrees value</returns>
        public double ToDecimalDegrees()
        {
            // Example: 55 + 45/60 + 20.88/3600 = 55.7558.
            double value = (this.degrees + (this.minutes / 60.0d) + (this.seconds / 3600));
            value = this.isPositive ? value : value * -1;

            return value;
        }

        /// <summary>
        /// String representation for display.  Uses degrees, minutes and seconds.
        /// </summary>
        /// <returns>String representation of the degrees, minutes and seconds</returns>
        public override string ToString()
        {
            return (this.isPositive ? "" : "-") + this.degrees + "d " + this.minutes + "' " + this.seconds + "\"";
        }
    
    }



}
