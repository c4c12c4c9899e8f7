// Stand-in for the Firebase SDK's Firebase.Storage (FirebaseStorage, StorageReference,
// StorageProgress, DownloadState, StorageException): this storage holds only the blank asset
// bundles of data/bundles (looked up by the file name that ends the address); any other
// download fails on a later frame with "object not found" and writes nothing.
using System;
using System.Threading;
using UnityEngine;

namespace Firebase.Storage
{
	public class StorageException : Exception
	{
		public StorageException(string message) : base(message)
		{
		}
	}

	public class DownloadState
	{
	}

	public class StorageProgress<T> : IProgress<T>
	{
		readonly Action<T> m_handler;

		public StorageProgress(Action<T> handler)
		{
			m_handler = handler;
		}

		public void Report(T value)
		{
			m_handler(value);
		}
	}

	public class FirebaseStorage
	{
		static FirebaseStorage s_defaultInstance;

		public static FirebaseStorage DefaultInstance
		{
			get
			{
				if (s_defaultInstance == null)
				{
					s_defaultInstance = new FirebaseStorage();
				}
				return s_defaultInstance;
			}
		}

		public StorageReference GetReferenceFromUrl(string fullUrl)
		{
			return new StorageReference(fullUrl);
		}
	}

	public class StorageReference
	{
		readonly string m_url;

		internal StorageReference(string url)
		{
			m_url = url;
		}

		public StorageTask<Uri> GetDownloadUrlAsync()
		{
			Debug.Log("Firebase Storage: GetDownloadUrlAsync " + m_url + ": no such file");
			return new StorageTask<Uri>(NotFound());
		}

		public StorageTask GetFileAsync(string destinationFilePath, IProgress<DownloadState> progressHandler = null, CancellationToken cancelToken = default(CancellationToken))
		{
			string stored = System.IO.Path.Combine(AppContext.BaseDirectory, "data", "bundles", m_url.Substring(m_url.LastIndexOf('/') + 1));
			if (System.IO.File.Exists(stored))
				return new StorageTask(delegate () { System.IO.File.Copy(stored, destinationFilePath, true); });
			Debug.Log("Firebase Storage: GetFileAsync " + m_url + " to " + destinationFilePath + ": no such file");
			return new StorageTask(NotFound());
		}

		StorageException NotFound()
		{
			return new StorageException("Object does not exist at location: " + m_url);
		}
	}
}
