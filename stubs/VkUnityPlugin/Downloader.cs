// Stand-in for the VK Unity plug-in's image Downloader (not the SDK): download() fetches the url's
// bytes (HttpClient, or the file for file: urls and local paths) on a worker, and on a later frame
// puts them in DownloadResult.texture through Texture2D.LoadImage, or sets DownloadResult.error, then
// calls onFinished.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace com.playGenesis.VkUnityPlugin
{
    public class DownloadRequest
    {
        public string url;
        public object[] CustomData;
        public Action<DownloadRequest> onFinished;
        public WWW DownloadResult;
    }

    public class Downloader : MonoBehaviour
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public void download(DownloadRequest request)
        {
            StartCoroutine(Fetch(request));
        }

        IEnumerator Fetch(DownloadRequest request)
        {
            string url = request.url;
            Task<byte[]> bytes = Task.Run(() =>
            {
                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile) return File.ReadAllBytesAsync(uri.LocalPath);
                return client.GetByteArrayAsync(url);
            });
            while (!bytes.IsCompleted) yield return null;

            var result = new WWW(url);
            if (bytes.IsFaulted || bytes.IsCanceled)
                result.error = bytes.Exception != null ? bytes.Exception.GetBaseException().Message : "cancelled";
            else
            {
                var texture = new Texture2D(2, 2);
                if (texture.LoadImage(bytes.Result)) result.texture = texture;
                else result.error = "not an image";
                result.bytesDownloaded = bytes.Result.Length;
            }
            request.DownloadResult = result;
            if (request.onFinished != null) request.onFinished(request);
        }
    }
}
