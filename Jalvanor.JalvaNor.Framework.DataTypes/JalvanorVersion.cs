using System;
using System.Xml.Serialization;
using System.Text;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// Enthält Funktionalitäten für die Darstellung einer 4-Parts-Version (P1.P2.P3.P4).
	/// 
	/// Als Grundlage dient die von Microsoft.NET bestehende Version. Der Build-Teil wird hier
	/// entweder vom Build- oder Revision-Teil bestimmt.
	/// 
	/// Kritierien:
	///		- Entweder wird nur der Build-Teil benutzt (BP1.BP2.BP2.100), 
	///		oder der Buid-Teil wird erneut unterteilt (BP1.BP2.BP2.BP4): BP1=Build.Revision
	///	-	Der 4. Teil wird immer genutzt und ist maximal 100 oder Null (=fest!)
	///		
	/// Funktions überladungen für bessere Darstellungen vorhanden.
	/// </summary>
	public class JalvanorVersion : ICloneable, IComparable, IComparable<JalvanorVersion>, IEquatable<JalvanorVersion>
	{
		private int m_P1Major = 0;
		private int m_P2Minor = 0;
		private int m_P3Build = 0;
		private int m_P4BetaRelease = 0;

		public JalvanorVersion() : this(0, 0, 0)
		{
		}

		/// <summary>
		/// Initialisiert das Objekt mit den Reihenfolgewerten.
		/// </summary>
		/// <param name="P1Major">Major-Wert (P1)</param>
		/// <param name="P2Minor">Minor-Wert (P2)</param>
		/// <param name="P3Build">Build-Wert (P3)</param>
		/// <param name="P4BetaRelease">Revision-/BetaRelease-Wert (P4)</param>
		public JalvanorVersion(int P1Major, int P2Minor, int P3Build, int P4BetaRelease)
		{
			m_P1Major = P1Major;
			m_P2Minor = P2Minor;
			m_P3Build = P3Build;
			m_P4BetaRelease = P4BetaRelease;

			// P4 (BetaRelease) Anteil ist default auf 100,
			// es sei denn es handelt sich um eine Beta-Version
			// "0" wäre deshalb falsch!
			if (m_P4BetaRelease < 1)
			{
				m_P4BetaRelease = 100;
			}
			else if (m_P4BetaRelease > 100)
			{
				m_P1Major = 0;
				m_P2Minor = 0;
				m_P3Build = 0;
				m_P4BetaRelease = 0;

				throw new Exception("Wrong P4BetaRelease!");
			}
		}

		/// <summary>
		/// Initialisiert das Objekt mit den Reihenfolgewerten.
		/// </summary>
		/// <param name="P1Major">Major-Wert (P1)</param>
		/// <param name="P2Minor">Minor-Wert (P2)</param>
		/// <param name="P3Build">Build-Wert (P3)</param>
		public JalvanorVersion(int P1Major, int P2Minor, int P3Build)
			: this(P1Major, P2Minor, P3Build, 100)
		{
		}

		/// <summary>
		/// Initialisiert das Objekt mit den System.Version Reihenfolgewerten (BP1.BP2.[BP3.BP4]).
		/// </summary>
		/// <param name="NetVersion">.NET-Version</param>
		public JalvanorVersion(System.Version NetVersion)
		{
			try
			{
				m_P1Major = NetVersion.Major;
				m_P2Minor = NetVersion.Minor;
				m_P3Build = Math.Max(0, NetVersion.Build);

				m_P4BetaRelease = NetVersion.Revision;

				// P4 (BetaRelease) Anteil ist default auf 100,
				// es sei denn es handelt sich um eine Beta-Version
				// "0" wäre deshalb falsch!
				if (m_P4BetaRelease < 1)
				{
					m_P4BetaRelease = 100;
				}
				else if (m_P4BetaRelease > 100)
				{
					throw new Exception();
				}
			}
			catch (Exception)
			{
				m_P1Major = 0;
				m_P2Minor = 0;
				m_P3Build = 0;
				m_P4BetaRelease = 0;

				throw new Exception("Can't parse NetVersion to JalvanorVersion!");
			}
		}

		/// <summary>
		/// Initialisiert das Objekt mit einer JalvanorVersions-String zur Interpretation.
		/// </summary>
		/// <param name="VersionString">Version im Form <I>P1.P2.P3</I> oder <I>P1.P2.P3.P4</I>.</param>
		public JalvanorVersion(string VersionString)
		{
			int Parts = 0;
			string[] strParts = null;
			string DummyVersion = String.Empty;

			try
			{
				// Dummy-Version, da Build-Version auch bis zu 4 Parts (Buid.Revision)
				// haben kann (BP1.BP2.[BP3.BP4]).
				// "beta" - String wird wie ein P4 (beta=4) interpretiert.
				DummyVersion = VersionString.ToLower().Replace("beta", ".").Trim();

				strParts = DummyVersion.Split(new Char[]{'.'});
				Parts = strParts.Length;

				if (Parts == 3)
				{
					m_P1Major = Int32.Parse(strParts[0]);
					m_P2Minor = Int32.Parse(strParts[1]);
					m_P3Build = Int32.Parse(strParts[2]);

					// 3 Parts - default to 100
					m_P4BetaRelease = 100;
				}
				else if (Parts == 4)
				{
					m_P1Major = Int32.Parse(strParts[0]);
					m_P2Minor = Int32.Parse(strParts[1]);
					m_P3Build = Int32.Parse(strParts[2]);
					m_P4BetaRelease = Int32.Parse(strParts[3]);

					// P4 (BetaRelease) Anteil ist default auf 100,
					// es sei denn es handelt sich um eine Beta-Version
					// "0" wäre deshalb falsch!
					if (m_P4BetaRelease < 1)
					{
						m_P4BetaRelease = 100;
					}
					else if (m_P4BetaRelease > 100)
					{
						throw new Exception();
					}
				}
				else
				{
					throw new Exception();
				}	
			}
			catch (Exception)
			{
				m_P1Major = 0;
				m_P2Minor = 0;
				m_P3Build = 0;
				m_P4BetaRelease = 0;
				
				throw new Exception("Can't parse string to JalvanorVersion!");
			}
		}

		/// <summary>
		/// Initialisiert das Objekt mit einem JalvanorVersion-Objekt.
		/// </summary>
		/// <param name="ObjectToCopy">JalvanorVersion-Objekt.</param>
		public JalvanorVersion(JalvanorVersion ObjectToCopy)
		{
			m_P1Major = ObjectToCopy.P1_Major;
			m_P2Minor = ObjectToCopy.P2_Minor;
			m_P3Build = ObjectToCopy.P3_Build;
			m_P4BetaRelease = ObjectToCopy.P4_BetaRelease;
		}

		/// <summary>
		/// Gibt den P1-Anteil.
		/// </summary>
		public int P1_Major
		{
			get{return m_P1Major;}
		}

		/// <summary>
		/// Gibt den P2-Anteil.
		/// </summary>
		public int P2_Minor
		{
			get{return m_P2Minor;}
		}

		/// <summary>
		/// Gibt den P3-Anteil.
		/// </summary>
		public int P3_Build
		{
			get{return m_P3Build;}
		}

		/// <summary>
		/// Gibt den P4-Anteil.
		/// </summary>
		public int P4_BetaRelease
		{
			get{return m_P4BetaRelease;}
		}

		public bool IsBeta
		{
			get
			{
				return (m_P4BetaRelease < 100);
			}
		}

		/// <summary>
		/// Gibt eine .NET-Version entsprechend der JalvanorVersion wieder.
		/// </summary>
		/// <returns>.NET-Version</returns>
		public System.Version GetSystemVersion()
		{
			return new System.Version(m_P1Major, m_P2Minor, m_P3Build, m_P4BetaRelease);
		}

		/// <summary>
		/// Parsed den als String übergebenen Wert in eine JalvanorVersion um.
		/// </summary>
		/// <param name="VersionString">Zu parsenden String.</param>
		/// <param name="Result">JalvanorVersion-Ergebnis.</param>
		/// <returns>True=OK, False=Fail.</returns>
		public static bool TryParse(string VersionString, out JalvanorVersion Result)
		{
			bool b = false;

			Result = null;

			try
			{
				Result = new JalvanorVersion(VersionString);
				b = true;
			}
			catch (Exception)
			{
				b = false;
			}

			return b;
		}

		/// <summary>
		/// Parsed die als System.Version übergebenen Werte in eine JalvanorVersion um.
		/// </summary>
		/// <param name="NetVersion">Zu parsende .NET-Version.</param>
		/// <param name="Result">JalvanorVersion-Ergebnis.</param>
		/// <returns>True=OK, False=Fail.</returns>
		public static bool TryParse(System.Version NetVersion, out JalvanorVersion Result)
		{
			bool b = false;

			Result = null;

			try
			{
				Result = new JalvanorVersion(NetVersion);
				b = true;
			}
			catch (Exception)
			{
				b = false;
			}

			return b;
		}

		/// <summary>
		/// Gibt die Version im Form <I>P1.P2.P3</I> bzw. <I>P1.P2.P3 betaP4</I> wieder.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder sb = new StringBuilder();

			sb.Append(m_P1Major.ToString());
			sb.Append("." + m_P2Minor.ToString());
			sb.Append("." + m_P3Build.ToString());
			if(IsBeta)
			{
				sb.Append(" beta" + m_P4BetaRelease.ToString());
			}

			return sb.ToString();
		}

		public object Clone()
		{
			return new JalvanorVersion(P1_Major, P2_Minor, P3_Build, P4_BetaRelease);
		}
		public int CompareTo(object ObjectToCompare)
		{
			if (ObjectToCompare == null)
			{
				return 1;
			}

			int iCompare = 1;
			JalvanorVersion V2 = ObjectToCompare as JalvanorVersion;
			if (V2 == null)
			{
				throw new ArgumentException("Object is not of type JalvanorVersion!", "ObjectToCompare");
			}

			if (this < V2)
			{
				iCompare = -1;
			}
			else if (this > V2)
			{
				iCompare = 1;
			}
			else
			{
				iCompare = 0;
			}

			return iCompare;
		}
		public int CompareTo(JalvanorVersion VersionToCompare)
		{
			if (VersionToCompare == null)
			{
				return 1;
			}

			if (this < VersionToCompare)
			{
				return -1;
			}
			else if (this > VersionToCompare)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// defines semantic equality
		/// </summary>
		public override bool Equals(object ObjectToCompare)
		{
			if (ObjectToCompare == null)
			{
				return false;
			}

			//--------------------------------
			// Equality via Parameters
			//--------------------------------
			JalvanorVersion VersionToCompare = ObjectToCompare as JalvanorVersion;
			if (VersionToCompare == null)
			{
				return false;
			}

			// Equals if all 4 Parts are equal
			return ((m_P1Major == VersionToCompare.P1_Major) 
				&& (m_P2Minor == VersionToCompare.P2_Minor) 
				&& (m_P3Build == VersionToCompare.P3_Build)
				&& (m_P4BetaRelease == VersionToCompare.P4_BetaRelease));

		}
		public bool Equals(JalvanorVersion VersionToCompare)
		{
			if (VersionToCompare == null)
			{
				return false;
			}

			// Equals if all 4 Parts are equal
			return ((m_P1Major == VersionToCompare.P1_Major) 
				&& (m_P2Minor == VersionToCompare.P2_Minor) 
				&& (m_P3Build == VersionToCompare.P3_Build)
				&& (m_P4BetaRelease == VersionToCompare.P4_BetaRelease));

		}

		/// <summary>
		/// Implementierung nach Jeff Richter aus CLR via C#
		/// </summary>
		public override int GetHashCode()
		{
			int iHash = 3;
			
			try
			{
				iHash ^= m_P1Major << 17;
				iHash ^= m_P2Minor << 11;
				iHash ^= m_P3Build << 5;
				iHash ^= m_P4BetaRelease ;
			}
			catch (Exception)
			{}
			
			return iHash;
		}

		public static bool operator ==(JalvanorVersion NV1, JalvanorVersion NV2)
		{
			if ((object)NV1 == (object)NV2)
			{
				return true;
			}
			else if ((object)NV1 == null || (object)NV2 == null)
			{
				return false;
			}
			else
			{
				return ((NV1.P1_Major == NV2.P1_Major) 
					&& (NV1.P2_Minor== NV2.P2_Minor)
					&& (NV1.P3_Build == NV2.P3_Build)
					&& (NV1.P4_BetaRelease == NV2.P4_BetaRelease));
			}
		}
		public static bool operator !=(JalvanorVersion NV1, JalvanorVersion NV2)
		{
			return !(NV1 == NV2);
		}

		public static bool operator >(JalvanorVersion NV1, JalvanorVersion NV2)
		{
			if ((object)NV1 == null || (object)NV2 == null)
			{
				return false;
			}

			//-------------
			// Major
			//-------------
			if (NV1.P1_Major > NV2.P1_Major)
			{
				return true;
			}
			else if (NV1.P1_Major < NV2.P1_Major)
			{
				return false;
			}
			//-------------
			// Minor
			//-------------
			if (NV1.P2_Minor > NV2.P2_Minor)
			{
				return true;
			}
			else if (NV1.P2_Minor < NV2.P2_Minor)
			{
				return false;
			}
			//-------------
			// Build
			//-------------
			if (NV1.P3_Build > NV2.P3_Build)
			{
				return true;
			}
			else if (NV1.P3_Build < NV2.P3_Build)
			{
				return false;
			}
			//-------------
			// BetaReleas
			//-------------
			if (NV1.m_P4BetaRelease > NV2.m_P4BetaRelease)
			{
				return true;
			}
			
			
			//-------------------
			// Default -> false
			//-------------------
			return false;
		}
		public static bool operator >=(JalvanorVersion NV1, JalvanorVersion NV2)
		{
			if ((object)NV1 == null || (object)NV2 == null)
			{
				return false;
			}
			//-------------
			// Major
			//-------------
			if (NV1.P1_Major > NV2.P1_Major)
			{
				return true;
			}
			else if (NV1.P1_Major < NV2.P1_Major)
			{
				return false;
			}
			//-------------
			// Minor
			//-------------
			if (NV1.P2_Minor > NV2.P2_Minor)
			{
				return true;
			}
			else if (NV1.P2_Minor < NV2.P2_Minor)
			{
				return false;
			}
			//-------------
			// Build
			//-------------
			if (NV1.P3_Build > NV2.P3_Build)
			{
				return true;
			}
			else if (NV1.P3_Build < NV2.P3_Build)
			{
				return false;
			}
			//-------------
			// BetaRelease
			//-------------
			if (NV1.P4_BetaRelease >= NV2.P4_BetaRelease)
			{
				return true;
			}
			
			// Default -> false
			return false;
		}

		public static bool operator <(JalvanorVersion NV1, JalvanorVersion NV2)
		{
			if ((object)NV1 == null || (object)NV2 == null)
			{
				return false;
			}
			//-------------
			// Major
			//-------------
			if (NV1.P1_Major < NV2.P1_Major)
			{
				return true;
			}
			else if (NV1.P1_Major > NV2.P1_Major)
			{
				return false;
			}
			//-------------
			// Minor
			//-------------
			if (NV1.P2_Minor < NV2.P2_Minor)
			{
				return true;
			}
			else if (NV1.P2_Minor > NV2.P2_Minor)
			{
				return false;
			}
			//-------------
			// Build
			//-------------
			if (NV1.P3_Build < NV2.P3_Build)
			{
				return true;
			}
			else if (NV1.P3_Build > NV2.P3_Build)
			{
				return false;
			}
			//-------------
			// BetaRelease
			//-------------
			if (NV1.m_P4BetaRelease < NV2.m_P4BetaRelease)
			{
				return true;
			}
			
			
			// Default -> false
			return false;
		}

		public static bool operator <=(JalvanorVersion NV1, JalvanorVersion NV2)
		{
			if ((object)NV1 == null || (object)NV2 == null)
			{
				return false;
			}
			//-------------
			// Major
			//-------------
			if (NV1.P1_Major < NV2.P1_Major)
			{
				return true;
			}
			else if (NV1.P1_Major > NV2.P1_Major)
			{
				return false;
			}
			//-------------
			// Minor
			//-------------
			if (NV1.P2_Minor < NV2.P2_Minor)
			{
				return true;
			}
			else if (NV1.P2_Minor > NV2.P2_Minor)
			{
				return false;
			}
			//-------------
			// Build
			//-------------
			if (NV1.P3_Build < NV2.P3_Build)
			{
				return true;
			}
			else if (NV1.P3_Build > NV2.P3_Build)
			{
				return false;
			}
			//-------------
			// BetaRelease
			//-------------
			if (NV1.m_P4BetaRelease <= NV2.m_P4BetaRelease)
			{
				return true;
			}
			
			// Default -> false
			return false;
		}
	}
}
