/*
 * Holds one pattern definition's settings as bindable properties: a title and description, a
 * minimum and maximum bar count, and several fitness and error thresholds. Every setter funnels
 * through the generic Set helper, which stores the value and notifies listeners by property name.
 * A property raises no event when it is assigned a value equal to the one it already holds.
 */
using System.ComponentModel;

namespace APF
{
    /// <summary>
    /// Pattern definition settings that a DesignerCtl keeps and the window binds to. Every change
    /// raises PropertyChanged, so the tab header and the settings grid follow it.
    /// </summary>
    public class AprEntry : INotifyPropertyChanged
    {
        private string m_title;
        private string m_description;
        private int m_maxBars;
        private int m_minBars;
        private double m_fitnessThreshold;
        private double m_breakoutErrorThreshold;
        private double m_pointBreakoutErrorThreshold;
        private double m_channelError;
        private double m_pointError;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Title
        {
            get { return m_title; }
            // The name string must match the property name exactly, or a binding will not see the
            // change.
            set { Set(ref m_title, value, "Title"); }
        }

        public string Description
        {
            get { return m_description; }
            set { Set(ref m_description, value, "Description"); }
        }

        public int MaxBars
        {
            get { return m_maxBars; }
            set { Set(ref m_maxBars, value, "MaxBars"); }
        }

        public int MinBars
        {
            get { return m_minBars; }
            set { Set(ref m_minBars, value, "MinBars"); }
        }

        public double FitnessThreshold
        {
            get { return m_fitnessThreshold; }
            set { Set(ref m_fitnessThreshold, value, "FitnessThreshold"); }
        }

        public double BreakoutErrorThreshold
        {
            get { return m_breakoutErrorThreshold; }
            set { Set(ref m_breakoutErrorThreshold, value, "BreakoutErrorThreshold"); }
        }

        public double PointBreakoutErrorThreshold
        {
            get { return m_pointBreakoutErrorThreshold; }
            set { Set(ref m_pointBreakoutErrorThreshold, value, "PointBreakoutErrorThreshold"); }
        }

        public double ChannelError
        {
            get { return m_channelError; }
            set { Set(ref m_channelError, value, "ChannelError"); }
        }

        public double PointError
        {
            get { return m_pointError; }
            set { Set(ref m_pointError, value, "PointError"); }
        }

        /// <summary>
        /// Generic so the string, int and double properties share one path. The static
        /// object.Equals copes with a null field, such as an unset Title, and compares boxed
        /// numbers by value.
        /// </summary>
        private void Set<T>(ref T field, T value, string name)
        {
            // For example, setting FitnessThreshold from 0.5 to 0.5 raises nothing, while setting
            // it to 0.6 raises one event named "FitnessThreshold". Writing back an unchanged value
            // therefore causes no refresh.
            if (Equals(field, value))
                return;
            field = value;
            // With no subscribers the new value is stored silently.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
