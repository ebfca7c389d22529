// Stand-in for the Aliyun.OSS SDK (not served by any registry): only the members welmetix calls.
// PutObject keeps a copy of the file in a local folder under bucket/key (%TEMP%/oss by default,
// or the folder named by the OSS_STANDIN_DIR environment variable; characters that a file name
// can't hold become '_'); GeneratePresignedUri returns the file:// URI of that copy, which a
// program on the same machine can read.
using System;
using System.IO;

namespace Aliyun.OSS
{
    public class PutObjectResult
    {
        public string ETag { get; set; }
    }

    public class OssClient
    {
        private readonly string root;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            root = Environment.GetEnvironmentVariable("OSS_STANDIN_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Path.GetTempPath(), "oss");
            }
        }

        public PutObjectResult PutObject(string bucketName, string key, string fileToUpload)
        {
            string target = PathOf(bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(fileToUpload, target, true);
            return new PutObjectResult { ETag = File.GetLastWriteTimeUtc(target).Ticks.ToString("x") };
        }

        public Uri GeneratePresignedUri(string bucketName, string key)
        {
            return new Uri(PathOf(bucketName, key));
        }

        private string PathOf(string bucketName, string key)
        {
            // Each segment of the key is a folder or file name: characters that the file system
            // forbids there (':' on Windows) become '_'; the '/' separators stay folders.
            string[] segments = key.TrimStart('/').Split('/');
            for (int i = 0; i < segments.Length; i++)
            {
                foreach (char c in Path.GetInvalidFileNameChars())
                {
                    segments[i] = segments[i].Replace(c, '_');
                }
            }
            return Path.GetFullPath(Path.Combine(root, bucketName, string.Join(Path.DirectorySeparatorChar.ToString(), segments)));
        }
    }
}

namespace Aliyun.OSS.Util
{
    // The namespace is imported by welmetix; none of its members are called.
    internal static class NamespaceMarker
    {
    }
}
