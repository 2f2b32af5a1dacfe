using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// Stores a set of four double-precision floating-point numbers that 
	/// represent the location and size of a rectangle. (see RectangleF)
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public struct RectD
	{
		/// <summary>
		/// Represents a <see cref="RectD"/> that has 
		/// <see cref="X"/> = 0, <see cref="Y"/> = 0, <see cref="Width"/> = 0, and 
		/// <see cref="Height"/> = 0. This field is read-only.
		/// </summary>
		public static readonly RectD Empty;
		
		private double m_X;
		private double m_Y;
		private double m_Width;
		private double m_Height;

		/// <summary>
		/// Initializes a new instance of the <see cref="RectD"/> structure
		/// from the specified location and size.
		/// </summary>
		/// 
		/// <param name="pt">
		/// A <see cref="PointD"/> that represents the upper-left corner of the rectangular region.
		/// </param>
		/// <param name="size">
		/// A <see cref="SizeD"/> that represents the width and height of the rectangular region.
		/// </param>
		public RectD(PointD pt, SizeD size)
		{
			this.m_X = pt.X;
			this.m_Y = pt.Y;
			this.m_Width = size.Width;
			this.m_Height = size.Height;
		}
		
		public RectD(RectD rect)
		{
			this.m_X = rect.X;
			this.m_Width = rect.Width;
			this.m_Y = rect.Y;
			this.m_Height = rect.Height;
		}

		/// <summary>
		/// Tests whether this <see cref="RectD"/> has a <see cref="Width"/> or a 
		/// <see cref="Height"/> of 0.
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			get{return ((this.Width == 0) || (this.Height == 0));}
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
		/// Left-Coordinate.
		/// </summary>
		[XmlIgnore]
		public double Left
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

		/// <summary>
		/// Top-Coordinate.
		/// </summary>
		[XmlIgnore]
		public double Top
		{
			get{return this.m_Y;}
			set{this.m_Y = value;}
		}

		/// <summary>
		/// Right-Coordinate.
		/// </summary>
		[XmlIgnore]
		public double Right
		{
			get{return this.m_X+this.m_Width;}
			set{this.m_Width = value-this.m_X;}
		}

		/// <summary>
		/// Bottom-Coordinate.
		/// </summary>
		[XmlIgnore]
		public double Bottom
		{
			get{return this.m_Y+this.m_Height;}
			set{this.m_Height = value-this.m_Y;}
		}
		
		/// <summary>
		/// The width of this <see cref="RectD"/>, in floating-point units.
		/// </summary>
		public double Width
		{
			get{return this.m_Width;}
			set{this.m_Width = value;}
		}
		
		/// <summary>
		/// The height of this <see cref="RectD"/>, in floating-point units.
		/// </summary>
		public double Height
		{
			get{return this.m_Height;}
			set{this.m_Height = value;}
		}
		
		/// <summary>
		/// The coordinates of the upper-left corner of this <see cref="RectD"/>.
		/// </summary>
		[XmlIgnore]
		public PointD Location
		{
			get{return new PointD(this.Left, this.Top);}
			set
			{
				this.m_X = value.X;
				this.m_Y = value.Y;
			}
		}
		public void Normalize()
		{
			double dSwap = 0;

			if (this.Left > this.Right)
			{
				dSwap = this.Left;
				this.Left = this.Right;
				this.Right = dSwap;
			}
			if (this.Top > this.Bottom)
			{
				dSwap = this.Top;
				this.Top = this.Bottom;
				this.Bottom = dSwap;
			}
		}
	}
}
