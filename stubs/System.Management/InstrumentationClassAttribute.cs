// Stand-in for Windows WMI: the attribute that marks a class as a WMI event class.
namespace System.Management.Instrumentation
{
    public enum InstrumentationType
    {
        Event
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class InstrumentationClassAttribute : Attribute
    {
        public InstrumentationClassAttribute(InstrumentationType instrumentationType)
        {
        }
    }
}
