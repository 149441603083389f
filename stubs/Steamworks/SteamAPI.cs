// Stand-in for Steam (Steamworks.NET): start-up, the signed-in user and the call results.
// Steam is a store and sign-in service that is not rebuilt here. The stand-in answers as a Steam
// client whose user has not bought the app, so SteamAPI.Init() fails and the launcher's licence gate
// stops the start. Only a test's own call of SteamAPI.StandInAppOwned = true makes it answer as owned.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        /// <summary>
        /// The one switch that makes the stand-in treat the app as owned. Nothing but a test's own
        /// assignment sets it: no start argument, setting, file or environment value is read.
        /// </summary>
        public static bool StandInAppOwned = false;

        internal static bool Initialized { get; private set; }

        private static readonly object sync = new object();
        private static ulong lastCallHandle = 0;
        private static readonly Dictionary<ulong, object> completedCalls = new Dictionary<ulong, object>();
        private static readonly Dictionary<ulong, Action<object>> waitingCallResults = new Dictionary<ulong, Action<object>>();

        public static bool IsSteamRunning()
        {
            return true;
        }

        public static bool Init()
        {
            Initialized = StandInAppOwned;
            return Initialized;
        }

        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return false;
        }

        public static void Shutdown()
        {
            Initialized = false;
        }

        /// <summary>
        /// Delivers every completed call whose CallResult has been set.
        /// </summary>
        public static void RunCallbacks()
        {
            List<KeyValuePair<Action<object>, object>> ready = new List<KeyValuePair<Action<object>, object>>();
            lock (sync)
            {
                foreach (ulong handle in new List<ulong>(waitingCallResults.Keys))
                {
                    object result;
                    if (completedCalls.TryGetValue(handle, out result))
                    {
                        ready.Add(new KeyValuePair<Action<object>, object>(waitingCallResults[handle], result));
                        completedCalls.Remove(handle);
                        waitingCallResults.Remove(handle);
                    }
                }
            }
            foreach (var call in ready)
            {
                call.Key(call.Value);
            }
        }

        internal static SteamAPICall_t Complete(object result)
        {
            lock (sync)
            {
                lastCallHandle++;
                completedCalls[lastCallHandle] = result;
                return new SteamAPICall_t(lastCallHandle);
            }
        }

        internal static void Wait(SteamAPICall_t call, Action<object> handler)
        {
            lock (sync)
            {
                waitingCallResults[call.m_SteamAPICall] = handler;
            }
        }
    }

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class SteamUser
    {
        public const uint StandInAccountId = 100001;

        public static CSteamID GetSteamID()
        {
            return new CSteamID(new AccountID_t(SteamAPI.Initialized ? StandInAccountId : 0));
        }
    }

    public static class SteamFriends
    {
        public const string StandInPersonaName = "StandInPlayer";

        public static string GetPersonaName()
        {
            return SteamAPI.Initialized ? StandInPersonaName : "";
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(0);
        }
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate m_Func;

        private CallResult(APIDispatchDelegate func)
        {
            m_Func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func = null)
        {
            return new CallResult<T>(func);
        }

        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
            {
                m_Func = func;
            }
            SteamAPI.Wait(hAPICall, result => m_Func((T)result, false));
        }
    }
}
