/*
 * Keeps a running average in constant space. For the first Steps values it is the exact mean of
 * the values added so far. After that, each new value is blended in with a fixed weight of
 * 1/Steps, so older values fade out gradually instead of dropping out of a window. The
 * constructors, Preset and SetSteps all set the same three fields, and Loading says how many
 * values the starting average is taken to represent.
 */
namespace Jalvanor.JalvaNor.Framework.ToolBox
{
    public  class LazyMovingAvg
    {
        private int m_ActualSteps;
        private double m_AvgValue;
        private int m_Steps = 3;
        /// <summary>
        /// Cached 1/m_ActualSteps, the weight that AddValue gives the newest value.
        /// </summary>
        private double m_1_ActualSteps = 1;



        public LazyMovingAvg(int Steps)
        {
            if (Steps < 1)
                Steps = 1;

            m_Steps = Steps;
            m_ActualSteps = 0;
            m_1_ActualSteps = 1;
            m_AvgValue = 0;
        }

        public LazyMovingAvg(int Steps, double InitialValue, int Loading)
        {
            if (Steps < 1)
                Steps = 1;

            m_Steps = Steps;

            // Loading is clamped to 1..Steps. For example, Steps 5 with Loading 8 treats
            // InitialValue as the mean of 5 values, so the next value gets weight 1/5.
            if (Loading < 1)
                Loading = 1;
            else  if (Loading > m_Steps)
                Loading = m_Steps;

            m_ActualSteps = Loading;
            m_1_ActualSteps = 1 / (double)m_ActualSteps;
            m_AvgValue = InitialValue;
        }

        public double Avg
        {
            get { return m_AvgValue; }
        }

        
        public void AddValue(double Value)
        {
            // The count grows before the weight is used, so the first value after Clear gets
            // weight 1 and replaces the 0 start value outright.
            if (m_ActualSteps < m_Steps)
            {
                m_ActualSteps++;
                m_1_ActualSteps = 1 / (double)m_ActualSteps;
            }
            // Example with Steps 3 from empty: adding 3 gives 3; 6 gives 0.5·6+0.5·3 = 4.5; 9
            // gives 9/3+4.5·2/3 = 6; then 12 gives 12/3+6·2/3 = 8.
            m_AvgValue = m_1_ActualSteps * Value + (1 - m_1_ActualSteps) * m_AvgValue;
        }


        public void Clear()
        {
            m_ActualSteps = 0;
            m_1_ActualSteps = 1;
            m_AvgValue = 0d;
        }

        public void Preset(double InitialValue, int Loading)
        {
            if (Loading < 1)
                Loading = 1;
            else if (Loading > m_Steps)
                Loading = m_Steps;

            m_ActualSteps = Loading;
            m_1_ActualSteps = 1 / (double)m_ActualSteps;
            m_AvgValue = InitialValue;
        }

        public void SetSteps(int Steps)
        {
            if (Steps < 1)
                Steps = 1;

            m_Steps = Steps;
            m_ActualSteps = 0;
            m_1_ActualSteps = 1;
            m_AvgValue = 0;
        }

        public void SetSteps(int Steps, double InitialValue, int Loading)
        {
            if (Steps < 1)
                Steps = 1;

            m_Steps = Steps;

            if (Loading < 1)
                Loading = 1;
            else  if (Loading > m_Steps)
                Loading = m_Steps;

            m_ActualSteps = Loading;
            m_1_ActualSteps = 1 / (double)m_ActualSteps;
            m_AvgValue = InitialValue;
        }
    }
}
