/*
 * Loads DirectX presentation settings from the PresentParameters section of DXPicDevice.xml and
 * exposes them as static properties. Only Quality is writable. Every value is read once, during
 * type initialization, through XmlReaderUtility.ReadXMLvaluetag. It is converted to int, bool or
 * long and then kept in a static field, so later edits to the file are not seen. If a conversion
 * fails during initialization, the first access to any member throws TypeInitializationException.
 */
using System;
using UtilityLibrary;

namespace UtilityLibrary
{
public static class DirectXPictureDeviceConfig
	{
		static string _PercorsoRuntime = AppDomain.CurrentDomain.BaseDirectory;

		const string filexml="DXPicDevice.xml";

		/// <summary>
		/// Convert.ToInt16 limits these settings to the range -32768 to 32767 before they widen to
		/// int. A value such as 40000 throws OverflowException, and a null string yields 0.
		/// </summary>
		static int _BackBufferCount = Convert.ToInt16(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/BackBufferCount",filexml));
		static bool _Windowed = ConvertiTagXMLToBool(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/Windowed",filexml));
		static int _BackBufferFormat = Convert.ToInt16(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/BackBufferFormat",filexml));
		static int _BackBufferHeight = Convert.ToInt16(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/BackBufferHeight",filexml));
		static int _BackBufferWidth = Convert.ToInt16(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/BackBufferWidth",filexml));
		static bool _EnableAutoDepthStencil = ConvertiTagXMLToBool(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/EnableAutoDepthStencil",filexml));
		static int _AutoDepthStencilFormat = Convert.ToInt16(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/AutoDepthStencilFormat",filexml));
		/// <summary>
		/// This setting is read as Int64, unlike the other numeric settings, which all pass through
		/// Int16.
		/// </summary>
		static long _PresentationInterval = Convert.ToInt64(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/PresentationInterval",filexml));
		static int _SwapEffect = Convert.ToInt16(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/SwapEffect",filexml));
		static int _MultiSample = Convert.ToInt16(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/MultiSample",filexml));
		static int _quality = Convert.ToInt16(XmlReaderUtility.ReadXMLvaluetag("/DocumentElement/SettingsDeviceDirectX/PresentParameters/Quality",filexml));


		/// <summary>
		/// The comparison is exact and case-sensitive. "True" gives true, while "true", "1" or any
		/// other text gives false. A null argument throws NullReferenceException.
		/// </summary>
		private static bool ConvertiTagXMLToBool(string valore)
		{
			 if (valore.Equals("True")) return true;

			return false;

		}

		/// <summary>
		/// This is the only setting with a setter. The new value lives only in the static field and
		/// is never written back to the XML file.
		/// </summary>
		public static int Quality
		{
			get
			{
			    return _quality;
			}
			set
			{
				_quality = value;
			}
		}

        public static int BackBufferFormat
		{
			get
			{
			    return _BackBufferFormat;
			}
		}

		public static bool Windowed
		{
			get
			{
			    return _Windowed;
			}
		}
		public static int BackBufferCount
		{
			get
			{
			    return _BackBufferCount;
			}
		}
		public static int BackBufferHeight
		{
			get
			{
			    return _BackBufferHeight;
			}
		}
		public static int BackBufferWidth
		{
			get
			{
			    return _BackBufferWidth;
			}
		}

		public static bool EnableAutoDepthStencil
		{
			get
			{
			    return _EnableAutoDepthStencil;
			}
		}
		public static int AutoDepthStencilFormat
		{
			get
			{
			    return _AutoDepthStencilFormat;
			}
		}
		public static long PresentationInterval1
		{
			get
			{
			    return _PresentationInterval;
			}
		}
		public static int SwapEffect
		{
			get
			{
			    return _SwapEffect;
			}
		}
		public static int MultiSample
		{
			get
			{
			    return _MultiSample;
			}
		}
	}
}
