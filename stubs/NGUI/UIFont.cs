// Stand-in for NGUI (Tasharen's UI plug-in for Unity): UIFont, BMFont and BMGlyph (a bitmap font and the characters it has).
using System.Collections.Generic;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	[SerializeField] BMFont mFont = new BMFont();

	public BMFont bmFont { get { return mFont; } set { mFont = value; } }
}

public class BMFont
{
	public List<BMGlyph> glyphs = new List<BMGlyph>();
}

public class BMGlyph
{
	public int index;	// the character code
}
