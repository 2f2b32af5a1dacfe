using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// WinForms and the framework's singletons (LanguageManager, InputContainer) want one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Jalvanor.JalvaNor.Framework.Tests
{
    internal static class TestHelpers
    {
        /// <summary>
        /// Installs the UI thread's SynchronizationContext, as a WinForms program has it.
        /// </summary>
        public static void UseUIContext()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        /// <summary>
        /// Pumps the message queue until Done answers true or the time is up.
        /// </summary>
        public static bool PumpUntil(Func<bool> Done, int TimeoutMs)
        {
            DateTime end = DateTime.Now.AddMilliseconds(TimeoutMs);
            while (!Done())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            Application.DoEvents();
            return true;
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string NewTempFolder()
        {
            string path = Path.Combine(Path.GetTempPath(), "jalvanor-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        public static Bitmap Snapshot(Control Control)
        {
            Bitmap bitmap = new Bitmap(Control.Width, Control.Height);
            Control.DrawToBitmap(bitmap, new Rectangle(0, 0, Control.Width, Control.Height));
            return bitmap;
        }

        public static void AssertColor(Color Expected, Color Actual)
        {
            Assert.Equal(Expected.ToArgb(), Actual.ToArgb());
        }
    }
}
