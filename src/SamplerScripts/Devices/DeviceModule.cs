/*
 * Builds the device manager from two sources: the hardware model reported by Unity's SystemInfo,
 * and the country code of the default Java locale, read through Unity's Android bridge.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace SamplerScripts.Devices
{
    public class DeviceModule
    {
        public DeviceManager ProvideDeviceManager()
        {
            string deviceType = ProvideDeviceType();
            string country = ProvideDeviceCountry();
            return new DeviceManagerImpl(deviceType, country);
        }

        private static string ProvideDeviceType()
        {
            return SystemInfo.deviceModel;
        }

        private static string ProvideDeviceCountry()
        {
            string countryCode = GetLocaleCode();

            // Replaces a null code with an empty string, so the device manager is given a string
            // in every case.
            return countryCode ?? String.Empty;
        }

        private static string GetLocaleCode()
        {
            AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale");
            AndroidJavaObject localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault");

            // Calls Locale.getDefault().getCountry() and upper-cases the result. If the locale
            // object is null, it returns an empty string instead.
            return localeObject == null ? String.Empty : localeObject.Call<string>("getCountry").ToUpper();
        }

        [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, EntryPoint = "brarotiaGetCountryCode")]
        private static extern IntPtr brarotiaGetCountryCode();

        [DllImport("__Internal", CallingConvention = CallingConvention.Cdecl, EntryPoint = "brarotiaFreeMem")]
        public static extern int brarotiaFreeMem(IntPtr ptr);
    }
}
