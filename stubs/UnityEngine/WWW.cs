// Part of the engine stand-in: WWW and WWWForm, real HTTP requests made synchronously with .NET's HTTP client.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public sealed class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        /// <summary>The fields, url-encoded.</summary>
        internal byte[] data
        {
            get
            {
                var text = new StringBuilder();
                foreach (var pair in m_Fields)
                {
                    if (text.Length > 0)
                    {
                        text.Append('&');
                    }
                    text.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value ?? string.Empty));
                }
                return Encoding.UTF8.GetBytes(text.ToString());
            }
        }
    }

    /// <summary>The request is made in the constructor and is done when it returns, so the reply comes
    /// in the frame the request was made.</summary>
    public sealed class WWW
    {
        private static readonly HttpClient s_Client = new HttpClient();

        private readonly byte[] m_Bytes = new byte[0];
        private readonly string m_Error;
        private Texture2D m_Texture;

        public WWW(string url) : this(url, (byte[])null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data)
        {
        }

        /// <summary>A GET, or a POST of url-encoded form data.</summary>
        private WWW(string url, byte[] postData)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                using (HttpResponseMessage response = s_Client.Send(request))
                {
                    m_Bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
        }

        /// <summary>Null on success, else the status or the failure's message.</summary>
        public string error
        {
            get { return m_Error; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Bytes); }
        }

        /// <summary>Images are not decoded: a blank texture, or null when the request failed.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null && m_Error == null)
                {
                    m_Texture = new Texture2D();
                }
                return m_Texture;
            }
        }

        /// <summary>Images are not decoded: the texture is left as it is.</summary>
        public void LoadImageIntoTexture(Texture2D texture)
        {
        }
    }
}
