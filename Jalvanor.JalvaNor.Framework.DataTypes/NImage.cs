using System.IO;
using System.Drawing;

namespace Jalvanor.JalvaNor.Framework.DataTypes
{
	/// <summary>
	/// Enthält Funktionen für die Klasse <I>Image</I>.
	/// </summary>
	public class NImage
	{
		public NImage()
		{
		}

		/// <summary>
		/// Creates a System.Drawing.Image from a given File
		/// </summary>
		/// <param name="Filename">Filename</param>
		/// <returns>Image</returns>
		public static Image ImageFromFile(string Filename)
		{
			Image img = null;
			FileStream fs = null;

			try
			{
				fs = new FileStream (Filename, FileMode.Open, FileAccess.Read);
				// The image reads its stream for its whole life: a copy in memory leaves the file free.
				MemoryStream ms = new MemoryStream();
				fs.CopyTo(ms);
				img = Image.FromStream(ms);
			}
			catch
			{
				img = null;
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}

			return img;
		}

		/// <summary>
		/// Creates a System.Drawing.Bitmap from a given File
		/// </summary>
		/// <param name="Filename">Filename</param>
		/// <returns>Bitmap</returns>
		public static Bitmap BitmapFromFile(string Filename)
		{
			Bitmap bm = null;
			FileStream fs = null;

			try
			{
				fs = new FileStream (Filename, FileMode.Open, FileAccess.Read);
				// The image reads its stream for its whole life: a copy in memory leaves the file free.
				MemoryStream ms = new MemoryStream();
				fs.CopyTo(ms);
				bm = Image.FromStream(ms) as Bitmap;
			}
			catch
			{
				bm = null;
			}
			finally
			{
				if (fs != null)
				{
					fs.Close();
				}
			}

			return bm;
		}
	}
}
