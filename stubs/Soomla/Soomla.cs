// Stand-in for SOOMLA Traceback (Initialize does nothing; integration descriptors are plain classes) and its empty SoomlaContentEditor.AssetBundles namespace.
using System;

namespace Soomla.Traceback
{
    public static class SoomlaTraceback
    {
        public static void Initialize(string appSecret) { }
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
