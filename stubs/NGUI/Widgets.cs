// Stand-in for NGUI's widgets: UIRect, UIWidget, UILabel, UIBasicSprite, UISprite, UITexture, UIPanel (no rendering).
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	Vector3[] mCorners;

	public Color color { get { return mColor; } set { mColor = value; } }

	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }

	/// <summary>
	/// Width and height take any value here, while NGUI's setters raise a value below the widget's
	/// minimum size to that minimum.
	/// </summary>
	public int width { get { return mWidth; } set { mWidth = value; } }

	public int height { get { return mHeight; } set { mHeight = value; } }

	// Centre pivot; bottom-left, top-left, top-right, bottom-right. One cached array, rewritten on each read.
	public Vector3[] localCorners
	{
		get
		{
			if (mCorners == null)
				mCorners = new Vector3[4];
			float x = mWidth * 0.5f, y = mHeight * 0.5f;
			mCorners[0] = new Vector3(-x, -y, 0f);
			mCorners[1] = new Vector3(-x, y, 0f);
			mCorners[2] = new Vector3(x, y, 0f);
			mCorners[3] = new Vector3(x, -y, 0f);
			return mCorners;
		}
	}
}

public class UILabel : UIWidget
{
	static readonly Regex codes = new Regex(@"\[(?:[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8}|-|/?[bius])\]");
	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }

	// Plain measure: half the font size per character of the longest line, one font size per line; colour codes not counted.
	public Vector2 printedSize
	{
		get
		{
			string[] lines = codes.Replace(mText, "").Split('\n');
			int longest = 0;
			foreach (string l in lines)
				longest = Mathf.Max(longest, l.Length);
			return new Vector2(longest * mFontSize * 0.5f, lines.Length * mFontSize);
		}
	}
}

public abstract class UIBasicSprite : UIWidget
{
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

	[SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] protected float mFillAmount = 1f;

	public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }
}

public class UIPanel : UIRect
{
	[SerializeField] int mDepth;
	[SerializeField] float mAlpha = 1f;

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}
