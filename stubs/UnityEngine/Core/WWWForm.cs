// Stand-in for UnityEngine.WWWForm (Unity 4 API): form fields encoded as application/x-www-form-urlencoded, or multipart/form-data once binary data is added.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<string> m_names = new List<string>();
		readonly List<byte[]> m_values = new List<byte[]>();
		readonly List<string> m_fileNames = new List<string>();
		readonly List<string> m_mimeTypes = new List<string>();
		readonly string m_boundary = "----UnityStandIn" + Guid.NewGuid().ToString("N");
		bool m_multipart;

		public void AddField(string fieldName, string value)
		{
			m_names.Add(fieldName);
			m_values.Add(Encoding.UTF8.GetBytes(value ?? ""));
			m_fileNames.Add(null);
			m_mimeTypes.Add("text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_multipart = true;
			m_names.Add(fieldName);
			m_values.Add(contents ?? new byte[0]);
			m_fileNames.Add(fileName ?? fieldName + ".dat");
			m_mimeTypes.Add(mimeType ?? "application/octet-stream");
		}

		public Hashtable headers
		{
			get
			{
				Hashtable h = new Hashtable();
				h["Content-Type"] = m_multipart ? "multipart/form-data; boundary=\"" + m_boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (!m_multipart)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < m_names.Count; i++)
					{
						if (i > 0) sb.Append('&');
						sb.Append(WWW.EscapeURL(m_names[i])).Append('=').Append(WWW.EscapeURL(Encoding.UTF8.GetString(m_values[i])));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				for (int i = 0; i < m_names.Count; i++)
				{
					StringBuilder part = new StringBuilder();
					part.Append("--").Append(m_boundary).Append("\r\n");
					part.Append("Content-Type: ").Append(m_mimeTypes[i]).Append("\r\n");
					part.Append("Content-disposition: form-data; name=\"").Append(m_names[i]).Append('"');
					if (m_fileNames[i] != null) part.Append("; filename=\"").Append(m_fileNames[i]).Append('"');
					part.Append("\r\n\r\n");
					byte[] head = Encoding.UTF8.GetBytes(part.ToString());
					ms.Write(head, 0, head.Length);
					ms.Write(m_values[i], 0, m_values[i].Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] tail = Encoding.UTF8.GetBytes("--" + m_boundary + "--\r\n");
				ms.Write(tail, 0, tail.Length);
				return ms.ToArray();
			}
		}
	}
}
