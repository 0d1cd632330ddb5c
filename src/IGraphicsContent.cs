/*
 * Graphics resource that is created with Load and released with Dispose.
 */
using System;

namespace JetOut
{
    public interface IGraphicsContent: IDisposable
    {
        void Load();
    }
}
