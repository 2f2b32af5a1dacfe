using System;
using System.Runtime.InteropServices;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// Stores an ordered pair of double-precision floating-point numbers,
	/// the width and height of a rectangle. (see SizeF)
	/// </summary>
	[Serializable]
	[ComVisible(true)]
	public struct SizeD
	{
		private double m_Width;
		private double m_Height;

		/// <summary>
		/// The width of this <see cref="SizeD"/>.
		/// </summary>
		public double Width
		{
			get{return this.m_Width;}
			set{this.m_Width = value;}
		}

		/// <summary>
		/// The height of this <see cref="SizeD"/>.
		/// </summary>
		public double Height
		{
			get{return this.m_Height;}
			set{this.m_Height = value;}
		}
	}
}
