/*
 * Keeps per-user application settings as string values under one registry subkey of the current
 * user, opening that key afresh for every read and write through two private helpers. Each
 * property converts its stored string to a typed value on read and back to a string on write, and
 * falls back to a fixed default when the value is missing or will not parse.
 */
using System;
using Microsoft.Win32;

namespace Common.Classes
{
	//
	// Обработчик локальных настроек приложения (в реестре)
	//
	public class AppSettings
	{
		#region Консты
		private const string AppKeyName = "NorviTor";
		private const string SUB_KEY_NAME = @"Software";
		private const string DEFAULT_USER_NAME = "NorviTor";
		private const string DEFAULT_ROUTE_ACTION = "CreateRequest";
		private const string DEFAULT_CONNECTION_TYPE = "RemoteAuto";
		private const string DEFAULT_EPHEMERIS_URL = "http://service.mio-tech.com/eeservice/packedephemeris.ee";
		#endregion

		#region Registry Methods
		//
		// Возвращает ключ доступа к настройкам приложения
		//
		private RegistryKey AppKey()
		{
			// CreateSubKey opens the key or creates it when absent, so reads on a first run do not
			// fail; each call returns a new handle, and the callers dispose it.
			return Registry.CurrentUser.CreateSubKey(string.Format(@"{0}\{1}", SUB_KEY_NAME, AppKeyName));
		}

		//
		// Количество таблиц БД
		//
		public int ValidTablesCount
		{
			get
			{
				int ret = 0;
				// The value is stored as text, so "12" gives 12. A missing value gives "0", and
				// any text int.Parse rejects, such as "abc" or a number past int.MaxValue, leaves
				// the initial 0.
				string count = GetValue("ValidTablesCount", "0");
				try
				{
					ret = int.Parse(count);
				}
				catch
				{ }

				return ret;
			}
			set
			{
				SetValue("ValidTablesCount", value.ToString());
			}
		}

		//
		// Имя пользователя приложения
		//
		public string UserName
		{
			get { return GetValue("UserName", DEFAULT_USER_NAME); }
			set { SetValue("UserName", value); }
		}

		public string DefaultServerHost
		{
			get { return GetValue("DefaultServerHost", string.Empty); }
			set { SetValue("DefaultServerHost", value); }
		}

		public SyncConnType ConnectionType
		{
			get 
			{
				string connType = GetValue("ConnectionType", DEFAULT_CONNECTION_TYPE);
				SyncConnType ret;
				try{
					// Parsing ignores case, so "remoteauto" still reads as RemoteAuto; an unknown
					// name lands in the catch and also gives RemoteAuto.
					ret = (SyncConnType)Enum.Parse(typeof(SyncConnType), connType, true);
				}
				catch
				{ 
					ret = SyncConnType.RemoteAuto;
				}
				return ret;
			}
			set
			{
				SetValue("ConnectionType", value.ToString());
			}
		}
	
		public string ConnGprsEntry
		{
			get { return GetValue("ConnGprsEntry", string.Empty); }
			set { SetValue("ConnGprsEntry", value); }
		}
		
		//
		// Адрес загрузки данных GPS (эфемерид)
		//
		public string EphemerisUrl
		{
			get { return GetValue("EphemerisUrl", DEFAULT_EPHEMERIS_URL); }
			set { SetValue("EphemerisUrl", value); }
		}

		public string Printer
		{
			get { return GetValue("Printer", string.Empty); }
			set { SetValue("Printer", value); }
		}

		public RouteAction RouteDefaultAction
		{
			get 
			{
				string defaultAction = GetValue("RouteDefaultAction", DEFAULT_ROUTE_ACTION);
				RouteAction ret;
				try
				{
					// Uses the same case-insensitive parse as ConnectionType, and an unknown name
					// falls back to CreateRequest.
					ret = (RouteAction)Enum.Parse(typeof(RouteAction), defaultAction, true);
				}
				catch
				{
					ret = RouteAction.CreateRequest;
				}
				return ret;
			}
			set
			{
				SetValue("RouteDefaultAction", value.ToString());
			}
		}

		public bool AllowAutoScroll
		{
			get
			{
				// A missing value yields an empty string, which Boolean.Parse rejects, so the
				// setting reads as true until something is stored.
				string allow = GetValue("AllowAutoScroll", "");

				try
				{
					return Boolean.Parse(allow);
				}
				catch
				{
					return true;
				}
			}
			set
			{
				SetValue("AllowAutoScroll", value.ToString());
			}
		}

		public bool ShowUpDown
		{
			get
			{
				// Unlike AllowAutoScroll, a missing value reads as false through
				// Boolean.FalseString; only a stored value that fails to parse takes the catch and
				// gives true.
				string show = GetValue("ShowUpDown", Boolean.FalseString);
				try
				{
					return Boolean.Parse(show);
				}
				catch
				{
					return true;
				}
			}
			set
			{
				SetValue("ShowUpDown", value.ToString());
			}
		}

		public bool ShowKeyboardInDoc
		{
			get
			{
				// The registry name is spelled ShowKeybordInDoc in both the getter and the setter;
				// changing it in only one would stop reading back what the other writes.
				string allow = GetValue("ShowKeybordInDoc", "");

				try
				{
					return Boolean.Parse(allow);
				}
				catch
				{
					return true;
				}
			}
			set
			{
				SetValue("ShowKeybordInDoc", value.ToString());
			}
		}

		public bool ShowNotSpec
		{
			get
			{
				string allow = GetValue("ShowNotSpec", "");

				try
				{
					return Boolean.Parse(allow);
				}
				catch
				{
					return true;
				}
			}
			set
			{
				SetValue("ShowNotSpec", value.ToString());
			}
		}

		public bool FilterByNumberInDebet
		{
			get
			{
				string allow = GetValue("FilterByNumberInDebet", "");

				try
				{
					return Boolean.Parse(allow);
				}
				catch
				{
					return false;
				}
			}
			set
			{
				SetValue("FilterByNumberInDebet", value.ToString());
			}
		}

		private void SetValue(string name, string value)
		{
			using (RegistryKey key = AppKey())
			{
				key.SetValue(name, value);
			}
		}

		private string GetValue(string name, string defValue)
		{
			using (RegistryKey key = AppKey())
			{
				// RegistryKey.GetValue returns defValue only when the name is absent; SetValue
				// writes every value here as a string, which is what the cast expects.
				return (string)key.GetValue(name, defValue);
			}
		}
		#endregion
	}
}
