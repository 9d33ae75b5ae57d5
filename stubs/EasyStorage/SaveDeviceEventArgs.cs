// Stands in for EasyStorage's SaveDeviceEventArgs and SaveDeviceEventResponse, part of the
// EasyStorage library, which cannot be had: what a SaveDevice asks its owner when a device
// could not be chosen, and the answer.
using System;

namespace EasyStorage
{
    public enum SaveDeviceEventResponse
    {
        /// <summary>Give up: no device is chosen. This is the answer when the owner gives none.</summary>
        Nothing,
        /// <summary>Try choosing again on the next Update (there is no selector to show).</summary>
        Force
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        internal SaveDeviceEventArgs()
        {
            Response = SaveDeviceEventResponse.Nothing;
        }

        public SaveDeviceEventResponse Response { get; set; }
    }
}
