using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Jalsato.Ville
{
	public class FileUtility
	{
		public static string GetTrueFilePath(string pPath)
		{
			string protocol = null;
			string resExtension = null;
			return FileUtility.GetTrueFilePath(pPath, ref protocol, ref resExtension);
		}

		public static string GetTrueFilePath(string pPath, ref string pProtocol, ref string pResExtension)
		{
			string[] parts = pPath.Split(new string[]
			{
				"://"
			}, StringSplitOptions.None);
			if (parts.Length != 2)
			{
				return null;
			}
			pProtocol = parts[0];
			string path = parts[1];
			if (pProtocol.Equals("res"))
			{
				int dotIndex = path.LastIndexOf('.');
				if (dotIndex < 0)
				{
					return path;
				}
				int length = path.Length;
				pResExtension = path.Substring(dotIndex, length - dotIndex - 1);
				// Equals path.Substring(0, dotIndex), everything before the last dot:
				// "ui/icon.png" becomes "ui/icon", the form Resources.Load takes.
				return path.Substring(0, length - (length - dotIndex));
			}
			else
			{
				if (pProtocol.Equals("ext"))
				{
					return Application.persistentDataPath + "/" + path;
				}
				return null;
			}
		}

		public static string GetTempFileDirectory()
		{
			return Application.persistentDataPath;
		}

		/// <summary>
		/// Any exception is caught and turned into null, including a null protocol from an
		/// unparsable path and a missing ext file.
		/// </summary>
		public static string ReadText(string pPath)
		{
			string result;
			try
			{
				UTF8Encoding uTF8Encoding = new UTF8Encoding(false);
				string protocol = null;
				string resExtension = null;
				string trueFilePath = FileUtility.GetTrueFilePath(pPath, ref protocol, ref resExtension);
				if (protocol.Equals("res"))
				{
					// The as cast yields null both for a missing asset and for an asset that is
					// not a TextAsset.
					TextAsset textAsset = Resources.Load(trueFilePath) as TextAsset;
					if (textAsset == null)
					{
						result = null;
						return result;
					}
					result = textAsset.text;
					return result;
				}
				else
				{
					if (protocol.Equals("ext"))
					{
						result = File.ReadAllText(trueFilePath, uTF8Encoding);
						return result;
					}
					result = null;
					return result;
				}
			}
			catch (Exception)
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Unlike ReadText, nothing is caught here; a missing ext file is reported as null through
		/// File.Exists.
		/// </summary>
		public static byte[] ReadBytes(string pPath)
		{
			string protocol = null;
			string resExtension = null;
			string trueFilePath = FileUtility.GetTrueFilePath(pPath, ref protocol, ref resExtension);
			if (protocol.Equals("res"))
			{
				TextAsset textAsset = Resources.Load(trueFilePath) as TextAsset;
				if (textAsset == null)
				{
					return null;
				}
				return textAsset.bytes;
			}
			else
			{
				if (protocol.Equals("ext"))
				{
					if (File.Exists(trueFilePath))
					{
						return File.ReadAllBytes(trueFilePath);
					}
					return null;
				}
				return null;
			}
		}

		/// <summary>
		/// Only ext paths are written and other protocols are ignored silently. The directory must
		/// already exist, and an existing file is replaced.
		/// </summary>
		public static void WriteText(string pPath, string pData)
		{
			UTF8Encoding uTF8Encoding = new UTF8Encoding(false);
			string protocol = null;
			string resExtension = null;
			string trueFilePath = FileUtility.GetTrueFilePath(pPath, ref protocol, ref resExtension);
			if (protocol.Equals("ext"))
			{
				File.WriteAllText(trueFilePath, pData, uTF8Encoding);
			}
		}

		public static void WriteBytes(string pPath, byte[] pData)
		{
			string protocol = null;
			string resExtension = null;
			string trueFilePath = FileUtility.GetTrueFilePath(pPath, ref protocol, ref resExtension);
			if (protocol.Equals("ext"))
			{
				File.WriteAllBytes(trueFilePath, pData);
			}
		}

		/// <summary>
		/// A missing file reads as null, which matches only a null pBytes.
		/// </summary>
		public static bool AreFileBytesEqual(byte[] pBytes, string pPath)
		{
			byte[] bytes = FileUtility.ReadBytes(pPath);
			return FileUtility.AreBytesEqual(pBytes, bytes);
		}

		public static bool AreBytesEqual(byte[] pBytesA, byte[] pBytesB)
		{
			// Two nulls count as equal and one null as unequal; otherwise the lengths and then
			// every byte must match.
			if (pBytesA == null || pBytesB == null)
			{
				return pBytesA == null && pBytesB == null;
			}
			if (pBytesA.Length != pBytesB.Length)
			{
				return false;
			}
			int i = 0;
			int count = pBytesA.Length;
			while (i < count)
			{
				if (pBytesA[i] != pBytesB[i])
				{
					return false;
				}
				i++;
			}
			return true;
		}

		public static void MoveFile(string pPathFrom, string pPathTo, bool writeLog = false)
		{
			if (writeLog)
			{
				Debug.LogWarning("MoveFile: " + pPathFrom + " " + pPathTo);
			}
			string protocolFrom = null;
			string resExtensionFrom = null;
			string protocolTo = null;
			string resExtensionTo = null;
			string trueFilePath = FileUtility.GetTrueFilePath(pPathFrom, ref protocolFrom, ref resExtensionFrom);
			string trueFilePath2 = FileUtility.GetTrueFilePath(pPathTo, ref protocolTo, ref resExtensionTo);
			// Moves only when both ends are ext, and a mixed pair is ignored; File.Move throws if
			// the destination already exists.
			if (protocolFrom.Equals("ext") && protocolTo.Equals("ext"))
			{
				File.Move(trueFilePath, trueFilePath2);
			}
		}

		public static void DeleteFile(string pPath, bool writeLog = false)
		{
			if (writeLog)
			{
				Debug.LogWarning("DeleteFile: " + pPath);
			}
			string protocol = null;
			string resExtension = null;
			string trueFilePath = FileUtility.GetTrueFilePath(pPath, ref protocol, ref resExtension);
			if (protocol.Equals("ext"))
			{
				File.Delete(trueFilePath);
			}
		}

		public static void DeleteDirectory(string pPath, bool pRecursive, bool writeLog = false)
		{
			if (writeLog)
			{
				Debug.LogWarning("DeleteDirectory: " + pPath + " " + pRecursive.ToString());
			}
			string protocol = null;
			string resExtension = null;
			string trueFilePath = FileUtility.GetTrueFilePath(pPath, ref protocol, ref resExtension);
			if (protocol.Equals("ext"))
			{
				// With pRecursive false, the directory must be empty or Directory.Delete throws.
				Directory.Delete(trueFilePath, pRecursive);
			}
		}

		/// <summary>
		/// True only when a HEAD request answers within 500 ms with a positive Content-Length. A
		/// failed request, a missing or unparsable header, or a length of 0 all give false, even
		/// for an existing empty file.
		/// </summary>
		public static bool WebFileExists(string uri)
		{
			long contentLength = -1L;
			System.Net.WebRequest webRequest = System.Net.WebRequest.Create(uri);
			webRequest.Method = "HEAD";
			webRequest.Timeout = 500;
			System.Net.WebResponse webResponse;
			try
			{
				webResponse = webRequest.GetResponse();
			}
			catch
			{
				webResponse = null;
			}
			if (webResponse != null)
			{
				long.TryParse(webResponse.Headers.Get("Content-Length"), out contentLength);
				webResponse.Close();
			}
			return contentLength > 0L;
		}

		public static bool FileExists(string pPath)
		{
			string protocol = null;
			string resExtension = null;
			string trueFilePath = FileUtility.GetTrueFilePath(pPath, ref protocol, ref resExtension);
			// File.Exists returns false for a null path, so unknown protocols report false; res
			// paths are checked as plain file paths without their extension.
			return File.Exists(trueFilePath);
		}

		public static bool DirectoryExists(string pPath)
		{
			string protocol = null;
			string resExtension = null;
			string trueFilePath = FileUtility.GetTrueFilePath(pPath, ref protocol, ref resExtension);
			return Directory.Exists(trueFilePath);
		}

		public static void CreateDirectory(string pPath)
		{
			string trueFilePath = FileUtility.GetTrueFilePath(pPath);
			// Creates any missing parent directories and does nothing if the directory already
			// exists.
			Directory.CreateDirectory(trueFilePath);
			NativeMisc.AddSkipBackupAttribute(trueFilePath);
		}

		public static string[] ScanDirectory(string pPath)
		{
			string trueFilePath = FileUtility.GetTrueFilePath(pPath);
			// Returns the full paths of the files directly inside; subdirectories and their
			// contents are not listed.
			return Directory.GetFiles(trueFilePath);
		}

		/// <summary>
		/// Sizes the destination to the stream's Length, so the stream must support Length.
		/// </summary>
		public static void ReadFromStreamToBuffer(out byte[] pDestinationBuffer, Stream pSourceStream)
		{
			int bufferSize = 4096;
			BinaryReader binaryReader = new BinaryReader(pSourceStream);
			long length = pSourceStream.Length;
			pDestinationBuffer = new byte[length];
			byte[] buffer = new byte[bufferSize];
			int readCount;
			int offset = 0;
			// Each read asks for at most the bytes still missing, so the count drops to 0 and the
			// loop ends once offset reaches length; 10000 bytes are read as 4096, 4096 and 1808. A
			// stream that ends early leaves the tail zeroed.
			while ((readCount = binaryReader.Read(buffer, 0, (length - offset < bufferSize) ? (int)(length - offset) : bufferSize)) > 0)
			{
				Buffer.BlockCopy(buffer, 0, pDestinationBuffer, offset, readCount);
				offset += readCount;
			}
		}

		/// <summary>
		/// Overwrites the file from its start with pSourceLength bytes from the stream and then
		/// trims any longer old content, e.g. an old 5000-byte file receiving 3000 bytes is cut to
		/// 3000.
		/// </summary>
		public static void WriteFromStreamToFile(FileStream pDestinationFileStream, Stream pSourceStream, long pSourceLength)
		{
			int bufferSize = 4096;
			BinaryReader binaryReader = new BinaryReader(pSourceStream);
			long sourceLength = pSourceLength;
			long length = pDestinationFileStream.Length;
			pDestinationFileStream.Seek(0L, SeekOrigin.Begin);
			// Checked after the seek, so a zero or negative length throws with the position
			// already at 0 but the content untouched.
			if (sourceLength <= 0L)
			{
				throw new ApplicationException("ContentLength is Zero");
			}
			byte[] buffer = new byte[bufferSize];
			int readCount;
			int written = 0;
			while ((readCount = binaryReader.Read(buffer, 0, (sourceLength - written < bufferSize) ? (int)(sourceLength - written) : bufferSize)) > 0)
			{
				written += readCount;
				pDestinationFileStream.Write(buffer, 0, readCount);
			}
			if (length > sourceLength)
			{
				pDestinationFileStream.SetLength(sourceLength);
			}
		}

		/// <summary>
		/// Same overwrite-and-trim as WriteFromStreamToFile, but from an array; an empty array
		/// throws.
		/// </summary>
		public static void WriteFromBytesToFile(FileStream pDestinationFileStream, byte[] pSourceBuffer)
		{
			long sourceLength = (long)pSourceBuffer.Length;
			long length = pDestinationFileStream.Length;
			pDestinationFileStream.Seek(0L, SeekOrigin.Begin);
			if (sourceLength <= 0L)
			{
				throw new ApplicationException("ContentLength is Zero");
			}
			pDestinationFileStream.Write(pSourceBuffer, 0, (int)sourceLength);
			if (length > sourceLength)
			{
				pDestinationFileStream.SetLength(sourceLength);
			}
		}

		/// <summary>
		/// Builds a text listing of the tree under root. Each directory gets its own line with the
		/// root prefix removed, followed by its files as name, length, attributes and creation
		/// time.
		/// </summary>
		public static string TraverseTree(string root)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append("Root:" + root);
			int length = root.Length;
			System.Collections.Generic.Stack<string> stack = new System.Collections.Generic.Stack<string>(20);
			if (!Directory.Exists(root))
			{
				stringBuilder.Append("Not Exists:" + root);
				return stringBuilder.ToString();
			}
			stack.Push(root);
			// Depth-first with an explicit stack; subdirectories are pushed in listing order and
			// so are visited in reverse.
			while (stack.Count > 0)
			{
				string path = stack.Pop();
				stringBuilder.Append(path.Remove(0, length) + Environment.NewLine);
				string[] directories;
				try
				{
					directories = Directory.GetDirectories(path);
				}
				catch (UnauthorizedAccessException e)
				{
					stringBuilder.Append(e.Message + Environment.NewLine);
					// A directory that cannot be listed is reported and skipped along with
					// everything under it.
					continue;
				}
				catch (DirectoryNotFoundException e)
				{
					stringBuilder.Append(e.Message + Environment.NewLine);
					continue;
				}
				string[] files = null;
				try
				{
					files = Directory.GetFiles(path);
				}
				catch (UnauthorizedAccessException e)
				{
					stringBuilder.Append(e.Message + Environment.NewLine);
					continue;
				}
				catch (DirectoryNotFoundException e)
				{
					stringBuilder.Append(e.Message + Environment.NewLine);
					continue;
				}
				// Attributes and creation time are printed only when they differ from the previous
				// file's; these starting values make the first file's show unless they happen to
				// equal them.
				DateTime dateTime = DateTime.MinValue;
				FileAttributes fileAttributes = FileAttributes.Temporary;
				for (int i = 0; i < files.Length; i++)
				{
					string file = files[i];
					try
					{
						FileInfo fileInfo = new FileInfo(file);
						fileInfo.Refresh();
						string creationTime;
						if (fileInfo.CreationTime != dateTime)
						{
							creationTime = fileInfo.CreationTime.ToString();
						}
						else
						{
							creationTime = string.Empty;
						}
						string attributes;
						if (fileInfo.Attributes != fileAttributes)
						{
							attributes = fileInfo.Attributes.ToString();
						}
						else
						{
							attributes = string.Empty;
						}
						stringBuilder.Append(string.Format("  {0}:{1}, {2}, {3}" + Environment.NewLine, new object[]
						{
							fileInfo.Name,
							fileInfo.Length,
							attributes,
							creationTime
						}));
						dateTime = fileInfo.CreationTime;
						fileAttributes = fileInfo.Attributes;
					}
					catch (FileNotFoundException e)
					{
						stringBuilder.Append(e.Message + Environment.NewLine);
					}
					catch (IOException e)
					{
						stringBuilder.Append(e.Message + Environment.NewLine);
						// Any other IO error on a file ends the whole traversal and returns the
						// text built so far.
						return stringBuilder.ToString();
					}
				}
				for (int j = 0; j < directories.Length; j++)
				{
					string directory = directories[j];
					stack.Push(directory);
				}
			}
			return stringBuilder.ToString();
		}
	}
}
