/*
 * Sets string properties by key and submits named events with arguments.
 */
namespace com.belvaro
{
    public interface ITelemetry
    {
        void SetProp(string key, string v);
        void Submit(string eventname, params object[] parms);
    }
}
