using System;

namespace LansaLix.FileSystem
{
    /// <summary>
    /// The result of an operation that finishes later: Ready calls back once it has succeeded or failed.
    /// </summary>
    public interface IAsyncToken<T>
    {
        bool IsReady { get; }
        bool Success { get; }
        T Value { get; }
        object Error { get; }

        IAsyncToken<T> Ready(Action<IAsyncToken<T>> callback);
    }
}
