using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// Abstrakte Klasse zur Verfolgung von PropertyChanges.
	/// </summary>
	public abstract class PropertyMonitoring : INotifyPropertyChanged
	{
		// NotifyPropertyChanged: Disabled (default)
		private bool m_NotifyPropertyChangedSuspended = true;

		private bool m_Dirty = false;

		protected PropertyMonitoring()
		{
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Verwaltung des PropertyChanged-Event-Handlings (SuspendPropertyOnChanged).
		/// </summary>
		[XmlIgnore]
		[Bindable(false)]
		public bool NotifyPropertyChangedSuspended
		{
			get{return this.m_NotifyPropertyChangedSuspended;}
		}

		[XmlIgnore]
		[Bindable(true)]
		public bool Dirty
		{
			get{return this.m_Dirty;}
		}

		public void ResetDirty()
		{
			this.m_Dirty = false;
		}

		/// <summary>
		/// Unterdrückt das PropertyChanged-Event-Handling. Hilfreich bei Änderung mehrerer Properties.
		/// </summary>
		public void SuspendPropertyChanged()
		{
			this.m_NotifyPropertyChangedSuspended = true;
		}

		/// <summary>
		/// Macht die aktuellen Änderungen der geänderten Properties bekannt (PropertyChanged-Event).
		/// </summary>
		public void ResumePropertyChanged(bool Refresh)
		{
			this.m_NotifyPropertyChangedSuspended = false;
			if (Refresh)
			{
				this.OnPropertyChanged(String.Empty);
			}
		}

		/// <summary>
		/// Prüft und sendet ggf. ein PropertyChanged-Event.
		/// </summary>
		/// <param name="PropertyName">Name der Property als String, wie sie im Business-Object benutz wird.</param>
		/// <param name="CurrentValue">Aktueller Wert der Property.</param>
		/// <param name="NewValue">Neuer Wert der Property.</param>
		/// <returns>True=Property geändert, es wurde ggf. ein Event abgesetzt.</returns>
		protected bool CheckChangeProperty<T>(string PropertyName, ref T CurrentValue, ref T NewValue)
		{
			if ((Object)CurrentValue == null && (Object)NewValue == null)
			{
				return false;
			}
			else if (((Object)CurrentValue == null && (Object)NewValue != null)
				|| (!CurrentValue.Equals(NewValue)))
			{
				CurrentValue = NewValue;
				m_Dirty = true;

				if (!this.m_NotifyPropertyChangedSuspended)
				{
					this.OnPropertyChanged(PropertyName);
				}
				return true;
			}
			return false;
		}

		protected void OnPropertyChanged(string PropertyName)
		{
			if (PropertyChanged != null)
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
			}
		}
	}

	/// <summary>
	/// Message event handler.
	/// </summary>
	public delegate void MessageEventHandler(object sender, MessageEventArgs e);
}
