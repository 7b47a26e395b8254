/*
 * Event payload holding the eye value given at construction; ActiveEye has a private setter, so
 * handlers can only read it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Tobii.EyeTracking.Common;
using Tobii.QuavaRia.Common.Data;

namespace Tobii.QuavaRia.Server.EyeTracking
{
    public class ActiveEyeChangedEventArgs : EventArgs
    {
        public Eye ActiveEye { get; private set; }
        public ActiveEyeChangedEventArgs(Eye eye)
        {
            this.ActiveEye = eye;
        }
    }
}
