// Stand-in for TextMesh Pro's TMPro.TextMeshPro (the 3D text component; no drawing): holds its text and colour.
using UnityEngine;

namespace TMPro
{
	public class TextMeshPro : Behaviour
	{
		[SerializeField] private string m_text = "";
		[SerializeField] private Color m_fontColor = Color.white;

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public Color color
		{
			get { return m_fontColor; }
			set { m_fontColor = value; }
		}

		public void UpdateVertexData()
		{
			// No mesh to rebuild.
		}
	}
}
