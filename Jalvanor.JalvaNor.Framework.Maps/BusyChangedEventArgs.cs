/*
 * Carries a single busy flag as event data; the flag is set only at construction, is read-only
 * afterwards, and ToString renders it as "busy" or "ready".
 */
using System;


namespace Jalvanor.JalvaNor.Framework.Maps
{
    public class BusyChangedEventArgs : EventArgs
    {
        bool m_IsBusy;

        /// <summary>
        /// Leaves the flag at its default false, so IsBusy is false and ToString reports ready.
        /// </summary>
        public BusyChangedEventArgs() : base()
        {
        }

        public BusyChangedEventArgs(bool IsBusy) : base()
        {
            m_IsBusy = IsBusy;
        }

        public bool IsBusy
        {
            get { return m_IsBusy; }
        }

        public override string ToString()
        {
            if (m_IsBusy == true)
            {
                return "busy";
            }
            else
            {
                return "ready";
            }
        }
    }
}
