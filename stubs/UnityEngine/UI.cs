// A plain stand-in for the Unity engine's UI components (UnityEngine.UI): each holds its values
// and draws nothing.
namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = string.Empty;
		public FontStyle fontStyle;
	}

	public class Image : Behaviour
	{
		public Color color = new Color(1f, 1f, 1f, 1f);
		public Sprite sprite;
	}

	public class RawImage : Behaviour
	{
		public Texture texture;
		public RectTransform rectTransform => transform as RectTransform;
	}

	public class Button : Behaviour { }

	public class InputField : Behaviour
	{
		public string text = string.Empty;
	}
}
