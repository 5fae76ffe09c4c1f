// Stand-in for the engine's Resources folder: a registry of assets by path that the host fills.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<(string path, Object asset)> assets = new List<(string, Object)>();

        internal static void Register(string path, Object asset) => assets.Add((path, asset));
        internal static void Clear() => assets.Clear();

        static object As(Object asset, Type type) =>
            type.IsInstanceOfType(asset) ? asset : asset is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;

        public static T Load<T>(string path) where T : Object =>
            assets.Where(a => a.path == path).Select(a => As(a.asset, typeof(T))).OfType<T>().FirstOrDefault();

        public static Object[] LoadAll(string path) => LoadAll<Object>(path);
        public static T[] LoadAll<T>(string path) where T : Object
        {
            // LoadAll("") matches only paths equal to "" or starting with "/"; Unity's returns
            // every resource.
            string folder = path.TrimEnd('/') + "/";
            return assets.Where(a => a.path == path || a.path.StartsWith(folder)).Select(a => As(a.asset, typeof(T))).OfType<T>().ToArray();
        }
    }
}
