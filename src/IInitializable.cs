/*
 * A service Initializer starts in descending Priority order, waiting until IsInitialized before
 * the next.
 */
using System;

namespace AlvoRo
{
    public interface IInitializable
    {
        bool IsInitialized { get; }

        event Action Initialized;

        int Priority { get; }

        void Initialize();
    }
}
