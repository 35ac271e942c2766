/*
 * Wraps a Gps device and passes its device-state and location changes to GpsState subscribers,
 * throttled: each change updates the cached state or position, then DoGpsState raises GpsState
 * with both cached values only if at least TimeInterval seconds have passed since the last raise.
 * Start opens the device, and Stop or the finalizer closes it.
 */
using System;
using Microsoft.WindowsMobile.Samples.Location;

namespace Common.GPS {
  public class GpsService {
    private int _timeInterval;
    private readonly Gps _gps;
    private GpsDeviceState _device;
    private GpsPosition _position;
    public event EventHandler<GpsServiceEventArgs> GpsState;
    /// <summary>
    /// MinValue makes the first change pass the interval check.
    /// </summary>
    private DateTime _lastStateTime = DateTime.MinValue;

    public GpsService(int timeInterval) {
      _timeInterval = timeInterval;
      _gps = new Gps();
      _gps.DeviceStateChanged += GpsDeviceStateChanged;
      _gps.LocationChanged += GpsLocationChanged;
    }

    ~GpsService() {
      Stop();
    }

    private void DoGpsState() {
      // With TimeInterval 5 and a raise at second 0, a change at second 3 only updates the cache,
      // while one at second 5 raises; the timestamp resets even with no subscribers.
      if (DateTime.Compare(DateTime.Now, _lastStateTime.AddSeconds(_timeInterval)) >= 0) {
        if (GpsState != null) GpsState(this, new GpsServiceEventArgs(_device, _position));
        _lastStateTime = DateTime.Now;
      }
    }

    private void GpsLocationChanged(object sender, LocationChangedEventArgs args) {
      _position = args.Position;
      DoGpsState();
    }

    private void GpsDeviceStateChanged(object sender, DeviceStateChangedEventArgs args) {
      _device = args.DeviceState;
      DoGpsState();
    }

    public int TimeInterval {
      get { return _timeInterval; }
      set { _timeInterval = value; }
    }

    public bool Opened {
      get { return _gps.Opened; }
    }

    public void Start() {
      _gps.Open();
    }

    public void Stop() {
      _gps.Close();
    }
  }

  

}
