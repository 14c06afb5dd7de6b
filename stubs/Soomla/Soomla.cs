// Stand-in for SOOMLA Traceback (records Initialize; integration descriptors are plain classes) and its empty SoomlaContentEditor.AssetBundles namespace.
using System;
using System.Collections.Generic;

namespace Soomla.Traceback
{
    public static class SoomlaTraceback
    {
        public static readonly List<string> StandInInitializations = new List<string>();
        static SoomlaTraceback() { UnityEngine.StandIn.Player.Resetting += StandInInitializations.Clear; }

        public static void Initialize(string appSecret) => StandInInitializations.Add(appSecret);
    }

    public abstract class NativeTracebackIntegration
    {
        public abstract String GetIntegrationName();
        public abstract String GetIntegrationDisplayName();
        public abstract String GetIntegrationVersion();
        public abstract String[] GetDependencies();
        public abstract String GetiOSClassName();
        public abstract String GetAndroidClassName();
    }
}

namespace SoomlaContentEditor.AssetBundles
{
    static class NamespaceAnchor { }
}
