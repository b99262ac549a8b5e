// Stand-in for UnityEngine.TextAsset (Unity 4 API): a text or binary file from the Resources folder.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		string m_text;

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes ?? new byte[0];
		}

		public byte[] bytes { get { return (byte[])m_bytes.Clone(); } }

		public string text
		{
			get
			{
				if (m_text == null)
				{
					int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
					m_text = Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
				}
				return m_text;
			}
		}

		public override string ToString() { return text; }
	}
}
