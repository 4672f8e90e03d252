// Stand-in for Unity's download handlers: they keep the bytes a UnityWebRequest received (as text, or as an AudioClip).
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private byte[] bytes;

        internal DownloadHandler()
        {
        }

        public byte[] data => bytes;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);

        internal void Receive(byte[] received)
        {
            bytes = received;
        }

        public virtual void Dispose()
        {
            bytes = null;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string uri;
        private AudioClip clip;

        /// <summary>
        /// audioType is ignored here; Unity uses it to choose how the received bytes are decoded.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType)
        {
            uri = url;
        }

        public AudioClip audioClip => clip ??= AudioClip.FromBytes(data, Path.GetFileNameWithoutExtension(uri));
    }
}
