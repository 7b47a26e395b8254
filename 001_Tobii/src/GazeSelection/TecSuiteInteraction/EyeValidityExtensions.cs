/*
 * Translates the client library's eye validity enum into the local one, value by value with
 * matching names, so gaze events carry only local types. TecSuiteClient applies it to both eyes of
 * every raw gaze sample.
 */
namespace Tobii.GazeSelection.TecSuiteInteraction
{
    using System;
    using Common.EyeTracking;
    using Client = Tobii.QuavaRia.Client;

    internal static class EyeValidityExtensions
    {
        public static EyeValidity ToLocalRepresentation(this Client.EyeValidity validity)
        {
            switch (validity)
            {
                case Client.EyeValidity.ValidityUnknownn:
                    return EyeValidity.ValidityUnknownn;
                case Client.EyeValidity.ValidityValid:
                    return EyeValidity.ValidityValid;
                case Client.EyeValidity.ValidityInvalidNotFound:
                    return EyeValidity.ValidityInvalidNotFound;
                case Client.EyeValidity.ValidityInvalidConverdSecondEye:
                    return EyeValidity.ValidityInvalidConverdSecondEye;
                case Client.EyeValidity.ValidityInvalidUnknownToTrackingSystemDoNotUse:
                    return EyeValidity.ValidityInvalidUnknownToTrackingSystemDoNotUse;
                // Any value outside the five named cases, such as a cast integer, throws
                // ArgumentException instead of being mapped silently.
                default:
                    throw new ArgumentException("The EyeValidity cannot be mapped to a local representation.");
            }
        }
    }
}
