using System;
using System.IO;
using UnityEngine;

namespace Jalsato.Ville
{
	public class ClientCache
	{
		public static void Clear()
		{
			// A false result is only logged as a warning; the file deletion below still runs.
			if (Caching.CleanCache())
			{
				Debug.Log("Caching.CleanCache OK.");
			}
			else
			{
				Debug.LogWarning("Caching.CleanCache NG.");
			}
			ClientCache.DeleteAll(new DirectoryInfo(Application.persistentDataPath), true);
		}

		/// <summary>
		/// Uses the same lookup as Get but does not open the file.
		/// </summary>
		public static bool Exists(string name, string version)
		{
			try
			{
				string path = Path.Combine(Application.persistentDataPath, "gvcache");
				if (!Directory.Exists(path))
				{
					return false;
				}
				string text = Path.Combine(path, name);
				if (!File.Exists(text) || !File.Exists(text + ".ver"))
				{
					return false;
				}
				// The version is compared as exact text, so "1.0" and "1.0 " count as different
				// versions.
				if (version != File.ReadAllText(text + ".ver"))
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
			return true;
		}

		/// <summary>
		/// Returns null when a file is missing, when the version does not match, or when an
		/// exception occurs, so callers must treat null as a cache miss.
		/// </summary>
		public static WWW Get(string name, string version)
		{
			try
			{
				string path = Path.Combine(Application.persistentDataPath, "gvcache");
				if (!Directory.Exists(path))
				{
					return null;
				}
				string text = Path.Combine(path, name);
				if (!File.Exists(text) || !File.Exists(text + ".ver"))
				{
					return null;
				}
				if (version != File.ReadAllText(text + ".ver"))
				{
					return null;
				}
				return new WWW("file://" + text.Replace("\\", "/"));
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
			return null;
		}

		public static void Put(string name, string version, byte[] bytes)
		{
			try
			{
				string path = Path.Combine(Application.persistentDataPath, "gvcache");
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				string text = Path.Combine(path, name);
				File.WriteAllBytes(text, bytes);
				File.WriteAllText(text + ".ver", version);
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
		}

		/// <summary>
		/// Deletes depth-first: clears read-only attributes, deletes each file, recurses into
		/// subfolders, then removes the folder itself unless it is the root. Each step has its own
		/// try/catch, so one locked file is logged and the remaining files and folders are still
		/// attempted.
		/// </summary>
		private static void DeleteAll(DirectoryInfo di, bool isRoot = false)
		{
			try
			{
				if ((di.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				{
					di.Attributes = FileAttributes.Normal;
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
			try
			{
				FileInfo[] files = di.GetFiles();
				for (int i = 0; i < files.Length; i++)
				{
					FileInfo fileInfo = files[i];
					try
					{
						if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
						{
							fileInfo.Attributes = FileAttributes.Normal;
						}
					}
					catch (Exception ex)
					{
						Debug.LogError(ex);
					}
					try
					{
						fileInfo.Delete();
					}
					catch (Exception ex)
					{
						Debug.LogError(ex);
					}
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
			try
			{
				DirectoryInfo[] directories = di.GetDirectories();
				for (int j = 0; j < directories.Length; j++)
				{
					DirectoryInfo subDirectory = directories[j];
					ClientCache.DeleteAll(subDirectory, false);
				}
			}
			catch (Exception ex)
			{
				Debug.LogError(ex);
			}
			if (!isRoot)
			{
				try
				{
					di.Delete(true);
				}
				catch (Exception ex)
				{
					Debug.LogError(ex);
				}
			}
		}
	}
}
