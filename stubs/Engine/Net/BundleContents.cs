// Stand-in for what the asset bundles built in the editor hold: a prefab builder per bundle name (headless player).
using System;
using System.Collections.Generic;

namespace Headless
{
    // The host registers, like a scene builder, the prefab a bundle holds; a downloaded bundle of that
    // name (the file name of its URL, without folder and extension, in any case) gives it. Bundles with
    // no registered contents hold only blank placeholders.
    public static class BundleContents
    {
        private static readonly Dictionary<string, Func<UnityEngine.GameObject>> builders =
            new Dictionary<string, Func<UnityEngine.GameObject>>(StringComparer.OrdinalIgnoreCase);

        public static void Register(string bundleName, Func<UnityEngine.GameObject> build)
        {
            lock (builders)
            {
                builders[bundleName] = build;
            }
        }

        internal static Func<UnityEngine.GameObject> Find(string bundleName)
        {
            Func<UnityEngine.GameObject> build;
            lock (builders)
            {
                return bundleName != null && builders.TryGetValue(bundleName, out build) ? build : null;
            }
        }
    }
}
