// Stand-in for the Unity engine: WWWForm, a url-encoded form.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;

namespace UnityEngine
{
    public partial class WWWForm
    {
        readonly List<string> m_Names = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();

        public void AddField(string fieldName, string value)
        {
            m_Names.Add(fieldName);
            m_Values.Add(Encoding.UTF8.GetBytes(value ?? ""));
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }

        /// <summary>
        /// The Content-Type given here is always the url-encoded one, unlike Unity's WWWForm, which
        /// switches to multipart/form-data once binary data has been added.
        /// </summary>
        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
            }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                for (int i = 0; i < m_Names.Count; i++)
                {
                    if (i > 0) ms.WriteByte((byte)'&');
                    Write(ms, HttpUtility.UrlEncodeToBytes(Encoding.UTF8.GetBytes(m_Names[i])));
                    ms.WriteByte((byte)'=');
                    Write(ms, HttpUtility.UrlEncodeToBytes(m_Values[i]));
                }
                return ms.ToArray();
            }
        }

        static void Write(MemoryStream ms, byte[] b) { ms.Write(b, 0, b.Length); }
    }
}
