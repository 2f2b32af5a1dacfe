/*
 * Holds proxy settings: a use flag, address, port, BypassOnLocal flag and optional user name,
 * password and domain. Every property setter goes through PropertyMonitoring.CheckChangeProperty,
 * which stores a differing value, sets Dirty and raises PropertyChanged only once
 * ResumePropertyChanged has lifted the suspension that is on by default. The copy constructor and
 * SetDefault write the fields directly and bypass all of that.
 */
using System;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// Type for handling proxy settings including property monitoring
	/// </summary>
	[Serializable]
	public class pmProxySettings : PropertyMonitoring
	{
		private bool m_UseProxy = false;
		private string m_ProxyAddress = String.Empty;
		private int m_ProxyPort = 0;
		private bool m_UsePassword = false;
		private string m_UserName = String.Empty;
		private string m_Password = String.Empty;
		private string m_Domain = String.Empty;
		private bool m_BypassOnLocal = false;
		
		public pmProxySettings()
		{
		}

		/// <summary>
		/// Copies values only: the new object starts with Dirty false and notifications suspended,
		/// and has no event subscribers. ObjectToCopy must not be null.
		/// </summary>
		public pmProxySettings(pmProxySettings ObjectToCopy)
		{
			this.m_BypassOnLocal = ObjectToCopy.BypassOnLocal;
			this.m_Domain = ObjectToCopy.Domain;
			this.m_Password = ObjectToCopy.Password;
			this.m_ProxyAddress = ObjectToCopy.ProxyAddress;
			this.m_ProxyPort = ObjectToCopy.ProxyPort;
			this.m_UsePassword = ObjectToCopy.UsePassword;
			this.m_UseProxy = ObjectToCopy.UseProxy;
			this.m_UserName = ObjectToCopy.UserName;
		}

		public bool UseProxy
		{
			get{return this.m_UseProxy;}
			// The setter's value is passed by ref because CheckChangeProperty takes both values by
			// ref. Assigning an equal value returns false and leaves Dirty untouched, while false
			// to true sets Dirty.
			set{this.CheckChangeProperty("UseProxy", ref m_UseProxy, ref value);}
		}
		
		public bool BypassOnLocal
		{
			get{return this.m_BypassOnLocal;}
			set{this.CheckChangeProperty("BypassOnLocal", ref m_BypassOnLocal, ref value);}
		}
		public bool UsePassword
		{
			get{return this.m_UsePassword;}
			set{this.CheckChangeProperty("UsePassword", ref m_UsePassword, ref value);}
		}

		public string ProxyAddress
		{
			get{return this.m_ProxyAddress;}
			// Assigning null counts as a change and is stored. Assigning null again afterwards is
			// treated as unchanged.
			set{this.CheckChangeProperty("ProxyAddress", ref m_ProxyAddress, ref value);}
		}
		public int ProxyPort
		{
			get{return this.m_ProxyPort;}
			set{this.CheckChangeProperty("ProxyPort", ref m_ProxyPort, ref value);}
		}
		public string UserName
		{
			get{return this.m_UserName;}
			set{this.CheckChangeProperty("UserName", ref m_UserName, ref value);}
		}
		public string Password
		{
			get{return this.m_Password;}
			set{this.CheckChangeProperty("Password", ref m_Password, ref value);}
		}
		public string Domain
		{
			get{return this.m_Domain;}
			set{this.CheckChangeProperty("Domain", ref m_Domain, ref value);}
		}

		/// <summary>
		/// Writes fields without setting Dirty or raising events, so bound controls see the reset
		/// only after a later ResumePropertyChanged(true).
		/// </summary>
		public void SetDefault()
		{
			m_UseProxy = false;
			m_BypassOnLocal = false;
			m_UsePassword = false;
			m_ProxyAddress = String.Empty;
			m_ProxyPort = 0;
			m_UserName = String.Empty;
			m_Password = String.Empty;
			m_Domain = String.Empty;
		}
	}
}
