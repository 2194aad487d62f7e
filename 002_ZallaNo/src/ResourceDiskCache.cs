using System.Collections.Generic;
using System;
using System.IO;

/**
 * Handles Cache Entries, will try matching the Entries by
 * file, url or id.
 */
namespace ZallaNo
{
    /// <summary>
    /// Tracks which cached file belongs to which url or id, with paths built under
    /// Application.dataPath. Entries live only in memory, so they are empty again for each new
    /// instance.
    /// </summary>
    public class ResourceDiskCache
    {        

        // ---------- Singleton functionality

        private static ResourceDiskCache sharedInstance;
        public static ResourceDiskCache getSharedInstance()
        {
            // Created lazily on the first call, and the same instance is returned from then on.
            if (ResourceDiskCache.sharedInstance == null) ResourceDiskCache.sharedInstance = new ResourceDiskCache();

            return ResourceDiskCache.sharedInstance;
        }

        System.Random randomNumber = new System.Random();

        // ---------- Static String Variables

        public const string defaultCacheDirectory = "resourceCache";
        public const string defaultCacheSettingsFile = "info.txt";
        public const string cachePrefix = "cache_";
        public const string cacheSuffix = ".cache";
        // ---------- Private Member Variables

        private String dataPath;
        private String cacheDirectory;

        // ---------- List of All Cache Entries

        List<CacheEntry> cacheEntries = new List<CacheEntry>();

        // ---------- Constructor

        public ResourceDiskCache()
        {
            // Every absolute path in this class starts from this value, so it is read once before
            // the cache directory is set.
            this.dataPath = UnityEngine.Application.dataPath;
            this.setCacheDirectory(ResourceDiskCache.defaultCacheDirectory);
        }

        public List<String> listAllFilesInCacheDirectory()
        {
            List<String> list = new List<String>();
            ResourceDiskCache.listAllFilesInDirectoryRecursive(list, getAbsoluteCacheDirectory());

            return list;
        }

        /**
         * Recursively lists all files in our Cache Directory.
         */
        private static void listAllFilesInDirectoryRecursive(List<String> list, String absoluteDirectory)
        {
            // Files of a directory are added before its subdirectories are descended, and each
            // path is kept in the form Directory returns it.
            String[] directories = Directory.GetDirectories(absoluteDirectory);
            foreach (String file in Directory.GetFiles(absoluteDirectory))
            {
                list.Add(file);
            }
            foreach (String directory in directories)
            {
                ResourceDiskCache.listAllFilesInDirectoryRecursive(list, directory);
            }
        }




        // ---------- Attempt to find a Cache Entry by its file entry

        private CacheEntry findCacheEntryByFile(string file)
        {
            int i, count = this.cacheEntries.Count;
            for (i = 0; i < count; i++)
            {
                CacheEntry entry = this.cacheEntries[i];
                if (entry.file == file) return entry;
            }
            return null;
        }

        // ---------- Attempt to find a Cache Entry by its url entry

        private CacheEntry findCacheEntryByURL(string url)
        {
            int i, count = this.cacheEntries.Count;
            for (i = 0; i < count; i++)
            {
                CacheEntry entry = this.cacheEntries[i];
                if (entry.url == url) return entry;
            }
            return null;
        }

        // ---------- Attempt to find a Cache Entry by its id entry

        private CacheEntry findCacheEntryByID(string id)
        {
            int i, count = this.cacheEntries.Count;
            for (i = 0; i < count; i++)
            {
                CacheEntry entry = this.cacheEntries[i];
                if (entry.id == id) return entry;
            }
            return null;
        }

        // ---------- Attempt to find a Cache Entry by either a url, file or id
        //            we check URL first, then File, then id.

        private CacheEntry findCacheEntryByURLOrFileOrID(string url, string file, string id)
        {
            // A single pass records the first match of each kind, so a url match always wins even
            // if a file or id match comes earlier in the list.
            CacheEntry matchedByUrlEntry = null, matchedByFileEntry = null, matchedByIdEntry = null;

            int i, count = this.cacheEntries.Count;
            for (i = 0; i < count; i++)
            {
                CacheEntry entry = this.cacheEntries[i];
                if (matchedByFileEntry == null && entry.file == file) matchedByFileEntry = entry;
                // Entries without a url are skipped here. File and id use ==, and a null id
                // matches no entry.
                if (matchedByUrlEntry == null && entry.url != null && entry.url.Equals (url)) matchedByUrlEntry = entry;
                if (matchedByIdEntry == null && id != null && entry.id == id) matchedByIdEntry = entry;
            }

            if (matchedByUrlEntry != null) return matchedByUrlEntry;
            if (matchedByFileEntry != null) return matchedByFileEntry;
            if (matchedByIdEntry != null) return matchedByIdEntry;

            return null;
        }

        // ---------- Function to update a cached file entry, this will update an existing entry
        //            or create a new entry, it will never create a duplicate entry.

        public Boolean updateCacheEntry(string id, string url, string file)
        {
            // Only file is required, and id and url may be null.
            if (file == null) return false;

            CacheEntry matchedEntry = this.findCacheEntryByURLOrFileOrID(url, file, id);

            if (matchedEntry == null)
            {
                matchedEntry = new CacheEntry();
                this.cacheEntries.Add(matchedEntry);
            }

            // All three fields are overwritten, so passing a null url or id clears the stored
            // value.
            matchedEntry.id = id;
            matchedEntry.file = file;
            matchedEntry.url = url;

            return true;
        }

        // ---------- Delete Cache Entry, will remove cache from disk if entry was found.

        public Boolean deleteCacheEntry (string id, string url, string file)
        {
            CacheEntry matchedEntry = this.findCacheEntryByURLOrFileOrID(url, file, id);

            if (matchedEntry != null)
            {
                // The entry is dropped from the list even if the file cannot be deleted, and the
                // return value reports only the disk deletion.
                this.cacheEntries.Remove(matchedEntry);
                return this.deleteFile(matchedEntry.file);
            }

            return false;

        }


        private string removeInvalidFilenameCharacters(String filename)
        {

            // Strips backslashes, slashes and spaces, so "a b/c" becomes "abc".
            return filename.Replace ("\\","").Replace ("/","").Replace(" ","");
        }

        // ---------- Absolute path with appended filename - caveat: the filename should not
        //            contain any path information

        public string absolutePathWithAppendedFilename(string filename)
        {
            // First, remove illegal characters from filenames (if any)
            filename = removeInvalidFilenameCharacters(filename);

            // A name that is empty after stripping yields null instead of the bare directory path.
            if (filename.Length > 0)
            {
                // The cache directory already ends with "/", so the name is appended directly.
                return this.getAbsoluteCacheDirectory() + filename;
            }

            return null;
        }

        // ---------- Evaluate whether file is in the cache directory

        public Boolean isCacheFile (String filename)
        {
            return filename.StartsWith(this.getAbsoluteCacheDirectory());
        }

        // ---------- Return a filename that is in the cache directory, or the filename
        //            appended to the cache directory

        public string cacheFileOrAppendedFile (String filename)
        {
            if (isCacheFile(filename)) return filename;

            return this.absolutePathWithAppendedFilename(filename);
        }
	

        // ---------- Return a new filename

        public string getNewFilename()
        {

            // Gives 8 date digits, "T", 6 time digits, ".", 3 millisecond digits and "Z" in UTC,
            // so names sort by creation time.
            String timestamp = DateTime.UtcNow.ToString("yyyyMMdd\\THHmmss\\.fffZ");
            // Next(0, 99999) returns values from 0 to 99998, and padding makes 42 into "00042", so
            // the suffix is always 5 digits.
            String random = randomNumber.Next(0, 99999).ToString().PadLeft(5, '0');

            return timestamp + "_" + random;
        }

        public string getNewAbsoluteFilePath()
        {  
            String absoluteDirectory = this.getAbsoluteCacheDirectory();
            String filename = this.getNewFilename();
            return absoluteDirectory + "/" + ResourceDiskCache.cachePrefix + filename + ResourceDiskCache.cacheSuffix;
        }

        // ---------- Internal Function that ensures the current cache directory
        //            exists on disk.
        
        private void checkCreateCacheDirectory()
        {
            string cacheDir = this.getAbsoluteCacheDirectory();
            if (!Directory.Exists(cacheDir)) Directory.CreateDirectory(cacheDir);
        }

        // ---------- Function to delete the current cache file (if a file exists

        public Boolean deleteFile(String filename)
        {

            // REGRESSION TEST - 04/17/2015 - only files within the cache directory can
            // be deleted, check filename prefix

            string absoluteCacheDir = this.getAbsoluteCacheDirectory();
            // Only paths under the absolute cache directory are deleted, and any other path
            // returns false without touching the disk.
            if (filename.StartsWith(absoluteCacheDir) == false) return false;

            if (File.Exists(filename))
            {
                File.Delete(filename);
                // Success means the file is actually gone after the call.
                return !File.Exists(filename);
            }


            return false;
        }

        // ---------- Delete all cache files

        public void clearCache()
        {
            String absoluteDirectory = this.getAbsoluteCacheDirectory();
            // Creating the directory first keeps Directory.GetFiles from throwing when it is
            // missing.
            this.checkCreateCacheDirectory();


            // Only top-level files are deleted, and subdirectories and their contents stay on
            // disk.
            string[] files = Directory.GetFiles(absoluteDirectory);

            int i, count = files.Length;
            for (i = 0; i < count; i++)
            {
                File.Delete(files[i]);
            }

            // All entries are cleared whether or not their files were among those deleted.
            this.cacheEntries.Clear();
        }

        // ---------- Set the default cache directory, this ensures this directory
        //            exists (creates it if needed)

        public void setCacheDirectory(string directory)
        {
            // A null directory is ignored, so the previous directory stays in use.
            if (directory == null) return;

            this.cacheDirectory = directory;
            this.checkCreateCacheDirectory();
        }

        // ---------- Returns the relative cache directory

        public string getRelativeCacheDirectory()
        {
            return this.cacheDirectory + "/";
        }

        // ---------- Returns the absolute directory path for the current cache directory

        public string getAbsoluteCacheDirectory()
        {
            // With a dataPath of "/app/Data", this gives "/app/Data/resourceCache/" and always
            // ends with a slash.
            return this.dataPath + "/" + this.cacheDirectory + "/";
        }

        private class CacheEntry
        {
            public String id;
            public String file;
            public String url;
        }

    }
}
