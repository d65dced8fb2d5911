// Stand-in for Unity's UnityEngine.AndroidJavaObject and AndroidJavaClass (no Java VM): answers the few Java calls the game makes.
using System;
using System.Globalization;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		private readonly string m_className;

		internal AndroidJavaObject(string className)
		{
			m_className = className;
		}

		/// <summary>
		/// Only Locale.getCountry is answered; any other method throws NotSupportedException, where
		/// Unity would call into Java.
		/// </summary>
		public T Call<T>(string methodName, params object[] args)
		{
			if (m_className == "java.util.Locale" && methodName == "getCountry")
			{
				return (T)(object)CountryCode();
			}
			throw new NotSupportedException("No Java method " + m_className + "." + methodName);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			if (m_className == "java.util.Locale" && methodName == "getDefault")
			{
				return (T)(object)new AndroidJavaObject("java.util.Locale");
			}
			throw new NotSupportedException("No static Java method " + m_className + "." + methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			if (m_className == "android.os.Build$VERSION" && fieldName == "SDK_INT")
			{
				// Android 11.
				return (T)(object)30;
			}
			throw new NotSupportedException("No static Java field " + m_className + "." + fieldName);
		}

		/// <summary>
		/// Empty: there is no Java reference to release.
		/// </summary>
		public void Dispose()
		{
		}

		/// <summary>The machine's region from the current culture; "US" when it names none.</summary>
		private static string CountryCode()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			if (string.IsNullOrEmpty(culture.Name))
			{
				return "US";
			}
			try
			{
				return new RegionInfo(CultureInfo.CreateSpecificCulture(culture.Name).Name).TwoLetterISORegionName;
			}
			catch (ArgumentException)
			{
				return "US";
			}
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
