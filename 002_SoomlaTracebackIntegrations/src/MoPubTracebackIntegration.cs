/*
 * Describes a MoPub integration for Soomla Traceback by returning fixed identifiers, a version
 * string and the paths of its native iOS and Android libraries. One lazily created instance backs
 * the class, and the base type consumes these values.
 */
using System;
using Soomla;

namespace Soomla.Traceback.Integrations {
    public class MoPubTracebackIntegration : NativeTracebackIntegration {

        private const String TAG = "SoomlaTraceback MoPubIntegration";

        private static MoPubTracebackIntegration instance;
		
		private MoPubTracebackIntegration() {
		}

		private static MoPubTracebackIntegration Instance {
			get {
				// Created on first access; the private constructor leaves this getter as the way
				// to obtain the instance.
				if (instance == null) {
                    instance = new MoPubTracebackIntegration();
				}
				return instance;
			}
		}
		
		public override String GetIntegrationName () {
            return "mopub";
		}

        public override String GetIntegrationDisplayName() {
            return "MoPub";
        }

        public override string GetIntegrationVersion() {
            return "4.1.2";
        }

        public override String[] GetDependencies () {
            // Holds two paths, the iOS static library first and the Android jar second.
            return new string[]{"Plugins/iOS/SoomlaTraceback/libMoPubTracebackIntegration.a", "Plugins/Android/SoomlaTraceback/libs/MoPubTracebackIntegration.jar"};
        }

        public override String GetiOSClassName () {
            return "";
        }

        public override String GetAndroidClassName () {
            return "";
        }
    }
}
