/*
 * Copies the GPS COM port chosen in the database into the system GPS multiplexer settings in the
 * local-machine registry. CheckConfigurations is the entry point, and it relies on the session
 * passed to the constructor for database access.
 */
using System;
using Microsoft.Win32;

namespace Common.Classes
{
	//
	//  Обработчик настроек приложения хранимых в БД.
	//
	public class ConfigManager
	{
		#region Fields
		AppSession appSession;
		AppSession AppSession
		{
			get { return appSession; }
			set { appSession = value; }
		}
		#endregion

		#region Registry Methods
		private static RegistryKey Key
		{
			get { 
			return Registry.LocalMachine.CreateSubKey(@"System\CurrentControlSet\GPS Intermediate Driver\Multiplexer"); }
		}

		private static void SetValue(string name, string value)
		{
			using (RegistryKey key = Key)
			{
				key.SetValue(name, value);
			}
		}

		private static string GetValue(string name)
		{
			using (RegistryKey	key = Key)
			{
				return (string)key.GetValue(name);
			}
		}
		#endregion

		#region Constructors
		public ConfigManager(AppSession appSession)
		{
			AppSession = appSession;
		}
		#endregion

		#region Methods

		//
		// Проверка настроек приложения
		//
		public void CheckConfigurations()
		{
			CheckGpsPort();
		}

		//
		// Проверка выбора порта для GPS
		//
		private void CheckGpsPort()
		{
			string portName = AppSession.DbHelper.GetConfValue("USER", "GpsCOMPort");

			if (string.IsNullOrEmpty(portName)) return;

			string value = string.Empty;
			value = GetValue("Index");

			// Only an existing, different Index is rewritten: if the registry has no Index, or it
			// already matches the database, nothing is written.
			if (string.IsNullOrEmpty(value) || string.Equals(value, portName)) 
				return;

			SetValue("Index", portName);
			// A port value of "3" writes Index "3" and DriverInterface "COM3:".
			SetValue("DriverInterface", string.Format("COM{0}:", portName));
		}

		#endregion
	}
}
