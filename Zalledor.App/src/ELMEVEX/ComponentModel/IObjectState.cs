/*
 * Saves, restores and resets an object's state through streams; RestoreState returns a bool,
 * unlike the window state contract.
 */
using System;
using System.IO;

namespace ELMEVEX.ComponentModel
{
    public interface IObjectState
    {
        event EventHandler StateChanged;

        void SaveState(Stream stream);
        bool RestoreState(Stream stream);
        void ResetState();
    }
}
