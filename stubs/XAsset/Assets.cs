// Stand-in for the missing rest of the xasset library (namespace XAsset): Assets, Asset, Bundles
// and Utility. Instead of reading asset bundles it loads what the engine stand-in's Resources hold
// (text files under the resources folder, prefabs registered with Resources.Register), taking the
// asset path without its extension. Initialize stands for reading the bundle manifest.
using System;
using System.Collections;
using UnityEngine;

namespace XAsset
{
    public static class Utility
    {
        /// <summary>Whether assets come from bundles; set before Assets.Initialize.</summary>
        public static bool ActiveBundleMode { get; set; }
    }

    public static class Bundles
    {
        static Bundles()
        {
            // A stand-in reset (tests) forgets the manifest, as a restarted player would.
            StandInPlayerLoop.Resetting += () => manifest = null;
        }

        /// <summary>The bundle manifest; null until Assets.Initialize has run.</summary>
        public static object manifest { get; internal set; }
    }

    /// <summary>What Assets.Initialize reads in place of the bundle manifest.</summary>
    public sealed class Manifest
    {
        public readonly bool bundleMode;

        public Manifest(bool bundleMode)
        {
            this.bundleMode = bundleMode;
        }
    }

    public static class Assets
    {
        public static void Initialize()
        {
            Bundles.manifest = new Manifest(Utility.ActiveBundleMode);
        }

        /// <summary>Loads at once; asset is null when nothing is held under path.</summary>
        public static Asset Load(string path, Type type)
        {
            Asset asset = new Asset(path, type);
            asset.Load();
            return asset;
        }

        /// <summary>Loads on the next frame of the coroutine that yields the returned Asset.</summary>
        public static Asset LoadAsync(string path, Type type)
        {
            return new Asset(path, type);
        }
    }

    /// <summary>
    /// A loaded (or loading) asset. Yielding it in a coroutine waits until it is loaded.
    /// </summary>
    public class Asset : IEnumerator
    {
        private readonly string assetPath;
        private readonly Type assetType;

        private bool m_isDone;

        internal Asset(string path, Type type)
        {
            assetPath = path;
            assetType = type;
        }

        public UnityEngine.Object asset { get; private set; }

        internal void Load()
        {
            if (m_isDone) return;
            m_isDone = true;
            if (string.IsNullOrEmpty(assetPath)) return;
            string path = assetPath;
            int dot = path.LastIndexOf('.');
            if (dot > path.LastIndexOf('/')) path = path.Substring(0, dot);
            if (assetType != null && typeof(UnityEngine.Object).IsAssignableFrom(assetType))
            {
                asset = Resources.Load(path, assetType);
            }
            else
            {
                asset = Resources.Load(path);
            }
        }

        object IEnumerator.Current { get { return null; } }

        bool IEnumerator.MoveNext()
        {
            if (m_isDone) return false;
            Load();
            return true;
        }

        void IEnumerator.Reset()
        {
        }
    }
}
