// Stand-in for Unity's WWW: a background HTTP GET (System.Net.Http) or file:// read that coroutines wait on.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        private volatile bool m_IsDone;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    {
                        m_Bytes = File.ReadAllBytes(url.Substring("file://".Length));
                    }
                    else
                    {
                        using HttpResponseMessage response = await client.GetAsync(url);
                        m_Bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    m_Error = e.Message;
                }
                m_IsDone = true;
            });
        }

        public bool isDone => m_IsDone;
        public string error => m_IsDone ? m_Error : null;
        public string text => m_IsDone ? Encoding.UTF8.GetString(m_Bytes) : "";
        public override bool keepWaiting => !m_IsDone;

        public AudioClip GetAudioClip()
        {
            // Returns an empty clip and ignores the downloaded bytes, unlike Unity, which builds
            // the clip from the response's audio data.
            return new AudioClip();
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            tex.LoadImage(m_Bytes);
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>WebAPI imports this namespace and uses nothing from it; a namespace needs a type to exist in the assembly.</summary>
    internal static class NetworkingNamespace { }
}
