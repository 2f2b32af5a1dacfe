using System;
using System.Runtime.InteropServices;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// Represents an ordered pair of double-precision floating-point x- and y-coordinates
	/// that defines a point in a two-dimensional plane. (see PointF)
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public struct PointD
	{
		/// <summary>
		/// Represents a <see cref="PointD"/> that has <see cref="X"/> = 0 and <see cref="Y"/> = 0.
		/// This field is read-only.
		/// </summary>
		public static readonly PointD Empty;

		private double m_X;
		private double m_Y;

		/// <summary>
		/// Initializes a new instance of the <see cref="PointD"/> structure with the specified coordinates.
		/// </summary>
		public PointD(double x, double y)
		{
			this.m_X = x;
			this.m_Y = y;
		}

		/// <summary>
		/// The X-Coordinate.
		/// </summary>
		public double X
		{
			get{return this.m_X;}
			set{this.m_X = value;}
		}

		/// <summary>
		/// The Y-Coordinate.
		/// </summary>
		public double Y
		{
			get{return this.m_Y;}
			set{this.m_Y = value;}
		}
	}
}
