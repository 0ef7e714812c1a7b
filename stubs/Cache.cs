// Stand-in for the shell's file cache (~.util.cache): cached landscape files in a folder on disk,
// one file an entry, named after the path that the entry stands for.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace com.sap.nw.nwbc.util.cache
{
    public enum CacheManagerType
    {
        LANDSCAPE,
        CONNECTION_LANDSCAPE,
    }

    public class NWBCCacheEntry
    {
        internal NWBCCacheEntry(string cacheFilePath)
        {
            CacheFilePath = cacheFilePath;
        }

        /// <summary>Where the cached copy lies on disk.</summary>
        public string CacheFilePath { get; }
    }

    public class CacheManager
    {
        private readonly string _folder;

        internal CacheManager(string folder) => _folder = folder;

        public NWBCCacheEntry GetCacheEntry(string key)
        {
            using (var sha = SHA256.Create())
            {
                string name = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(key.ToLowerInvariant())).Select(b => b.ToString("x2")));
                return new NWBCCacheEntry(Path.Combine(_folder, name + ".cache"));
            }
        }

        public bool IsCacheFileExistsForEntry(NWBCCacheEntry entry) => entry != null && File.Exists(entry.CacheFilePath);

        /// <summary>The cached text of the entry, or null when there is none.</summary>
        public object GetContent(NWBCCacheEntry entry) => IsCacheFileExistsForEntry(entry) ? File.ReadAllText(entry.CacheFilePath) : null;
    }

    public static class CacheManagerFactory
    {
        /// <summary>The folder that holds the caches; a setting of the shell.</summary>
        public static string CacheFolder { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NWBC", "Cache");

        /// <param name="type">which cache</param>
        /// <param name="create">create the cache folder when it is missing</param>
        /// <param name="maxAgeDays">kept for the callers; entries do not expire here</param>
        public static CacheManager GetCacheManager(CacheManagerType type, bool create, int maxAgeDays)
        {
            string folder = Path.Combine(CacheFolder, type.ToString());
            if (create)
                Directory.CreateDirectory(folder);
            return new CacheManager(folder);
        }
    }
}
