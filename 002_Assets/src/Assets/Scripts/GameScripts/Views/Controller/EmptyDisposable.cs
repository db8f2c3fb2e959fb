using System;

// Calls its action when disposed: the end of an input mode.
public class EmptyDisposable : IDisposable
{
    readonly Action mOnDispose;

    public EmptyDisposable(Action onDispose)
    {
        mOnDispose = onDispose;
    }

    public void Dispose()
    {
        mOnDispose();
    }
}
