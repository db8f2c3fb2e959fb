using System;

// Shows a button in the inspector that calls the named method; nothing at run time.
[AttributeUsage(AttributeTargets.Field)]
public class InspectorButtonAttribute : Attribute
{
    public readonly string MethodName;

    public InspectorButtonAttribute(string methodName)
    {
        MethodName = methodName;
    }
}
