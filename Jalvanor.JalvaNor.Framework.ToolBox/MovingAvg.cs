/*
 * Keeps the average of the last Steps values in a ring buffer with a running sum, so each AddValue
 * takes constant time: the overwritten slot is subtracted and the new value added. m_FirstStepsCnt
 * counts the filled slots up to the buffer length, so the average divides by how many values exist
 * so far. Preset and the InitialValue overloads fill every slot, so the window counts as full at
 * once.
 */
namespace Jalvanor.JalvaNor.Framework.ToolBox
{
    public  class MovingAvg
    {
        private int m_Index;
        /// <summary>
        /// Number of slots holding real values, from 0 to m_Items.Length; Avg divides by it.
        /// </summary>
        private int m_FirstStepsCnt;
        private double m_Sum;
        private double[] m_Items;
        
        public MovingAvg(int Steps)
        {
            if (Steps < 1)
                Steps = 1;

            m_Index = 0;
            m_FirstStepsCnt = 0;
            m_Sum = 0;
            m_Items = new double[Steps];
            for (int i = 0; i < m_Items.Length; i++)
                m_Items[i] = 0d; 
        }

        public MovingAvg(int Steps, double InitialValue)
        {
            if (Steps < 1)
                Steps = 1;

            m_Index = 0;
            m_FirstStepsCnt = Steps;
            m_Sum = 0;
            m_Items = new double[Steps];
            for (int i = 0; i < m_Items.Length; i++)
            {
                m_Items[i] = InitialValue;
                m_Sum += InitialValue;
            }
        }

        public double Avg
        {
            get 
            {
                // Before anything is added the sum is 0, so the else branch returns 0 without
                // dividing by zero.
                if (m_FirstStepsCnt > 0)
                    return m_Sum / m_FirstStepsCnt; //at the beginning the first steps have to be considered
                else
                    return m_Sum; 
            }
        }

        public void AddValue(double Value)
        {
            if (m_FirstStepsCnt < m_Items.Length)
                m_FirstStepsCnt++;

            // The index advances before the write, so from a fresh start the first value lands in
            // slot 1 (slot 0 when Steps is 1); empty slots hold 0, so the sum stays right. Example
            // with Steps 3: adding 3 and 6 gives 9/2 = 4.5; adding 9 gives 18/3 = 6; adding 12
            // overwrites the 3 and gives 27/3 = 9.
            m_Index++;
            m_Index %= m_Items.Length;
            m_Sum -= m_Items[m_Index]; //remove the outdated value           
            m_Items[m_Index] = Value; //store the new value
            m_Sum += Value; //add the new value to the sum
        }

        public void Clear()
        {
            m_Index = 0;
            m_FirstStepsCnt = 0;
            m_Sum = 0;
            for (int i = 0; i < m_Items.Length; i++)
                m_Items[i] = 0d; 
        }

        public void Preset(double InitialValue)
        {
            m_Index = 0;
            m_FirstStepsCnt = m_Items.Length;
            m_Sum = 0;
            for (int i = 0; i < m_Items.Length; i++)
            {
                m_Items[i] = InitialValue;
                m_Sum += InitialValue;
            }
        }

        public void SetSteps(int Steps)
        {
            if (Steps < 1)
                Steps = 1;

            // A new buffer replaces the old one, so all previous values are dropped and the window
            // starts empty.
            m_Items = null;
            m_Index = 0;
            m_FirstStepsCnt = 0;
            m_Sum = 0;
            m_Items = new double[Steps];
            for (int i = 0; i < m_Items.Length; i++)
                m_Items[i] = 0d; 
        }

        public void SetSteps(int Steps, double InitialValue)
        {
            if (Steps < 1)
                Steps = 1;

            m_Items = null;
            m_Index = 0;
            m_FirstStepsCnt = Steps;
            m_Sum = 0;
            m_Items = new double[Steps];
            for (int i = 0; i < m_Items.Length; i++)
            {
                m_Items[i] = InitialValue;
                m_Sum += InitialValue;
            }
        }
    }
}
