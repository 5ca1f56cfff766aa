/*
 * Keeps three on-disk image caches under the personal folder: recipe thumbnails, market store
 * images and market purchase images. Each cache has an in-memory path list that is capped at
 * _MaxItems entries. The Get methods load a cache's list from its folder on the first call, build
 * an ImageQueueItem whose local path is the URL's file name, and pass it to DoWork. That happens
 * on the thread pool or, for GetRecipeThumbEx, on a single serial queue thread. DoWork reuses an
 * existing file or downloads it, evicts the oldest tracked paths, and then fires the matching
 * callback. Separate helpers manage per-recipe upload images in a folder outside the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.Net;
using System.IO;

namespace Tornelio.Shared
{
	public static class ImageDownloader
	{
		/// <summary>
		/// The cap applies to each of the three lists on its own, so up to 500 files per cache
		/// folder are tracked.
		/// </summary>
		static int _MaxItems = 500;
		/// <summary>
		/// One lock guards all three path lists, and the deletes that go with changes to them.
		/// </summary>
		static object _Lock = new object ();
		static List<string> _Files = new List<string> ();
		static List<string> _MarketStoreFiles = new List<string> ();
		static List<string> _MarketPurchaseFiles = new List<string> ();
		/// <summary>
		/// The market folders sit inside this folder, so deleting it recursively also removes them.
		/// </summary>
		private static string BasePath {
			get {
				return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/imagecache/";
			}
		}

		private static string MarketStoreBasePath {
			get {
				return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/imagecache/marketstore/";
			}
		}
		private static string MarketPurchaseBasePath {
			get {
				return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/imagecache/marketpurchases/";
			}
		}

		/// <summary>
		/// Lies outside imagecache, so RemoveAll and eviction never touch upload images.
		/// </summary>
		public static string LocalUploadBasePath {
			get {
				return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/localimageupload/";
			}
		}

		/// <summary>
		/// The lookup uses only the URL's file name, so ".../a/1.jpg" and ".../b/1.jpg" both
		/// resolve to imagecache/1.jpg.
		/// </summary>
		public static string GetLocalRecipeThumbPath (string url, int recipeId)
		{
			string localPath = BasePath + Path.GetFileName (url);
			if (File.Exists (localPath)) {
				return localPath;
			}

			return string.Empty;
		}

		/// <summary>
		/// Guards both the queue and the start of _QueuedThread, so an enqueue and the check for a
		/// live thread happen together.
		/// </summary>
		static object _QueuedLock = new object ();
		static Queue<ImageQueueItem> _QueuedImages = new Queue<ImageQueueItem> ();
		static bool _Initialized = false;
		static bool _MarketStoreInitialized = false;
		static bool _MarketPurchaseInitialized = false;

		public static void GetRecipeThumb (string url, int recipeId, ImageDownloadComplete complete)
		{
			// On the first call, the list is seeded with the files already on disk in their
			// directory-listing order. That order stands in for age during eviction.
			if (!_Initialized) {
				if (Directory.Exists (BasePath)) {
					var files = Directory.GetFiles (BasePath);
					if (files != null && files.Length > 0) {
						_Files.AddRange (files);
					}
				}

				_Initialized = true;
			}

			var queueItem = new ImageQueueItem ();
			queueItem.Url = url;
			queueItem.LocalPath = BasePath + Path.GetFileName (queueItem.Url);
			queueItem.RecipeId = recipeId;
			queueItem.Complete = complete;

			// Each request gets its own pool thread, so downloads can run at once and callbacks
			// arrive in any order.
			ThreadPool.QueueUserWorkItem (new WaitCallback (DoWork), queueItem);
		}

		/// <summary>
		/// Works like GetRecipeThumb, but items go through one queue and are handled one at a time
		/// in FIFO order.
		/// </summary>
		public static void GetRecipeThumbEx (string url, int recipeId, ImageDownloadComplete complete)
		{
			if (!_Initialized) {
				if (Directory.Exists (BasePath)) {
					var files = Directory.GetFiles (BasePath);
					if (files != null && files.Length > 0) {
						_Files.AddRange (files);
					}
				}

				_Initialized = true;
			}

			var queueItem = new ImageQueueItem ();
			queueItem.Url = url;
			queueItem.LocalPath = BasePath + Path.GetFileName (queueItem.Url);
			queueItem.RecipeId = recipeId;
			queueItem.Complete = complete;

			lock (_QueuedLock) {
				_QueuedImages.Enqueue (queueItem);
				// The worker exits once the queue is empty, so a later enqueue starts a fresh
				// thread here.
				if (_QueuedThread == null || !_QueuedThread.IsAlive) {
					Utility.Log ("starting image queue thread");
					_QueuedThread = new Thread (RunQueueProcessing);
					_QueuedThread.Start ();
				}
			}
		}

		static Thread _QueuedThread;
		/// <summary>
		/// Drains the queue until it finds it empty and then returns. An exception from one item is
		/// logged, and the loop goes on with the next item.
		/// </summary>
		static void RunQueueProcessing ()
		{
			while (true) {
				try {
					ImageQueueItem queueItem = null;
					lock (_QueuedLock) {
						if (_QueuedImages.Count > 0) {
							queueItem = _QueuedImages.Dequeue ();
						} else {
							_QueuedThread = null;
						}
					}

					if (queueItem != null) {
						DoWork (queueItem);
					} else {
						break;
					}
				} catch (Exception ex) {
					Utility.Log ("Exception in imagedownloader queue: " + ex.Message);
					Utility.Log (ex.StackTrace);
				}
			}
		}

		/// <summary>
		/// The file name of the URL is the cache key in the marketstore folder. The publication id
		/// selects the store list and callback in DoWork.
		/// </summary>
		public static void GetMarketStoreImage (string url, int publicationId, MarketStoreImageDownloadComplete complete)
		{
			if (!_MarketStoreInitialized) {
				if (Directory.Exists (MarketStoreBasePath)) {
					var files = Directory.GetFiles (MarketStoreBasePath);
					if (files != null && files.Length > 0) {
						_MarketStoreFiles.AddRange (files);
					}
				}

				_MarketStoreInitialized = true;
			}

			var queueItem = new ImageQueueItem ();
			queueItem.Url = url;
			queueItem.LocalPath = MarketStoreBasePath + Path.GetFileName (queueItem.Url);
			queueItem.MarketPublicationId = publicationId;
			queueItem.MarketStoreComplete = complete;

			ThreadPool.QueueUserWorkItem (new WaitCallback (DoWork), queueItem);
		}
		/// <summary>
		/// A non-empty purchaseId is what routes this item to the purchase list and callback. An
		/// empty one leaves the item with no callback.
		/// </summary>
		public static void GetMarketPurchaseThumb (string url, string purchaseId, MarketPurchaseImageDownloadComplete complete)
		{
			if (!_MarketPurchaseInitialized) {
				if (Directory.Exists (MarketPurchaseBasePath)) {
					var files = Directory.GetFiles (MarketPurchaseBasePath);
					if (files != null && files.Length > 0) {
						_MarketPurchaseFiles.AddRange (files);
					}
				}

				_MarketPurchaseInitialized = true;
			}

			var queueItem = new ImageQueueItem ();
			queueItem.Url = url;
			queueItem.LocalPath = MarketPurchaseBasePath + Path.GetFileName (queueItem.Url);
			queueItem.MarketPurchaseId = purchaseId;
			queueItem.MarketPurchaseComplete = complete;

			ThreadPool.QueueUserWorkItem (new WaitCallback (DoWork), queueItem);
		}



		/// <summary>
		/// Looks only in the recipe cache folder. The file is deleted under _Lock, so a concurrent
		/// DoWork never sees the list and the disk disagree.
		/// </summary>
		public static void RemoveCachedThumbnail (string url)
		{
			try {
				string fileName = Path.GetFileName (url);
				var localFile = BasePath + fileName;
				if (File.Exists (localFile)) {
					Utility.Log ("cached image exists");
					lock (_Lock) {
						if (_Files.Contains (localFile)) {
							_Files.Remove (localFile);
						}

						File.Delete (localFile);						
					}
				}
			} catch (Exception ex) {
				Utility.Log ("Error removing cached image: " + ex.Message);
				Utility.Log (ex.StackTrace);
			}
		}

		/// <summary>
		/// Writes the given bytes as &lt;recipeId&gt;.jpg in the upload folder, replacing any
		/// earlier file. For example, id 42 gives localimageupload/42.jpg. The old cached thumbnail
		/// is then dropped, so the next fetch downloads it again.
		/// </summary>
		public static void SaveLocalImage (byte[] data, int recipeId, string oldImagePath)
		{
			try {				
				var localPath = string.Format ("{0}{1}.jpg", LocalUploadBasePath, recipeId);

				if (!Directory.Exists(Path.GetDirectoryName(localPath))) {
					Directory.CreateDirectory (Path.GetDirectoryName (localPath));
				}

				if (File.Exists (localPath)) {
					File.Delete (localPath);
				}
				File.WriteAllBytes (localPath, data);

				if (!string.IsNullOrEmpty (oldImagePath)) {
					RemoveCachedThumbnail (oldImagePath);					
				}
			} catch (Exception ex){
				Utility.Log (ex.Message);
				Utility.Log (ex.StackTrace);
			}
		}

		/// <summary>
		/// Copies an existing file into the upload slot. The earlier file is deleted first because
		/// File.Copy without overwrite fails if the target exists.
		/// </summary>
		public static void SaveLocalImage (string newImagePath, int recipeId, string oldImagePath)
		{
			try {				
				var localPath = string.Format ("{0}{1}.jpg", LocalUploadBasePath, recipeId);

				if (!Directory.Exists (Path.GetDirectoryName(localPath))) {
					Directory.CreateDirectory (Path.GetDirectoryName (localPath));
				}

				if (File.Exists (localPath)) {
					File.Delete (localPath);
				}
				File.Copy (newImagePath, localPath);
				Utility.Log (string.Format("copied {0} to {1}", newImagePath, localPath));

				if (!string.IsNullOrEmpty (oldImagePath)) {
					RemoveCachedThumbnail (oldImagePath);
					Utility.Log ("removing cached image");
				}
			} catch (Exception ex){
				Utility.Log (ex.Message);
				Utility.Log (ex.StackTrace);
			}
		}

		/// <summary>
		/// Clears the upload slot and the old cached thumbnail, then returns the path for the
		/// caller to write to. There is no try block here, so IO errors reach the caller.
		/// </summary>
		public static string SaveLocalImagePath (int recipeId, string oldImagePath)
		{			
			var localPath = string.Format ("{0}{1}.jpg", LocalUploadBasePath, recipeId);

			if (!Directory.Exists (Path.GetDirectoryName(localPath))) {
				Directory.CreateDirectory (Path.GetDirectoryName (localPath));
			}

			if (File.Exists (localPath)) {
				File.Delete (localPath);
			}

			if (!string.IsNullOrEmpty (oldImagePath)) {
				RemoveCachedThumbnail (oldImagePath);
				Utility.Log ("removing cached image");
			}	

			return localPath;
		}

		/// <summary>
		/// Same as SaveLocalImagePath but for &lt;recipeId&gt;_thumb.jpg. For example, id 42 gives
		/// localimageupload/42_thumb.jpg.
		/// </summary>
		public static string SaveLocalThumbnailPath (int recipeId, string oldImagePath)
		{			
			var localPath = string.Format ("{0}{1}_thumb.jpg", LocalUploadBasePath, recipeId);

			if (!Directory.Exists (Path.GetDirectoryName(localPath))) {
					Directory.CreateDirectory (Path.GetDirectoryName (localPath));
			}

			if (File.Exists (localPath)) {
				File.Delete (localPath);
			}

			if (!string.IsNullOrEmpty (oldImagePath)) {
				RemoveCachedThumbnail (oldImagePath);
				Utility.Log ("removing cached image");
			}	

			return localPath;
		}



		/// <summary>
		/// Returns an empty string when no upload image exists for the recipe.
		/// </summary>
		public static string GetPathToLocalImage (int recipeId)
		{
			var localPath = string.Format ("{0}{1}.jpg", LocalUploadBasePath, recipeId);
			if (File.Exists (localPath)) {
				return localPath;
			}

			return string.Empty;
		}

		public static string GetPathToLocalThumbnail (int recipeId)
		{
			var localPath = string.Format ("{0}{1}_thumb.jpg", LocalUploadBasePath, recipeId);
			if (File.Exists (localPath)) {
				return localPath;
			}

			return string.Empty;
		}

		/// <summary>
		/// Returns null, not an empty array, when the file is missing.
		/// </summary>
		public static byte[] GetBytesForLocalImage (int recipeId)
		{
			var localPath = string.Format ("{0}{1}.jpg", LocalUploadBasePath, recipeId);
			if (File.Exists (localPath)) {
				return File.ReadAllBytes (localPath);
			}

			return null;
		}

		/// <summary>
		/// Removes only &lt;recipeId&gt;.jpg; the _thumb file is left in place.
		/// </summary>
		public static void DeleteLocalImage (int recipeId)
		{
			var localPath = string.Format ("{0}{1}.jpg", LocalUploadBasePath, recipeId);
			if (File.Exists (localPath)) {
				File.Delete (localPath);
			}
		}

		/// <summary>
		/// A Get method sets one id and its matching callback on each item. DoWork uses that id to
		/// pick the path list and the callback.
		/// </summary>
		public class ImageQueueItem
		{
			public string Url { get; set; }

			public string LocalPath { get; set; }

			public int? RecipeId { get; set; }

			public int? MarketPublicationId { get; set; }

			public string MarketPurchaseId { get; set; }

			public ImageDownloadComplete Complete { get; set; }

			public MarketStoreImageDownloadComplete MarketStoreComplete { get; set; }

			public MarketPurchaseImageDownloadComplete MarketPurchaseComplete { get; set; }
		}

		/// <summary>
		/// Runs on a pool thread or on the queue thread, and the callback fires on that same
		/// thread.
		/// </summary>
		static void DoWork (object data)
		{
			var queueItem = data as ImageQueueItem;

			if (queueItem != null) {
				try {
					// Recipe items use the recipe list by default. A publication id takes priority
					// over a purchase id when choosing a list.
					var files = _Files;
					if (queueItem.MarketPublicationId.HasValue) {
						files = _MarketStoreFiles;
					} else if (!string.IsNullOrEmpty (queueItem.MarketPurchaseId)) {
						files = _MarketPurchaseFiles;
					}

					// On a cache hit the path moves to the end of the list, so index 0 always
					// holds the least recently used tracked entry.
					if (File.Exists (queueItem.LocalPath)) {
						lock (_Lock) {
							if (files.Contains (queueItem.LocalPath)) {
								files.Remove (queueItem.LocalPath);
							}
							files.Add (queueItem.LocalPath);
						}
					} else {
						// A cache miss downloads into a file of its own after making sure its
						// folder exists, and moves it to the final path once whole, so that a
						// request for the same URL meanwhile never takes a partly written file.
						string directory = Path.GetDirectoryName (queueItem.LocalPath);
						if (!Directory.Exists (directory)) {
							Directory.CreateDirectory (directory);
						}
						string partPath = queueItem.LocalPath + "." + Guid.NewGuid ().ToString ("N");
						using (var webClient = new WebClient ()) {
							webClient.DownloadFile (queueItem.Url, partPath);
						}

						lock (_Lock) {
							// Evicts from the front until one slot is free. For example, with 500
							// entries, one file is deleted, leaving 499, and the add brings the
							// count back to 500.
							if (files.Count >= _MaxItems) {
								while (files.Count >= _MaxItems) {
									File.Delete (files [0]);
									files.RemoveAt (0);
								}
							}
							// A request for the same URL that finished first keeps its file.
							if (File.Exists (queueItem.LocalPath)) {
								File.Delete (partPath);
							} else {
								File.Move (partPath, queueItem.LocalPath);
								files.Add (queueItem.LocalPath);
							}
						}
					}

					// Recipe id is checked first. An exception thrown by the callback itself also
					// goes to the catch below, so the callback runs again there with an empty
					// path.
					if (queueItem.RecipeId.HasValue) {
						queueItem.Complete.Invoke (queueItem.LocalPath, queueItem.RecipeId.Value);
					} else if (queueItem.MarketPublicationId.HasValue) {
						queueItem.MarketStoreComplete.Invoke (queueItem.LocalPath, queueItem.MarketPublicationId.Value);
					} else if (!string.IsNullOrEmpty (queueItem.MarketPurchaseId)) {
						queueItem.MarketPurchaseComplete.Invoke (queueItem.LocalPath, queueItem.MarketPurchaseId);
					}
				} catch {
					// An error occurred downloading image, so return no path
					if (queueItem.RecipeId.HasValue) {
						queueItem.Complete.Invoke(string.Empty, queueItem.RecipeId.Value);
					} else if (queueItem.MarketPublicationId.HasValue) {
						queueItem.MarketStoreComplete.Invoke(string.Empty, queueItem.MarketPublicationId.Value);
					} else if (!string.IsNullOrEmpty(queueItem.MarketPurchaseId)) {
						queueItem.MarketPurchaseComplete.Invoke (string.Empty, queueItem.MarketPurchaseId);
					}
				}
			}
		}

		/// <summary>
		/// Deletes every cached file and forgets all tracked paths. The _Initialized flags stay
		/// set, so the lists are not reloaded from disk.
		/// </summary>
		public static void RemoveAll ()
		{
			lock (_Lock) {
				if (Directory.Exists (BasePath)) {
					Directory.Delete(BasePath, true);
				}

				_Files.Clear ();
				_MarketStoreFiles.Clear ();
				_MarketPurchaseFiles.Clear ();
			}
		}
	}
}
