// Stand-in for the Unity engine: WWWForm, a url-encoded form, or multipart/form-data once binary data is added.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Web;

namespace UnityEngine
{
    public partial class WWWForm
    {
        readonly List<string> m_Names = new List<string>(), m_FileNames = new List<string>(), m_Types = new List<string>();
        readonly List<byte[]> m_Values = new List<byte[]>();
        readonly string m_Boundary = Guid.NewGuid().ToString("N");
        bool m_Multipart;

        public void AddField(string fieldName, string value)
        {
            Add(fieldName, null, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(value ?? ""));
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(CultureInfo.InvariantCulture)); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            m_Multipart = true;
            Add(fieldName, fileName ?? "file.dat", mimeType ?? "application/octet-stream", contents ?? Array.Empty<byte>());
        }

        void Add(string name, string fileName, string type, byte[] value)
        {
            m_Names.Add(name); m_FileNames.Add(fileName); m_Types.Add(type); m_Values.Add(value);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string> { { "Content-Type", m_Multipart ? "multipart/form-data; boundary=" + m_Boundary : "application/x-www-form-urlencoded" } };
            }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                for (int i = 0; i < m_Names.Count; i++)
                {
                    if (m_Multipart)
                    {
                        string head = "--" + m_Boundary + "\r\nContent-Disposition: form-data; name=\"" + m_Names[i] + "\"" + (m_FileNames[i] != null ? "; filename=\"" + m_FileNames[i] + "\"" : "") + "\r\nContent-Type: " + m_Types[i] + "\r\n\r\n";
                        Write(ms, Encoding.UTF8.GetBytes(head));
                        Write(ms, m_Values[i]);
                        Write(ms, Encoding.ASCII.GetBytes("\r\n"));
                    }
                    else
                    {
                        if (i > 0) ms.WriteByte((byte)'&');
                        Write(ms, HttpUtility.UrlEncodeToBytes(Encoding.UTF8.GetBytes(m_Names[i])));
                        ms.WriteByte((byte)'=');
                        Write(ms, HttpUtility.UrlEncodeToBytes(m_Values[i]));
                    }
                }
                if (m_Multipart) Write(ms, Encoding.ASCII.GetBytes("--" + m_Boundary + "--\r\n"));
                return ms.ToArray();
            }
        }

        static void Write(MemoryStream ms, byte[] b) { ms.Write(b, 0, b.Length); }
    }
}
