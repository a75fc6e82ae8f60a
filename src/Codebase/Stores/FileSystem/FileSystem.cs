/*
 * Reads and writes files named by URIs that may contain {Token} placeholders, and decides for each
 * file whether to use a remote path or a local one. A file table read from
 * StreamingAssets/FileTable.json lists URIs, each with an optional remote path and a LoadLocally
 * flag. Reads run through a WWW coroutine on the MonoBehaviour passed to the constructor, writes
 * go through FileStream.BeginWrite, and every operation reports through an async token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;

namespace LansaLix.FileSystem
{
    public class FileSystem
    {
        private readonly MonoBehaviour _coroutineContainer;
		private List<FileDescription> _fileDescriptions = new List<FileDescription>();
        private readonly List<System.Collections.Generic.KeyValuePair<string, string>> _uriTokens = new List<System.Collections.Generic.KeyValuePair<string, string>>();

		public FileSystem(MonoBehaviour coroutineContainer)
        {
            _coroutineContainer = coroutineContainer;
            // This is registered before the file table is read, so "{TuningData}" resolves to the
            // StreamingAssets folder.
            SetURIToken("TuningData", Application.streamingAssetsPath);

            string fileTablePath = Application.streamingAssetsPath + "/FileTable.json";
            // The table arrives asynchronously. Until this callback runs, _fileDescriptions is
            // empty, and Get and Set treat every URI as local.
            LocalGet(fileTablePath).Ready(resultToken =>
            {
                if (resultToken.Success)
                {
                    _fileDescriptions = JsonConvert.DeserializeObject<List<FileDescription>>(Encoding.UTF8.GetString(resultToken.Value, 0, resultToken.Value.Length));
                }
                else
                {
                    //re create the FileTable json in the StreamingAssets folder when missing
                    _fileDescriptions.AddRange(new[]
                    {
						new FileDescription() {URI = "{TuningData}/AudioDef.json", LoadLocally=true},
                    });

					// The default table, with one local entry for AudioDef.json, is written out so
					// that FileTable.json exists on the next start.
					using (StreamWriter writer = new StreamWriter(fileTablePath))
					{
						writer.Write(JsonConvert.SerializeObject(_fileDescriptions));
					}
                }
            });
        }

		/// <summary>
		/// File operation debug settings
		/// </summary>
		public float DebugFileIODelay
        {
            get;
            set;
        }

        public IAsyncToken<byte[]> Get(string uri)
        {
            FileDescription fileDescription;
            // A remote fetch happens only when a matching entry has a remote path and is not
            // flagged LoadLocally. Otherwise the URI is expanded and read locally.
            if (TryGetFileDescription(uri, out fileDescription)
                && !string.IsNullOrEmpty(fileDescription.RemotePath)
                && !fileDescription.LoadLocally)
            {
                return RemoteGet(fileDescription.RemotePath);
            }

            AsyncToken<byte[]> token = new AsyncToken<byte[]>();
            string localPath = GenerateLocalPath(uri);
            LocalGet(localPath).Ready(response =>
            {
                if (response.Success)
                {
                    token.Succeed(response.Value);
                }
                else
                {
                    token.Fail(response.Error);
                }
            });
            return token;
        }

        public IAsyncToken<bool> Set(string uri, byte[] data)
        {
            FileDescription fileDescription;
            if (TryGetFileDescription(uri, out fileDescription)
                && !string.IsNullOrEmpty(fileDescription.RemotePath)
                && !fileDescription.LoadLocally)
            {
                return RemoteSet(fileDescription.RemotePath, data);
            }

            string localPath = GenerateLocalPath(uri);
            return LocalSet(localPath, data);
        }

        public void SetURIToken(string token, string value)
        {
            // Removing existing pairs first keeps one value per token, so a later call replaces an
            // earlier one.
            _uriTokens.RemoveAll(pair => pair.Key == token);
            _uriTokens.Add(new System.Collections.Generic.KeyValuePair<string, string>(token, value));
        }

        private string GenerateLocalPath(string uri)
        {
            // The scan restarts at index 0 after each replacement and runs until no "{" is left.
            // For example, "{TuningData}/AudioDef.json" becomes the StreamingAssets path followed
            // by "/AudioDef.json". A token with no registered value is replaced by nothing.
            for (int start = uri.IndexOf('{', 0); start >= 0; start = uri.IndexOf('{', 0))
            {
                int end = uri.IndexOf('}', start + 1);
                string token = uri.Substring(start + 1, end - start - 1);
                string value = _uriTokens.FirstOrDefault(iterator => iterator.Key == token).Value;
                uri = uri.Substring(0, start) + value + uri.Substring(end + 1);
            }
            return uri;
        }

        private bool TryGetFileDescription(string uri, out FileDescription outFileDescription)
        {
            string fileDescriptionURI = uri;
			// Among the entries whose URI occurs inside the requested URI, the longest one wins.
			outFileDescription = _fileDescriptions.Where(fileDescription => fileDescriptionURI.Contains(fileDescription.URI))
															.OrderByDescending(fileDescription => fileDescription.URI.Length).FirstOrDefault();

            return outFileDescription != null;
        }

        private AsyncToken<byte[]> RemoteGet(string remotePath)
        {
            if (string.IsNullOrEmpty(remotePath))
            {
                // An empty path starts no request; the token returned carries a message instead.
                return new AsyncToken<byte[]>("Remote Get - Missing Remote Path for '" + remotePath + "'");
            }

            AsyncToken<byte[]> result = new AsyncToken<byte[]>();
            _coroutineContainer.StartCoroutine(FileServerGetCoroutine(result, remotePath));

            return result;
        }

        private IAsyncToken<bool> RemoteSet(string remotePath, byte[] data)
        {
            AsyncToken<bool> result = new AsyncToken<bool>();
            return result;
        }

        private IAsyncToken<byte[]> LocalGet(string localFilePath)
        {
            AsyncToken<byte[]> result = new AsyncToken<byte[]>();
            try
            {
                // Local files are read through the same WWW coroutine as remote ones. An exception
                // while starting it fails the token instead of escaping.
                return RemoteGet(localFilePath);
            }
            catch (Exception exception)
            {
                result.Fail(exception);
            }
            return result;
        }

        private AsyncToken<bool> LocalSet(string localFilePath, byte[] data)
        {
            AsyncToken<bool> result = new AsyncToken<bool>();
            try
            {
                string dirPath = Path.GetDirectoryName(localFilePath);
                // GetDirectoryName gives null for a root path, which ends as a failed token.
                // CreateDirectory does nothing when the folder already exists.
                if (dirPath != null)
                {
                    Directory.CreateDirectory(dirPath);
                }
                else
                {
                    throw new DirectoryNotFoundException(localFilePath);
                }

                FileStream fileStream = new FileStream(localFilePath, FileMode.Create, FileAccess.Write);
                {
                    fileStream.BeginWrite(data, 0, data.Length, cbresult =>
                    {
                        try
                        {
                            // The stream is closed in the completion callback, and errors from
                            // EndWrite fail the token.
                            using (fileStream) fileStream.EndWrite(cbresult);
                            if (DebugFileIODelay > Mathf.Epsilon)
                            {
                                // For example, a DebugFileIODelay of 0.5 sleeps 500 ms before
                                // reporting success.
                                System.Threading.Thread.Sleep((int)(DebugFileIODelay * 1000));
                            }
                            result.Succeed(true);
                        }
                        catch (Exception exception)
                        {
                            result.Fail(exception);
                        }
                    }, null);
                }
            }
            catch (Exception exception)
            {
                result.Fail(exception);
            }
            return result;
        }

        private IEnumerator FileServerGetCoroutine(AsyncToken<byte[]> token, string remotePath)
        {
            using (WWW wwwRequest = new WWW(remotePath))
            {
                yield return wwwRequest;
                // A non-null error fails the token with its text; otherwise the downloaded bytes
                // become the result.
                if (wwwRequest.error != null)
                {
                    token.Fail(wwwRequest.error);
                }
                else
                {
                    token.Succeed(wwwRequest.bytes);
                }
            }
        }
	}
}
