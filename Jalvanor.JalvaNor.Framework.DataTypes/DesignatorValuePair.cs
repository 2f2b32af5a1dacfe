/*
 * Pairs a string designator with a value of any type so both travel and compare as one unit.
 * Equality and hashing use both parts, while ToString shows only the designator.
 */
using System;
using System.Xml.Serialization;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// Object to combine a string (designator) with any type (value).
	/// </summary>
	[Serializable]
	[XmlType(AnonymousType = true)]
	public class DesignatorValuePair<T>
	{
		/// <summary>
		/// Starts as an empty string rather than null, so an instance made by the parameterless
		/// constructor, which XmlSerializer needs, has a usable designator.
		/// </summary>
		string m_Designator = "";
		T m_Value;
		
		public DesignatorValuePair()
		{
		}
		
		public DesignatorValuePair(string Designator, T Value)
		{
			m_Designator = Designator;
			m_Value = Value;
		}

		public string Designator
		{
			get{return m_Designator;}
			set{m_Designator = value;}
		}

		public T Value
		{
			get{return m_Value;}
			set{m_Value = value;}
		}

		public override bool Equals(Object obj)
		{
			DesignatorValuePair<T> DVP = obj as DesignatorValuePair<T>;

			if (DVP == null)
			{
				return false;
			}

			// Object.Equals copes with null on either side, so two pairs whose values are both
			// null count as equal here.
			if (!Object.Equals(this.Value, DVP.Value))
			{
				return false;
			}

			if (this.Designator != DVP.Designator)
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode()
		{
			// A null part adds 0 to the XOR, so a pair with null designator and null value hashes
			// to 0.
			return (this.Designator == null ? 0 : this.Designator.GetHashCode()) ^ (this.Value == null ? 0 : this.Value.GetHashCode());
		}

		public override string ToString()
		{
			return this.m_Designator;
		}
	}
}
