// Stand-in for 2D Toolkit: tk2dTextMesh (a text label: text, colour, maxChars, ^c colour codes; Commit sizes its mesh from the characters).
using System.Text;
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public tk2dFontData font;
	[SerializeField] private string _text = string.Empty;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private int _maxChars = 255;
	private bool dirty = true;

	public string text
	{
		get { return _text; }
		set
		{
			_text = value ?? string.Empty;
			dirty = true;
		}
	}

	public Color color
	{
		get { return _color; }
		set
		{
			_color = value;
			dirty = true;
		}
	}

	// Added by this project: sets the colour and commits at once (GoKit tweens it by name).
	public Color colorCommit
	{
		get { return _color; }
		set
		{
			_color = value;
			Commit();
		}
	}

	public int maxChars
	{
		get { return _maxChars; }
		set
		{
			_maxChars = value;
			dirty = true;
		}
	}

	// What the label shows: the text cut to maxChars, without the inline ^c colour codes.
	public string FormattedText
	{
		get
		{
			string shown = _text.Length > _maxChars ? _text.Substring(0, Mathf.Max(0, _maxChars)) : _text;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < shown.Length; i++)
			{
				if (shown[i] == '^' && i + 1 < shown.Length)
				{
					char code = shown[i + 1];
					if (code == '^')
					{
						sb.Append('^');
						i++;
						continue;
					}
					if (code == 'c' || code == 'C')
					{
						i += 1 + (code == 'c' ? 4 : 8);
						continue;
					}
				}
				sb.Append(shown[i]);
			}
			return sb.ToString();
		}
	}

	// Rebuilds the mesh: a quad centred on the origin, half a line height wide per character.
	public void Commit()
	{
		dirty = false;
		MeshFilter filter = GetComponent<MeshFilter>();
		if (filter == null)
		{
			filter = gameObject.AddComponent<MeshFilter>();
		}
		string[] lines = FormattedText.Split('\n');
		int longest = 0;
		foreach (string line in lines)
		{
			longest = Mathf.Max(longest, line.Length);
		}
		float lineHeight = font != null ? font.lineHeight : 32f;
		float w = longest * lineHeight * 0.5f * 0.5f;
		float h = lines.Length * lineHeight * 0.5f;
		if (longest == 0)
		{
			filter.sharedMesh = null;
			return;
		}
		Mesh mesh = new Mesh();
		mesh.vertices = new Vector3[] { new Vector3(-w, -h, 0f), new Vector3(w, -h, 0f), new Vector3(-w, h, 0f), new Vector3(w, h, 0f) };
		filter.sharedMesh = mesh;
	}

	private void Awake()
	{
		Commit();
	}

	// Changes not committed by the caller are committed at the end of the frame, as tk2d does.
	private void LateUpdate()
	{
		if (dirty)
		{
			Commit();
		}
	}
}
