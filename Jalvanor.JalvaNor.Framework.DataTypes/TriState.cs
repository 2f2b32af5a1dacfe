/*
 * Holds a three-valued truth (false, unknown, true) whose meaning rests on the sign of the enum
 * value. The true, false, &, | and ! operators make it usable in if conditions and with && and ||,
 * where false wins an AND and true wins an OR. Implicit conversions from bool and from States,
 * plus an explicit one to bool, connect it to ordinary code.
 */
using System;
using System.Xml.Serialization;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// Enthält Funktionalität eines TriState-Wertes:<P>
	/// FALSE, UNKNOWN und TRUE.
	/// </summary>
	public struct TriState
	{
		public enum States
		{ 
			/// <summary>
			/// Every operator tests the sign of the cast value against zero, so these numbers must
			/// stay negative, zero and positive.
			/// </summary>
			FALSE = -1,
			UNKNOWN = 0,
			TRUE = 1
		}

		/// <summary>
		/// Zero is UNKNOWN, so a default-initialized TriState reads UNKNOWN.
		/// </summary>
		private TriState.States m_State;

		public const TriState.States FALSE = TriState.States.FALSE;
		public const TriState.States UNKNOWN = TriState.States.UNKNOWN;
		public const TriState.States TRUE = TriState.States.TRUE;

		#region Konstruktoren

		/// <summary>
		/// The constructors are private, so callers get instances through the implicit conversions
		/// from bool and States.
		/// </summary>
		private TriState(TriState.States State)
		{
			m_State = State;
		}

		private TriState(bool value)
		{
			if(value)
				m_State = TriState.States.TRUE;
			else
				m_State = TriState.States.FALSE;
		}

		#endregion
	
		#region Eigenschaften
		/// <summary>
		/// Gibt den TriState-Wert wieder.
		/// </summary>
		public TriState.States State
		{
			get{return this.m_State;}
			set{this.m_State = value;}
		}

		#endregion

		#region Boole'sche Operatoren
		/// <summary>
		/// Only TRUE passes, so an UNKNOWN value in an if statement takes the else branch.
		/// </summary>
		public static bool operator true(TriState x)
		{
			return ((int)x.m_State > 0);
		}

		/// <summary>
		/// Together with operator true, this makes &amp;&amp; return a FALSE left operand without
		/// evaluating the right.
		/// </summary>
		public static bool operator false(TriState x)
		{
			return ((int)x.m_State < 0);
		}

		/// <summary>
		/// Negation swaps TRUE and FALSE and leaves UNKNOWN unchanged.
		/// </summary>
		public static TriState operator !(TriState x)
		{
			if(x.m_State == TriState.States.FALSE)
				return new TriState(TriState.States.TRUE);
			else if(x.m_State == TriState.States.TRUE)
				return new TriState(TriState.States.FALSE);
			else
				return new TriState(TriState.States.UNKNOWN);
		}

		public static bool operator ==(TriState S1, TriState S2)
		{
			if ((Object)S1 == null && (Object)S2 == null)
			{
				return true;
			}
			else if ((Object)S1 == null || (Object)S2 == null)
			{
				return false;
			}
			else
			{
				return (S1.Equals(S2));
			}
		}
		public static bool operator !=(TriState S1, TriState S2)
		{
			if ((Object)S1 == null && (Object)S2 == null)
			{
				return false;
			}
			else if ((Object)S1 == null || (Object)S2 == null)
			{
				return true;
			}
			else
			{
				return !(S1.Equals(S2));
			}
		}


		/// <summary>
		/// Any FALSE decides the result, so UNKNOWN &amp; FALSE gives FALSE, while UNKNOWN &amp;
		/// TRUE stays UNKNOWN.
		/// </summary>
		public static TriState operator &(TriState x, TriState y)
		{
			if(((int)x.m_State > 0) && ((int)y.m_State > 0))
				return new TriState(TriState.States.TRUE);
			else if(((int)x.m_State < 0) || ((int)y.m_State < 0))
				return new TriState(TriState.States.FALSE);
			else
				return new TriState(TriState.States.UNKNOWN);
		}

		/// <summary>
		/// Any TRUE decides the result, so UNKNOWN | TRUE gives TRUE, while UNKNOWN | FALSE stays
		/// UNKNOWN.
		/// </summary>
		public static TriState operator |(TriState x, TriState y)
		{
			if(((int)x.m_State > 0) || ((int)y.m_State > 0))
				return new TriState(TriState.States.TRUE);
			else if(((int)x.m_State < 0) && ((int)y.m_State < 0))
				return new TriState(TriState.States.FALSE);
			else
				return new TriState(TriState.States.UNKNOWN);

		}

		#endregion
		#region Konvertierungsoperatoren

		public static implicit operator TriState(bool val)
		{
			return new TriState(val);
		}

		//  	convert from TriState to bool explicitly:
		public static explicit operator bool(TriState val)
		{
			// UNKNOWN converts to false, the same as FALSE, so the distinction is lost.
			return ((int)val.m_State > 0);
		}

		/// <summary>
		/// Lets the TRUE, FALSE and UNKNOWN constants be assigned straight to a TriState variable.
		/// </summary>
		public static implicit operator TriState(TriState.States val)
		{
			return new TriState(val);
		}

		public static implicit operator TriState.States(TriState val)
		{
			return (val.m_State);
		}

		#endregion

		/// <summary>
		/// Setzt den Status auf UNKNOWN.
		/// </summary>
		public void Reset()
		{
			m_State = TriState.States.UNKNOWN;
		}

		#region Überladungen
		public override bool Equals(Object obj)
		{
			if (!(obj is TriState))
			{
				return false;
			}
			else if (this.m_State == ((TriState)obj).m_State)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return m_State.ToString();
		}
		#endregion
	}
}
