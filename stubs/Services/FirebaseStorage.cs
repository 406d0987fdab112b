// Stand-in for Firebase Storage (namespace Firebase.Storage): objects are files under
// FIREBASE_STORAGE_DIR (default <persistentDataPath>/storage)/<bucket>/<path>, their custom metadata in
// <file>.metadata.json beside them. Tasks complete at once; a missing object fails with ErrorObjectNotFound.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.Storage
{
    public sealed class FirebaseStorage
    {
        static readonly FirebaseStorage defaultInstance = new FirebaseStorage();

        public static FirebaseStorage DefaultInstance { get { return defaultInstance; } }

        public LogLevel LogLevel { get; set; }

        // "gs://bucket/path"
        public StorageReference GetReferenceFromUrl(string url)
        {
            if (url == null || !url.StartsWith("gs://"))
                throw new ArgumentException("Not a gs:// url: " + url);
            string rest = url.Substring(5);
            int slash = rest.IndexOf('/');
            return slash < 0 ? new StorageReference(rest, "") : new StorageReference(rest.Substring(0, slash), rest.Substring(slash + 1).Trim('/'));
        }
    }

    public sealed class StorageReference
    {
        const string MetadataSuffix = ".metadata.json";
        readonly string bucket;
        readonly string path;

        internal StorageReference(string bucket, string path) { this.bucket = bucket; this.path = path; }

        public string Name { get { return path.Substring(path.LastIndexOf('/') + 1); } }
        public string Path { get { return "/" + path; } }

        public StorageReference Child(string pathString)
        {
            string child = pathString.Trim('/');
            return new StorageReference(bucket, path.Length == 0 ? child : path + "/" + child);
        }

        string LocalFile
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("FIREBASE_STORAGE_DIR");
                if (string.IsNullOrEmpty(root))
                    root = System.IO.Path.Combine(Application.persistentDataPath, "storage");
                return System.IO.Path.Combine(root, bucket, path);
            }
        }

        public Task<StorageMetadata> PutBytesAsync(byte[] bytes, MetadataChange customMetadata = null,
            IProgress<UploadState> progressHandler = null, CancellationToken cancelToken = default(CancellationToken))
        {
            // The token is checked once, before any work; the task is already complete when it is
            // returned, so cancelling later has no effect, unlike the SDK, which can cancel a
            // running transfer.
            if (cancelToken.IsCancellationRequested)
                return Task.FromCanceled<StorageMetadata>(cancelToken);
            var metadata = new Dictionary<string, string>();
            if (customMetadata != null && customMetadata.CustomMetadata != null)
                metadata = new Dictionary<string, string>(customMetadata.CustomMetadata);
            try
            {
                string file = LocalFile;
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                System.IO.File.WriteAllBytes(file, bytes);
                System.IO.File.WriteAllText(file + MetadataSuffix, JsonSerializer.Serialize(metadata));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return Task.FromException<StorageMetadata>(new StorageException(StorageException.ErrorUnknown, 0, e.Message));
            }
            // Progress is reported once, with the full size, after the write; the SDK reports as
            // the upload proceeds.
            if (progressHandler != null)
                progressHandler.Report(new UploadState { BytesTransferred = bytes.Length, TotalByteCount = bytes.Length });
            // Only Name and Path are set; the SDK's metadata also carries size, content type and
            // the custom metadata.
            return Task.FromResult(new StorageMetadata { Name = Name, Path = Path });
        }

        public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes, IProgress<DownloadState> progressHandler = null,
            CancellationToken cancelToken = default(CancellationToken))
        {
            if (cancelToken.IsCancellationRequested)
                return Task.FromCanceled<byte[]>(cancelToken);
            string file = LocalFile;
            if (!System.IO.File.Exists(file))
                return Task.FromException<byte[]>(new StorageException(StorageException.ErrorObjectNotFound, 404, "Object does not exist at location."));
            byte[] bytes = System.IO.File.ReadAllBytes(file);
            if (bytes.Length > maxDownloadSizeBytes)
                return Task.FromException<byte[]>(new StorageException(StorageException.ErrorUnknown, 0, "The object is larger than the maximum allowed size."));
            if (progressHandler != null)
                progressHandler.Report(new DownloadState { BytesTransferred = bytes.Length, TotalByteCount = bytes.Length });
            return Task.FromResult(bytes);
        }
    }

    public class MetadataChange
    {
        public IDictionary<string, string> CustomMetadata { get; set; }
    }

    public sealed class StorageMetadata
    {
        public string Name { get; internal set; }
        public string Path { get; internal set; }
    }

    public sealed class UploadState
    {
        public long BytesTransferred { get; internal set; }
        public long TotalByteCount { get; internal set; }
    }

    public sealed class DownloadState
    {
        public long BytesTransferred { get; internal set; }
        public long TotalByteCount { get; internal set; }
    }

    // Calls the handler directly (on the caller's thread).
    public class StorageProgress<T> : IProgress<T>
    {
        readonly Action<T> handler;
        public StorageProgress(Action<T> handler) { this.handler = handler; }
        public void Report(T value) { handler(value); }
    }

    public sealed class StorageException : Exception
    {
        public const int ErrorUnknown = -13000;
        public const int ErrorObjectNotFound = -13010;

        internal StorageException(int errorCode, int httpResultCode, string message) : base(message)
        {
            ErrorCode = errorCode;
            HttpResultCode = httpResultCode;
        }

        public int ErrorCode { get; private set; }
        public int HttpResultCode { get; private set; }
        public bool IsRecoverableException { get { return false; } }
    }
}
